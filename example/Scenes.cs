/*
 * Builds the game's three scenes as bare object trees and registers one builder method per scene
 * index with Host. Small helpers create named objects through Assets.Node, cameras, RectTransform
 * UI objects, images, labels, buttons and one-pixel placeholder sprites. Each scene method chains
 * these helpers into the names and nesting that the game scripts look up by name or by child path,
 * such as Sound/Image. Scene 1 hands its HUD, Game Over and studio screens to helper methods,
 * passing along the objects they must be wired to, such as the photo-mode rig.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three scenes as bare object trees: every object the scripts look up, with the components
/// they read, wired to each other and to the prefabs of Assets. Art is left out.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The indexes are scene numbers: Splash's nextScene of 1 leads to MainScene, and scene 2 is
	/// the vehicle shop.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene(0, SplashScene);
		Host.RegisterScene(1, MainScene);
		Host.RegisterScene(2, ShopScene);
	}

	#region Helpers

	/// <summary>
	/// A null parent makes a root object; Unity's truth test on parent also treats a destroyed
	/// Transform as none.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		return Assets.Node(parent ? parent.gameObject : null, name, x, y, z);
	}

	/// <summary>
	/// Aims the object's forward axis from where it already stands toward target, so the object
	/// must be placed first. It returns the object so that placing and aiming fit in one
	/// expression, as for CameraSpawnPosition.
	/// </summary>
	static GameObject LookingAt(GameObject go, Vector3 target)
	{
		go.transform.rotation = Quaternion.LookRotation(target - go.transform.position);
		return go;
	}

	/// <summary>
	/// Cameras are Untagged unless told otherwise; the two built with MainCamera, FrontendCamera
	/// and the shop's Main Camera, are the ones Camera.main can return in their scenes.
	/// </summary>
	static Camera Cam(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f, string tag = "Untagged")
	{
		GameObject go = Obj(name, parent, x, y, z);
		go.tag = tag;
		return go.AddComponent<Camera>();
	}

	/// <summary>A UI object; a page covers its parent, anything else keeps the default size.</summary>
	static GameObject Ui(string name, Transform parent, bool active = true, bool page = false)
	{
		// Created with a RectTransform so the canvas lays it out; SetParent with
		// worldPositionStays false keeps its local defaults instead of preserving a world
		// position.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		// Anchors spanning 0 to 1 with a zero sizeDelta make the rect exactly its parent's size,
		// whatever size the parent has.
		if (page)
		{
			RectTransform r = (RectTransform)go.transform;
			r.anchorMin = Vector2.zero;
			r.anchorMax = Vector2.one;
			r.sizeDelta = Vector2.zero;
		}
		// The active state is set last, so hidden objects are built the same way as shown ones and
		// only switched off.
		go.SetActive(active);
		return go;
	}

	static Transform Page(string name, Transform parent)
	{
		// Pages start inactive, so a screen component added to one does not run its Awake until
		// the page is first shown. By then its children exist for transform.Find.
		return Ui(name, parent, false, true).transform;
	}

	static Image Img(string name, Transform parent, bool active = true)
	{
		return Ui(name, parent, active).AddComponent<Image>();
	}

	static Text Label(string name, Transform parent, string text = "", bool active = true)
	{
		Text t = Ui(name, parent, active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Button Btn(string name, Transform parent, bool active = true)
	{
		GameObject go = Ui(name, parent, active);
		// The Image is what UI raycasts hit; without it the Button would receive no clicks.
		go.AddComponent<Image>();
		return go.AddComponent<Button>();
	}

	static Sprite Icon(string name)
	{
		// Each sprite is a blank 1 by 1 texture with a centred pivot, so only its name tells the
		// icons apart.
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	/// <summary>A root canvas scaled to the screen.</summary>
	static Transform Canvas(string name)
	{
		GameObject go = Ui(name, null);
		go.AddComponent<DraranorCanvasScaler>();
		return go.transform;
	}

	static void AddAudioManager()
	{
		// Scenes 1 and 2 each build their own AudioManager; its Awake sets the static instance, so
		// the most recently woken one is used.
		AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
		audio.music = Assets.MusicClip;
		audio.outro = Assets.OutroClip;
		audio.soundEffects = Assets.SoundEffects;
	}

	static Fader AddFader(Transform canvas)
	{
		// Full-size and active, and built last in both canvases, so as the final sibling it draws
		// above every other child.
		GameObject go = Ui("Fader", canvas, true, true);
		go.AddComponent<Image>();
		return go.AddComponent<Fader>();
	}

	#endregion

	#region Scene 0: splash

	static void SplashScene()
	{
		Obj("Splash").AddComponent<Splash>().nextScene = 1;
		Obj("Loading").AddComponent<LoadingObject>();
		Obj("GAv4").AddComponent<GoogleAnalyticsV4>();
	}

	#endregion

	#region Scene 1: main

	/// <summary>The road starts at z -2000 (ScoreMarkerManager maps a score of d m to z d - 2000);
	/// the intro and the attract-mode vehicle sit at the origin.</summary>
	const float roadStart = -2000f;

	static void MainScene()
	{
		// Places the scripts find by name.
		Obj("WorldRoot");
		// Both spawn points are raised 0.5 on y: one at the origin for the intro and attract-mode
		// car, the other at roadStart for the run.
		Obj("CarSpawnPoint", null, 0f, 0.5f, 0f);
		Obj("StartPosition", null, 0f, 0.5f, roadStart);
		// 12 behind and 5 above the start, aimed 1 above it: from (0, 5, -2012) toward (0, 1,
		// -2000), a downward look along +z.
		LookingAt(Obj("CameraSpawnPosition", null, 0f, 5f, roadStart - 12f), new Vector3(0f, 1f, roadStart));
		Cam("SkyCamera", Obj("Sky").transform);
		// The section the road starts from; the WorldBuilder lays the rest after it.
		Assets.BareSection("StartSection", 40f).transform.position = new Vector3(0f, 0f, roadStart - 10f);

		// Managers. GameManager wakes first: it loads the save and makes the player's vehicle.
		GameManager gm = Obj("GameManager").AddComponent<GameManager>();
		GameObject worldBuilder = Obj("WorldBuilder");
		gm.worldBuilder = worldBuilder;
		gm.driverPrefab = Assets.DriverPrefab;
		gm.cameraManagerPrefab = Assets.CameraRigPrefab;
		gm.introPrefab = Assets.IntroPrefab;
		gm.UIVehiclePrefab = Assets.UIVehiclePrefab;
		// Added disabled, so its Update does not run until something enables it; GameManager is
		// given the object, not the component.
		worldBuilder.AddComponent<WorldBuilder>().enabled = false;

		Obj("InputManager").AddComponent<InputManager>();
		Obj("TimeScaleController").AddComponent<TimeScaleController>();
		AddAudioManager();
		FXManager fx = Obj("FXManager").AddComponent<FXManager>();
		fx.prefabs = Assets.FXPrefabs;

		GameObject crows = Obj("CrowSpawner");
		// The pool holds only the crow prefab and is initialised before CrowSpawner is added to
		// the same object.
		crows.AddComponent<ObjectPool>().Init(new GameObject[] { Assets.CrowPrefab });
		crows.AddComponent<CrowSpawner>();
		Obj("ScoreMarkerManager").AddComponent<ScoreMarkerManager>().markerPrefab = Assets.ScoreMarkerPrefab;

		// The start screen's view of the waiting car, and the cutscene that leaves it.
		GameObject frontRig = Obj("FrontendRig");
		Vector3 car = new Vector3(0f, 1f, 0f);
		Camera front = Cam("FrontendCamera", frontRig.transform, 0f, 0f, 0f, "MainCamera");
		OrientationController orient = front.gameObject.AddComponent<OrientationController>();
		// Each orientation pairs a field of view with a view transform: portrait 60 with
		// PortraitView, landscape 45 with LandscapeView.
		orient.portraitFOV = 60f;
		orient.landscapeFOV = 45f;
		orient.portraitXForm = LookingAt(Obj("PortraitView", frontRig.transform, 4f, 2.5f, 7f), car).transform;
		orient.landscapeXForm = LookingAt(Obj("LandscapeView", frontRig.transform, 5f, 2f, 6f), car).transform;
		Cutscene(front.gameObject);

		// Photo mode's orbit camera: starts active, its Start puts it away.
		ScreenShotCameraController shotRig = Obj("ScreenshotCamera").AddComponent<ScreenShotCameraController>();
		// An empty array rather than null, so the rig is given nothing extra to switch off.
		shotRig.disableOnStartObjects = new GameObject[0];
		shotRig.collisionMask = LayerMask.GetMask("Ground");
		Cam("Camera", Obj("Pivot", shotRig.transform).transform);

		// The rig is passed on so that ScreenshotScreen can be wired to it directly.
		Hud(shotRig);

		Transform debug = Canvas("DebugCanvas");
		// The frame rate stays shown between its updates.
		debug.gameObject.AddComponent<DebugCanvas>().clear1OnUpdate = false;
		debug.gameObject.AddComponent<HUDFPS>();
		Label("Line1", debug);
		Label("Line2", debug);
		Obj("DebugGraph", debug).AddComponent<DebugGraph>();
		Obj("ReplayManager").AddComponent<ReplayManager>();

		// Six cameras render the sky's cube faces once.
		Transform skybox = Obj("SkyboxCapture").transform;
		skybox.gameObject.AddComponent<SkyboxRenderer>();
		// The six cameras are children of SkyboxCapture, named after the cube faces.
		foreach (string face in new[] { "Front", "Back", "Left", "Right", "Up", "Down" })
		{
			Cam(face, skybox);
		}

		// The sun keeps its shadows over the player's car.
		OffsetFromOtherTransform sun = Obj("Sun").AddComponent<OffsetFromOtherTransform>();
		// CamTarget is looked up by name because no object of that name is built here; the sun
		// stays 10 along x, 40 up and 10 back along z from it.
		sun.otherName = "CamTarget";
		sun.offset = new Vector3(10f, 40f, -10f);
	}

	static void Cutscene(GameObject frontendCamera)
	{
		Cutscene cutscene = Obj("Cutscene").AddComponent<Cutscene>();
		cutscene.frontendCamera = frontendCamera;

		GameObject wide = Obj("WideShot", cutscene.transform);
		// Each shot's set is built inactive, so none of the sets shows when the scene starts.
		wide.SetActive(false);
		GameObject driver = Obj("DriverShot", cutscene.transform);
		driver.SetActive(false);
		GameObject road = Obj("RoadShot", cutscene.transform);
		road.SetActive(false);
		road.AddComponent<Animator>();
		AudioSource engine = road.AddComponent<AudioSource>();

		// Listed wide, driver, road; the durations add up to 1.5 + 1.5 + 1 = 4 seconds. Only the
		// road shot carries the Animator, the engine AudioSource and startMusic.
		cutscene.shots = new CutsceneShot[]
		{
			new CutsceneShot { set = wide, duration = 1.5f },
			new CutsceneShot { set = driver, duration = 1.5f, driverAnimatorState = "LookBack", useDriverAnimator = true, attachedToDriverPosition = true },
			new CutsceneShot { set = road, duration = 1f, driverAnimatorState = "Go", engineSource = engine, startMusic = true },
		};
	}

	static void Hud(ScreenShotCameraController shotRig)
	{
		Transform hud = Canvas("HUD");
		hud.gameObject.AddComponent<HUDManager>();

		// Distance and coins over every screen.
		GameObject common = Ui("Common", hud, true, true);
		// Common is active and full-size, unlike the Page screens built after it, which all start
		// hidden.
		common.AddComponent<Animator>();
		common.AddComponent<CommonScreen>();
		Label("Distance", common.transform);
		Label("DriverDistance", common.transform, "", false);
		SdfImage coin = Ui("Coin", common.transform).AddComponent<SdfImage>();
		coin.sprite = Icon("Coin");
		Label("Text", coin.transform);

		// The screens, in HUDManager's order, all hidden until shown.
		Transform s = Page("StartScreen", hud);
		StartScreen start = s.gameObject.AddComponent<StartScreen>();
		// The mask holds only the Driver layer; StartScreen's onEasterEggHatched event is what
		// makes Driver scale its head by 2.5.
		start.easterEggMask = LayerMask.GetMask("Driver");
		Btn("ShopButton", s);
		Btn("SettingsButton", s);
		BlinkObject blink = Btn("StartButton", s).gameObject.AddComponent<BlinkObject>();
		blink.objectToBlink = Img("Glow", blink.transform).gameObject;
		Btn("DraranorButton", s);
		Btn("AutoRecordButton", s);

		s = Page("GameScreen", hud);
		s.gameObject.AddComponent<GameScreen>();
		Btn("Pause", s);
		// Root is a full-size child created inactive, so the gameplay controls under it stay
		// hidden when GameScreen is shown, until Root is turned on.
		Transform root = Ui("Root", s, false, true).transform;
		Img("Image", Ui("Shield", root).transform);
		Btn("Screenshot", root);
		SpeedoNeedle needle = Ui("Needle", root).AddComponent<SpeedoNeedle>();
		// Velocity 15 to 45 and needle angle 120 to -120 are given as matching ends; the minimum
		// angle is the larger number.
		needle.baseVelocity = 15f;
		needle.peakVelocity = 45f;
		needle.needleMin = 120f;
		needle.needleMax = -120f;
		Label("Hint", root, "Touch left or right to steer").gameObject.AddComponent<TimedDisableOnEnable>().delay = 3f;

		s = Page("PauseScreen", hud);
		PauseScreen pause = s.gameObject.AddComponent<PauseScreen>();
		// Two icon pairs, one for sound and one for camera; the Camera and Sound buttons below
		// each get an Image child to show them.
		pause.soundOn = Icon("SoundOn");
		pause.soundOff = Icon("SoundOff");
		pause.cameraThirdPerson = Icon("CameraThirdPerson");
		pause.cameraFirstPerson = Icon("CameraFirstPerson");
		Btn("Resume", s);
		Btn("Restart", s);
		Img("Image", Btn("Camera", s).transform);
		Img("Image", Btn("Sound", s).transform);
		Btn("Button_Res", s);
		Btn("Button_Debug", s);
		Btn("Button_God", s);

		s = Page("CrashScreen", hud);
		s.gameObject.AddComponent<CrashScreen>();
		Btn("EndButton", s);
		Btn("Screenshot", s);
		// Flash covers the crash screen and is set to go from white to fully transparent white,
		// with a duration of 0.5.
		FadeImageOverTime flash = Ui("Flash", s, true, true).AddComponent<FadeImageOverTime>();
		flash.gameObject.AddComponent<Image>();
		flash.duration = 0.5f;
		flash.startColor = Color.white;
		flash.endColor = new Color(1f, 1f, 1f, 0f);

		GameOverScreen(Page("GameOverScreen", hud));

		s = Page("PrizeScreen", hud);
		s.gameObject.AddComponent<PrizeScreen>();
		Label("Label", s);
		Btn("Use", s);
		Btn("Back", s);

		s = Page("SettingsScreen", hud);
		SettingsScreen settings = s.gameObject.AddComponent<SettingsScreen>();
		// Both sound screens share the same two sprites, so the icon looks the same wherever sound
		// is toggled.
		settings.soundOn = pause.soundOn;
		settings.soundOff = pause.soundOff;
		// SettingsScreen finds this Image as Sound/Image and the buttons as Sound, Credits and
		// Back, so these names must stay as they are.
		Img("Image", Btn("Sound", s).transform);
		Btn("Credits", s);
		Btn("Back", s);

		s = Page("CreditsScreen", hud);
		s.gameObject.AddComponent<CreditsScreen>();
		Btn("Back", s);

		DraranorScreen(Page("DraranorScreen", hud));

		s = Page("ScreenshotScreen", hud);
		s.gameObject.AddComponent<ScreenshotScreen>().cameraRig = shotRig;
		Ui("Preview", s, true, true);
		Btn("Back", s);
		Ui("Slow", s).AddComponent<TimeControlButton>().direction = TimeControlButton.Direction.Slow;
		Ui("Fast", s).AddComponent<TimeControlButton>().direction = TimeControlButton.Direction.Fast;
		// RollDial starts inactive, unlike the two time buttons.
		Ui("RollDial", s, false).AddComponent<TwistRotate>();

		Page("PlayGamesScreen", hud);

		AddFader(hud);
	}

	static void GameOverScreen(Transform s)
	{
		s.gameObject.AddComponent<Animator>();
		s.gameObject.AddComponent<GameOverScreen>();
		Label("BestDistance", s);
		Btn("RestartButton", s);
		Btn("SettingsButton", s);

		Transform leaderboard = Btn("LeaderboardButton", s).transform;
		Img("GPGLeaderboard", leaderboard);
		Img("GPGSignIn", leaderboard);
		Img("Image", leaderboard);

		// TrialBanner starts hidden; the banners under BannerRoot start shown, except
		// ReplayBanner.
		Transform trial = Ui("TrialBanner", s, false).transform;
		Btn("Button", trial);
		Label("Text", trial);

		Transform banners = Ui("BannerRoot", s).transform;
		banners.gameObject.AddComponent<Animator>();

		Transform ad = Ui("AdBanner", banners).transform;
		Btn("Button", ad);
		Label("Text", ad);
		Label("Text", Img("Coin", ad).transform);

		Transform prize = Ui("PrizeBanner", banners).transform;
		Btn("Button", prize);
		Label("Text", prize);
		Label("WinText", prize, "Win a vehicle!");
		Img("Coin", prize);
		Img("DisabledImage", prize);

		Transform present = Ui("PresentBanner", banners).transform;
		Btn("Button", present);
		Label("Text", present);
		Img("Coin", present);
		Img("DisabledImage", present);

		Btn("ReplayBanner", banners, false);
	}

	/// <summary>The studio's page: its games and social links, laid out per orientation.</summary>
	static void DraranorScreen(Transform s)
	{
		s.gameObject.AddComponent<DraranorScreen>();
		Btn("Back", s);

		// Both layouts are built active and full-size; AspectObjectHandler is given both objects,
		// one per orientation.
		Transform landscape = Ui("Landscape", s, true, true).transform;
		Btn("CSButton", Ui("CS", landscape).transform);
		Btn("SIButton", Ui("SI", landscape).transform);
		Btn("Twitter", landscape);
		Btn("Facebook", landscape);

		Transform portrait = Ui("Portrait", s, true, true).transform;
		Transform games = Ui("GamesRect", portrait).transform;
		Btn("CSButton", Ui("CS", games).transform);
		Btn("SIButton", Ui("SI", games).transform);
		Btn("Twitter", portrait);
		Btn("Facebook", portrait);

		AspectObjectHandler aspect = s.gameObject.AddComponent<AspectObjectHandler>();
		aspect.portraitObject = portrait.gameObject;
		aspect.ladscapeObject = landscape.gameObject;
	}

	#endregion

	#region Scene 2: vehicle shop

	static void ShopScene()
	{
		AddAudioManager();

		// The chosen vehicle turns on a stand; a drag orbits the camera around it.
		CarSelection stand = Obj("CarSelection").AddComponent<CarSelection>();
		// The stand turns on its own at a yRotationSpeed of 15, apart from the orbiting camera.
		stand.gameObject.AddComponent<Rotator>().yRotationSpeed = 15;

		// Two nested pivots orbit the camera. CameraPivot at (0, 1, 0) yaws from an initAngle of
		// 30, its child Tilt pitches from 10, and both use a lerpSpeed of 2.
		HorizontalPivot yaw = Obj("CameraPivot", null, 0f, 1f, 0f).AddComponent<HorizontalPivot>();
		yaw.initAngle = 30f;
		yaw.rotationSpeed = 3f;
		yaw.lerpSpeed = 2f;
		VerticalPivot pitch = Obj("Tilt", yaw.transform).AddComponent<VerticalPivot>();
		pitch.initAngle = 10f;
		pitch.rotationSpeed = 2f;
		pitch.lerpSpeed = 2f;
		// Tagged MainCamera and set 0.5 up and 7 back under Tilt, so turning either pivot swings
		// it round the stand.
		Camera view = Cam("Main Camera", pitch.transform, 0f, 0.5f, -7f, "MainCamera");
		// The light copies the camera's transform rather than being parented to it.
		Obj("CameraLight").AddComponent<CopyTransform>().target = view.transform;

		Transform canvas = Canvas("Canvas");
		Transform s = Ui("VehicleScreen", canvas, true, true).transform;
		Label("Label", s);
		Btn("Back", s);
		Btn("Next", s);
		Btn("Previous", s);
		Btn("Use", s);
		Label("Price", Btn("Buy", s).transform);
		Label("Text", Ui("TransactionStatus", s, false).transform);
		Label("PurchaseNote", s, "Any purchase removes the ads");
		// VehicleScreen is added after its children on an active object, so they all exist when
		// its Awake runs at once.
		s.gameObject.AddComponent<VehicleScreen>();

		// Built last so that it draws above the shop screen.
		AddFader(canvas);
	}

	#endregion
}
