/*
 * Runs the in-game HUD: pause and screenshot buttons, the Escape or Menu key as pause, and a
 * shield gauge shown while god mode lasts. GameManager events, subscribed only while the HUD is
 * enabled, reveal the root when a game starts and show or hide the shield.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreen : MonoBehaviour
{
	Image shieldImage;
	GameObject shieldRoot;

	[System.NonSerialized]
	Transform root;

	bool shieldDisplayed;
	
	void Awake()
	{
		root = transform.Find ("Root");

		shieldRoot = root.Find ("Shield").gameObject;
		shieldImage = root.Find ("Shield/Image").GetComponent<Image> ();

		shieldRoot.SetActive (false);

		#region Pause
		Button pauseButton = transform.Find("Pause").GetComponent<Button>();
		pauseButton.onClick.AddListener(delegate(){ 
			GameManager.instance.Pause();
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		});
		#endregion
		
		#region Screenshot
		Button screenshotBtn = transform.Find("Root/Screenshot").GetComponent<Button>();
		screenshotBtn.onClick.AddListener(delegate(){ 
			GameManager.instance.ScreenshotMode();
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		});
		#endregion
	}

	void EnableRoot()
	{
		root.gameObject.SetActive(true);
	}

	void OnEnable()
	{
		GameManager.onGameStarted += EnableRoot;
		GameManager.onGodModeStarted += DisplayShield;
		GameManager.onGodModeFinished += HideShield;
	}

	void OnDisable()
	{
		GameManager.onGameStarted -= EnableRoot;
		GameManager.onGodModeStarted -= DisplayShield;
		GameManager.onGodModeFinished -= HideShield;
	}

	void DisplayShield()
	{
		// The flag keeps a repeated start event from re-activating a shield that is already shown.
		if(!shieldDisplayed)
		{
			shieldRoot.SetActive(true);
			shieldDisplayed = true;
		}
	}

	void HideShield()
	{
		shieldRoot.SetActive(false);
		shieldDisplayed = false;
	}
	
	void Update()
	{
		if(GameManager.instance.godMode)
		{
			// The gauge empties as god mode runs: 2 s into a 5 s god mode gives 1 - 2/5 = 0.6. At
			// 0 the image is hidden.
			shieldImage.fillAmount = 1.0f - (GameManager.instance.currentGodModeTime/GameManager.instance.godModeDuration);
			shieldImage.enabled = shieldImage.fillAmount > 0.0f;
		}

		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu)) {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			GameManager.instance.Pause();
		}
	}
}
