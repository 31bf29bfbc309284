/*
 * Pause menu with resume, restart, camera-view and sound toggles, whose icons follow the current
 * settings. Resume and the Escape key both call GameManager.Pause, and HUDManager then picks the
 * screen from the paused flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : MonoBehaviour
{
	public Sprite soundOn;
	public Sprite soundOff;
	public Sprite cameraThirdPerson;
	public Sprite cameraFirstPerson;

	private Image soundImage;
	private Image cameraImage;

	private Button[] buttons;

	void Awake()
	{
		// Collected once. By default GetComponentsInChildren skips inactive objects, so only
		// buttons active at Awake are here for EnableInteraction.
		buttons = GetComponentsInChildren<Button>();

		Transform t = transform;

		#region SoundImage
		soundImage = t.Find("Sound/Image").GetComponent<Image>();
		#endregion

		#region CameraImage
		cameraImage = t.Find("Camera/Image").GetComponent<Image>();
		#endregion

		#region Resume
		Button resumeBtn = t.Find("Resume").GetComponent<Button>();
		resumeBtn.onClick.AddListener(Resume);
		#endregion

		#region Restart
		Button restartBtn = t.Find("Restart").GetComponent<Button>();

		// Handle last minute crashes 
		restartBtn.onClick.AddListener(Restart);
		#endregion

		#region Camera
		{
			var cameraBtn = t.Find("Camera").GetComponent<Button>();
			cameraBtn.onClick.AddListener(ChangeCamera);
		}
		#endregion
		
		#region Sound
		{
			var soundBtn = t.Find("Sound").GetComponent<Button>();
			soundBtn.onClick.AddListener(ToggleSound);
		}
		#endregion

		// For UX when we add something
		t.Find ("Button_Res").gameObject.SetActive (false);
		t.Find ("Button_Debug").gameObject.SetActive (false);
		t.Find("Button_God").gameObject.SetActive (false);

		// With no saved CockpitView the third-person icon shows; a saved 1 means first person, and
		// any other value means third person.
		if (!PlayerPrefs.HasKey("CockpitView")) {
			cameraImage.sprite = cameraThirdPerson;
		} else {
			cameraImage.sprite = PlayerPrefs.GetInt ("CockpitView") == 1 ? cameraFirstPerson : cameraThirdPerson;
		}
	}

	void EnableInteraction(bool enable)
	{
		foreach(Button b in buttons)
		{
			b.interactable = enable;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Resume ();
		}
	}

	void Resume()
	{
		GameManager.instance.Pause();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}

	void Restart()
	{
		// Buttons are locked first so further taps do nothing while the restart runs.
		EnableInteraction(false);
		GameManager.instance.Restart();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

		Analytics.GameQuit();
	}

	void ChangeCamera()
	{
		if (CameraManager.instance != null) {
			// ToggleView's result picks the icon, with true showing first person. Without a camera
			// manager only the click sound plays.
			cameraImage.sprite = CameraManager.instance.ToggleView() ? cameraFirstPerson : cameraThirdPerson;
		}
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}

	void ToggleSound()
	{
		// The new state is the opposite of the current one, and the icon follows it.
		bool soundEnabled = !AudioManager.instance.IsSoundEnabled();
		AudioManager.instance.EnableSound(soundEnabled);
		soundImage.sprite = soundEnabled ? soundOn : soundOff;
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}
}
