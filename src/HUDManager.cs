/*
 * Switches between full-screen UI panels so that only one is active at a time, and remembers the
 * current and previous screen. Screens are children found by name in Awake. Game and vehicle
 * events, subscribed while this is enabled, drive the switches to the crash, pause, game and
 * screenshot screens.
 */
using UnityEngine;
using System.Collections;

public class HUDManager : MonoBehaviour
{
	public enum Screen {
		None = -1,
		Start,
		Game,
		Pause,
		Crashed,
		GameOver,
		Prize,
		Settings,
		Credits,
		Draranor,
		Screenshot,
		PlayGames,
	}

	public static HUDManager instance;

	/// <summary>
	/// The order must match Screen from Start (0) to PlayGames (10); None (-1) has no entry.
	/// </summary>
	private static string[] screenNames = new string[] {
		"StartScreen",
		"GameScreen",
		"PauseScreen",
		"CrashScreen",
		"GameOverScreen",
		"PrizeScreen",
		"SettingsScreen",
		"CreditsScreen",
		"DraranorScreen",
		"ScreenshotScreen",
		"PlayGamesScreen"
	};
	
	private GameObject[] screens;

	private Screen currentScreen = Screen.None;
	private Screen lastScreen = Screen.None;

	private const float endScreenDelay = 3.0f;

	public Screen GetCurrentScreen()
	{
		return currentScreen;
	}

	public Screen GetLastScreen()
	{
		return lastScreen;
	}

	void Awake()
	{
		instance = this;
		screens = new GameObject[screenNames.Length];

		for (int i=0 ; i<screenNames.Length ; ++i) {
			Transform t = transform.Find (screenNames [i]);
			// A missing child leaves its slot null.
			if(t)
				screens [i] = t.gameObject;
		}
	}

	void Start()
	{
		GoToScreen (Screen.Start);
	}

	void OnEnable()
	{
		Vehicle.onVehicleCrashed += ShowCrashedScreen;
		Vehicle.onVehicleCliffed += ShowCrashedScreen;
		GameManager.onPaused += Paused;
		GameManager.onUnPaused += Paused;
		GameManager.onScreenShotToggled += Screenshot;
	}

	void OnDisable()
	{
		Vehicle.onVehicleCrashed -= ShowCrashedScreen;
		Vehicle.onVehicleCliffed -= ShowCrashedScreen;
		GameManager.onPaused -= Paused;
		GameManager.onUnPaused -= Paused;
		GameManager.onScreenShotToggled -= Screenshot;
	}

	void ShowGameOverScreen()
	{
		GoToScreen (Screen.GameOver);
	}

	void ShowCrashedScreen()
	{
		// In screenshot mode the crash screen is held back unless the game is already over.
		if (!GameManager.instance.screenshotMode || GameManager.gameOver)
			GoToScreen (Screen.Crashed);
	}

	public void ShowDelayedGameOverScreen()
	{
		StartCoroutine (DelayEndScreen ());
	}

	IEnumerator DelayEndScreen()
	{
		// WaitForSeconds uses scaled time. Screenshot mode is toggled off before the game over
		// screen shows.
		yield return new WaitForSeconds (endScreenDelay);
		if (GameManager.instance.screenshotMode)
			GameManager.instance.ScreenshotMode ();
		GoToScreen (Screen.GameOver);
	}

	void Paused()
	{
		// Handles both the pause and the unpause event, choosing the screen from the current
		// paused flag.
		GoToScreen ((GameManager.instance.paused) ? Screen.Pause : Screen.Game);
	}

	void Screenshot()
	{
		if (!GameManager.instance.playerVehicle.crashed) {
			GoToScreen ((GameManager.instance.screenshotMode) ? Screen.Screenshot : Screen.Game);
		}
		else {
			GoToScreen ((GameManager.instance.screenshotMode) ? Screen.Screenshot : Screen.Crashed);
		}
	}

	public void GoToScreen(Screen screenId)
	{
		// Returning early keeps lastScreen from being overwritten by the same screen;
		// GameOverScreen reads lastScreen to tell whether it follows Crashed.
		if (screenId == currentScreen)
			return;

		if (currentScreen >= 0)
			screens [(int)currentScreen].SetActive (false);

		lastScreen = currentScreen;
		currentScreen = screenId;

		if (screenId >= 0)
			screens [(int)screenId].SetActive (true);
	}
}
