/*
 * Runs one play session of the scene. Awake resets the static run flags, loads the save only on
 * the first scene load, spawns the player's vehicle and sets up the intro. StartGameIntro either
 * raises onStartCutScene, whose end event (Cutscene.onCutSceneEnded) calls StartGame, or calls
 * StartGame directly. StartGame wires up the camera, enables world building, launches the vehicle
 * and switches the HUD to the game screen. Restart reloads scene 1 and may show an interstitial
 * ad. Static fields such as gamesUntilAd, gameLoaded and cutscenePlayed keep their values across
 * these reloads.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Awake overwrites this each time the scene loads, so it always points at the newest manager.
	/// </summary>
	public static GameManager instance = null;

	public static event Action onStartCutScene;
	public static event Action onGameStarted;
	public static event Action onGodModeStarted;
	public static event Action onGodModeFinished;
	public static event Action onPaused;
	public static event Action onUnPaused;
	public static event Action onScreenShotToggled;
	public static event Action onOrientationChanged;

	[NonSerialized]
	public ScreenOrientation orientation;

	public GameObject worldBuilder;
	[NonSerialized]
	public Transform worldRoot;

	[NonSerialized]
	public Vehicle playerVehicle;
	public GameObject driverPrefab;
	public GameObject cameraManagerPrefab;
	public GameObject introPrefab;
	public GameObject UIVehiclePrefab;

	public float steeringSensitivity = 3;
	public float godModeDuration = 10;
	public float currentGodModeTime;

	private GameObject currentUICar;
	private GameObject currentUIVehicleRoot;

	private IntroController intro;

	private Transform cameraSpawnPos;

	Vector3 spawnPos;
	Vector3 startPos;

	public bool godMode;
	public bool vrMode;

	public bool paused;
	public bool screenshotMode;

	Vector2 screenResolution;

	/// <summary>
	/// Static, so it survives the scene reload in Restart and GameData.Load runs once per process.
	/// </summary>
	static bool gameLoaded;

	public static bool gameStarted;
	public static bool gameOver;
	public static bool introMode;
	public static bool playerDriverCreated;
	/// <summary>
	/// Travelled distance that ShieldPickup sets and Awake zeroes at the start of each run.
	/// </summary>
	public static float nextShieldDistanceAllowed;
	public static bool muted;
	/// <summary>
	/// Set by MuteGame so that UnmuteGame can restore the frame rate it replaced.
	/// </summary>
	static int unmutedFrameRate;

	/// <summary>
	/// Static, so the intro cutscene plays at most once per process.
	/// </summary>
	static bool cutscenePlayed;
	/// <summary>
	/// Count of runs until an interstitial ad. A new game starts at 3, so successive Start calls
	/// give 2, 1, 0, and the ad loads on the third. A loaded save leaves it at the static default
	/// of 0, so the first Start already loads an ad.
	/// </summary>
	static int gamesUntilAd;

	public static void DelayInterstitialAd()
	{
		// Never lowers a larger value. Set to 1 mid-run, it makes the next Restart skip the ad,
		// because that check needs 0 or less.
		gamesUntilAd = Mathf.Max(gamesUntilAd, 1);
	}
	
	// Use this for initialization
	void Awake()
	{
		// These statics outlive scene reloads, so each new run must clear them here.
		gameStarted = false;
		gameOver = false;
		introMode = true;
		playerDriverCreated = false;
		nextShieldDistanceAllowed = 0f;
		Shield.shieldOnField = false;
		GameManager.instance = this;

		Application.targetFrameRate = 60;
		QualitySettings.shadowDistance = 20;

		orientation = Screen.orientation;

		Shader.SetGlobalColor("globalColor", new Color(1.2f, 1.2f, 1.2f, 1.0f));

		worldRoot = GameObject.Find("WorldRoot").transform;

		if (!vrMode)
		{
			UnityEngine.VR.VRSettings.enabled = false;
		}

		Global.Create();

		// A failed load means a fresh GameData, which is treated as a new game and given the
		// three-run ad grace.
		if (!gameLoaded)
		{
			bool isNewGame = !GameData.Load();

			if (isNewGame)
			{
				gamesUntilAd = 3;
			}

			gameLoaded = true;
		}

		spawnPos = GameObject.Find("CarSpawnPoint").transform.position;
		startPos = GameObject.Find("StartPosition").transform.position;

		cameraSpawnPos = GameObject.Find("CameraSpawnPosition").transform;

		//create the player vehicle instance
		GameObject instance = Instantiate(VehicleInfoSet.instance.data[GameData.GetVehicle()].prefab, spawnPos, Quaternion.identity);
		// The prefab index comes from GameData.GetVehicle, which falls back to the default vehicle
		// when the chosen one is unavailable outside a trial.
		playerVehicle = instance.GetComponent<Vehicle>();
		playerVehicle.rBody.isKinematic = false;


		//create cut scene logic
		intro = Instantiate(introPrefab, worldRoot.position, Quaternion.identity).GetComponent<IntroController>();
		intro.transform.parent = worldRoot;
		intro.vehicle = playerVehicle;

		//resolution handling
		screenResolution = new Vector2(Screen.width, Screen.height);

		// Forced, so orientation is set and onOrientationChanged fires once even though the
		// resolution has not changed yet.
		CheckOrientation(true);
	}

	void OnEnable()
	{
		// StartGame is reached from here when the intro cutscene ends. The handler is removed in
		// OnDisable.
		Cutscene.onCutSceneEnded += StartGame;
		Shield.onShieldCollected += ShieldPickup;
	}

	void OnDisable()
	{
		Cutscene.onCutSceneEnded -= StartGame;
		Shield.onShieldCollected -= ShieldPickup;
	}

	void Start()
	{
		Time.timeScale = 1.0f;

		//prepare an interstital ad
		if (!GameData.HasInAppPurchasedAnyVehicle())
		{
			// Only players with no purchased vehicle count down. The ad loaded here is shown
			// later, from Restart.
			if (--gamesUntilAd <= 0)
			{
				InterstitialAd.LoadAd();
			}
		}

		worldBuilder.GetComponent<WorldBuilder>().target = playerVehicle.myDriver.mainBody.transform;
	}

	void OnApplicationQuit()
	{
		InterstitialAd.CleanUp();
		GameData.Save();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (ReplayManager.IsStarting())
			return;

		// Pauses only when the app is backgrounded during gameplay, not on menus.
		if (pauseStatus && 
			HUDManager.instance.GetCurrentScreen() == HUDManager.Screen.Game) // if the game is not saved yet it will break
		{
			Pause();
		}
	}
	
	public void CreateUIVehicle(int carIndex, bool showCrate)
	{
		currentUIVehicleRoot = Instantiate(UIVehiclePrefab, transform.position, transform.rotation);

		Transform uiCarRoot = currentUIVehicleRoot.transform.Find("VehicleRoot");
		currentUICar = Instantiate(VehicleInfoSet.instance.data[carIndex].prefab, uiCarRoot.position, uiCarRoot.rotation);
		currentUICar.transform.localScale *= currentUICar.GetComponent<Vehicle>().UIDisplayScale;
		currentUICar.transform.parent = uiCarRoot;

		MeshRenderer[] rendererArray = currentUICar.GetComponentsInChildren<MeshRenderer>();
		int newLayer = LayerMask.NameToLayer("UI");
		
		for (int i = 0; i < rendererArray.Length; ++i)
		{
			rendererArray[i].gameObject.layer = newLayer;
		}

		// Kinematic, so physics never moves the display copy. The UI layer set above keeps it on
		// UI cameras.
		currentUICar.GetComponent<Vehicle>().rBody.isKinematic = true;

		if (showCrate)
		{
			uiCarRoot.Find("CarCrate").gameObject.SetActive(true);
		}
	}

	public void HideUIVehicle()
	{
		if (currentUIVehicleRoot)
			currentUIVehicleRoot.SetActive(false);

	}

	public void StartGameIntro()
	{

	
		// The cutscene path needs a listener. Without one, the game starts immediately with music.
		if (!cutscenePlayed && onStartCutScene != null)
		{
			onStartCutScene();
			cutscenePlayed = true;
		}
		else
		{
			AudioManager.instance.StartMusic();
			StartGame();
		}

	}
	public void StartGame()
	{
		Transform camTarget = playerVehicle.transform.Find("Body/CamTarget");
		playerVehicle.camTarget = camTarget;

		Transform cockpitPosition = playerVehicle.transform.Find("Body/CockpitCameraPosition");

		GameObject instance = Instantiate(cameraManagerPrefab, cameraSpawnPos.position, cameraSpawnPos.rotation);
		CameraManager camMan = instance.GetComponent<CameraManager>();

		camMan.skyCameraXForm = GameObject.Find("Sky").transform.Find("SkyCamera").transform;
		camMan.myVehicle = playerVehicle;
		camMan.target = camTarget;
		camMan.cockpitPosition = cockpitPosition;
		camMan.transform.position = cameraSpawnPos.position;
		camMan.transform.rotation = cameraSpawnPos.rotation;
	
		// Delete the intro stuff.
		intro.gameObject.SetActive(false);

		worldBuilder.GetComponent<WorldBuilder>().enabled = true;



		playerVehicle.GameStarted();

		// The vehicle is placed at the spawn point, moved to the start line, then pushed along
		// this object's forward axis at its startVelocity.
		playerVehicle.transform.position = spawnPos;
		playerVehicle.MoveVehicle(startPos);


		playerVehicle.rBody.velocity = transform.forward * playerVehicle.startVelocity;

		introMode = false;
		gameStarted = true;

		HUDManager.instance.GoToScreen(HUDManager.Screen.Game);

		// Continuous replay chicken.
		int doRecord = UnityEngine.PlayerPrefs.GetInt("RecordReplay", 0);

		// A nonzero "RecordReplay" player preference turns on recording for every run.
		if (doRecord != 0)
		{
			ReplayManager.StartRecording(false);
		}

		if (onGameStarted != null)
			onGameStarted();
		
	}

	public void Restart()
	{
		// Session counters are dropped without calling ApplySessionStats, so an unfinished run
		// adds nothing to the totals.
		GameData.ResetSessionStats();

		paused = false;
		Time.timeScale = 1.0f;

		// Even if restart was selected, it didn't finish, so definitely no replay will be saved.
		ReplayManager.Discard();

		Fader.instance.FadeOut(0.15f,
			delegate
			{
				// Runs after the fade. The counter resets to 3 only when ShowAd returns true, so a
				// failed show is retried on the next Restart.
				if (!GameData.HasInAppPurchasedAnyVehicle() && gamesUntilAd <= 0 && InterstitialAd.ShowAd())
				{
					gamesUntilAd = 3;
				}

				UnityEngine.SceneManagement.SceneManager.LoadScene(1);
			});
	}
	public void Pause()
	{
		// One method both pauses and resumes, raising the event that matches the new state.
		paused = !paused;

		if (paused && onPaused != null)
			onPaused();

		if (!paused && onUnPaused != null)
			onUnPaused();
	}
	public void ScreenshotMode()
	{
		screenshotMode = !screenshotMode;

		if (onScreenShotToggled != null)
			onScreenShotToggled();
	}

	public static void MuteGame()
	{
		// The muted flag makes repeated calls do nothing, so unmutedFrameRate is not overwritten
		// with the reduced rate of 10.
		if (muted)
		{
			return;
		}
		
		muted = true;
		unmutedFrameRate = Application.targetFrameRate;

		TimeScaleController.instance.Pause();

		Application.targetFrameRate = 10;

		AudioListener.volume = 0f;
	}

	public static void UnmuteGame()
	{
		if (!muted)
		{
			return;
		}

		// Volume returns to 1 only if the sound setting is on. Otherwise it stays at 0.
		muted = false;

		TimeScaleController.instance.UnPause();

		Application.targetFrameRate = unmutedFrameRate;

		// Prevent unmute from messing up the main menu.
		if (AudioManager.instance.IsSoundEnabled())
		{
			AudioListener.volume = 1f;
		}
	}

	// Handle god mode enter
	public void EnableGodMode()
	{
		// A repeat pickup only restarts the timer and does not raise onGodModeStarted again.
		if (!godMode)
		{
			godMode = true;
			currentGodModeTime = 0f;

			if (onGodModeStarted != null)
				onGodModeStarted();
		}
		//if the god mode was already on we just refresh it
		else if (godMode)
		{
			currentGodModeTime = 0f;
		}
	}

	void ShieldPickup()
	{
		// Blocks another shield for 1000 units. For example, a pickup at 250 travelled gives 1250.
		nextShieldDistanceAllowed = GameData.travelledDistance + shieldRangeLimit;
	}

	void CheckOrientation(bool forceUpdate)
	{
		//resolution handling
		if (forceUpdate || screenResolution.x != Screen.width || screenResolution.y != Screen.height)
		{
			screenResolution = new Vector2(Screen.width, Screen.height);

			// Width greater than height means landscape, and a square screen counts as portrait.
			// The event fires on every size change, even when the orientation stays the same.
			if (screenResolution.x > screenResolution.y)
			{
				orientation = ScreenOrientation.LandscapeLeft;

				if (onOrientationChanged != null)
					onOrientationChanged();
			}
			else
			{
				orientation = ScreenOrientation.Portrait;

				if (onOrientationChanged != null)
					onOrientationChanged();
			}

		}
	}

	// Update is called once per frame
	void Update()
	{
		CheckOrientation(false);

		// The timer counts only unpaused time. With the default duration of 10, god mode ends
		// after 10 seconds of play.
		if (godMode && !paused)
		{
			currentGodModeTime += Time.deltaTime;

			if (currentGodModeTime >= godModeDuration)
			{
				godMode = false;

				if (onGodModeFinished != null)
					onGodModeFinished();
			}
		}
	}

	const float shieldRangeLimit = 1000f;
}
