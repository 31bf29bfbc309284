/*
 * Toggles the saved sound setting and updates the button's icon, opens Credits, and on Back or
 * Escape returns to whichever screen opened Settings. HUDManager's last screen is read on each
 * enable, so a trip through Credits does not overwrite it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sound on/off and the way to the Credits; Back returns to the screen that opened Settings.
/// </summary>
public class SettingsScreen : MonoBehaviour
{
	public Sprite soundOn;
	public Sprite soundOff;

	Image soundImage;

	HUDManager.Screen lastScreen;

	void Awake()
	{
		Transform t = transform;

		soundImage = t.Find("Sound/Image").GetComponent<Image>();
		t.Find("Sound").GetComponent<Button>().onClick.AddListener(ToggleSound);

		t.Find("Credits").GetComponent<Button>().onClick.AddListener(delegate
		{
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Credits);
		});

		t.Find("Back").GetComponent<Button>().onClick.AddListener(Back);
	}

	void OnEnable()
	{
		// Coming back from the Credits keeps the screen that opened Settings.
		HUDManager.Screen previous = HUDManager.instance.GetLastScreen();
		if (previous != HUDManager.Screen.Credits)
		{
			lastScreen = previous;
		}

		soundImage.sprite = AudioManager.instance.IsSoundEnabled() ? soundOn : soundOff;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}

	void Back()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
		HUDManager.instance.GoToScreen(lastScreen);
	}

	void ToggleSound()
	{
		// The new state comes from PlayerPrefs through AudioManager, not from the icon. The select
		// sound plays after the change, so it is heard when sound is turned on and silent when it
		// is turned off.
		bool soundEnabled = !AudioManager.instance.IsSoundEnabled();
		AudioManager.instance.EnableSound(soundEnabled);
		soundImage.sprite = soundEnabled ? soundOn : soundOff;
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}
}
