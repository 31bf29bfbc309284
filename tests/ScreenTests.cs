/*
 * Tests for screens, banners, photo mode, the shop, achievements and analytics, all driven through
 * Harness.Run text commands such as click, key, wait, touch, untouch, screen and pause. They check
 * results through Harness.Screen, HUD labels, GameData values and lines printed through Host.Log.
 * Captured swaps Host.Log for a list while an action runs, and Logged uses it to capture the
 * output of a command sequence. Most tests start with Harness.Launch, and PlayToGameOver expects
 * the Start screen to be showing. Present timing and reward rolls are controlled by setting a
 * private GameData field through reflection and by reseeding UnityEngine.Random; the achievement
 * test swaps Social.Active for a platform that records what it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
	/// <summary>Drives a run from the Start screen and ends it with a crash and the End button.</summary>
	static void PlayToGameOver()
	{
		Harness.Run("click StartButton", "wait 5");
		// The run is ended by calling Crash directly at the origin with identity rotation, so the
		// test never depends on actually driving into something; the End button is clicked only
		// after a one-second wait.
		GameManager.instance.playerVehicle.Crash(Vector3.zero, Quaternion.identity);
		Harness.Run("wait 1", "click EndButton");
	}

	/// <summary>The lines the stand-ins print meanwhile.</summary>
	static string Captured(Action act)
	{
		var lines = new List<string>();
		// The previous logger is kept so the finally block can restore it even if act throws;
		// without that, later tests would keep writing into this list.
		Action<string> log = Host.Log;
		Host.Log = lines.Add;
		try
		{
			act();
		}
		finally
		{
			Host.Log = log;
		}
		// Lines are joined with \n, so an action that logs nothing yields an empty string, which
		// the analytics test compares against.
		return string.Join("\n", lines);
	}

	static string Logged(params string[] commands)
	{
		return Captured(() => Harness.Run(commands));
	}

	static bool Active(string path)
	{
		// transform.Find returns null for a missing path, so a wrong path fails with an exception
		// rather than returning false; activeInHierarchy is false if any parent is inactive.
		return GameObject.Find("HUD").transform.Find(path).gameObject.activeInHierarchy;
	}

	[Fact]
	public void PauseFreezesTheRunTogglesCameraAndSoundAndRestartDiscardsIt()
	{
		Harness.Launch();
		Harness.Run("click StartButton", "wait 5", "key Escape");
		Assert.Equal(HUDManager.Screen.Pause, Harness.Screen);
		// The distance is read after pausing, so the equality check after the one-second wait
		// shows that the paused run stopped accumulating distance.
		float distance = GameData.travelledDistance;
		Harness.Run("wait 1", "click Camera", "click Sound");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(distance, GameData.travelledDistance);
		Assert.Equal(1, PlayerPrefs.GetInt("CockpitView"));
		Assert.False(AudioManager.instance.IsSoundEnabled());
		Harness.Run("click Resume", "wait 1");
		Assert.Equal(HUDManager.Screen.Game, Harness.Screen);
		Assert.True(GameData.travelledDistance > distance);
		Harness.Run("pause");
		Assert.Equal(HUDManager.Screen.Pause, Harness.Screen);
		// Restart discards the run: the best distance stays 0, so the paused run's distance was
		// never folded into the maximum.
		Harness.Run("click Restart", "wait 1");
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
		Assert.Equal("Best: 0", Harness.Label("Distance"));
		Assert.Equal(0f, GameData.GetTravelledDistanceMax());
		// The shop loads another scene, so a listener volume of 0 there shows that muting survives
		// the scene change.
		Harness.Run("click ShopButton", "wait 1");
		Assert.Equal(0f, AudioListener.volume);
		Assert.False(AudioManager.instance.IsSoundEnabled());
	}

	[Fact]
	public void PhotoModeFreezesTimeOrbitsOnDragsSlowsOnHoldAndBackReturns()
	{
		Harness.Launch();
		Harness.Run("click StartButton", "wait 5", "click Screenshot");
		Assert.Equal(HUDManager.Screen.Screenshot, Harness.Screen);
		Assert.Equal(0f, Time.timeScale);
		Transform pivot = GameObject.Find("ScreenshotCamera/Pivot").transform;
		// A one-finger drag of 270 pixels to the right is expected to turn the pivot's yaw to 45
		// degrees, checked to one decimal place.
		Harness.Run("touch 300 900", "wait 0.1", "touch 570 900", "wait 0.1", "untouch", "wait 0.1");
		Assert.Equal(45f, pivot.eulerAngles.y, 1);
		Camera cam = pivot.GetComponentInChildren<Camera>();
		// The point held at 400,900 and the point tagged 1 start 316.2 px apart (300 across, 100
		// down) and end 447.2 px apart (400, 200), a ratio of √2; the expected field of view is 60
		// × √0.5, about 42.4.
		Harness.Run("touch 400 900", "touch 700 1000 1", "wait 0.1", "touch 800 1100 1", "wait 0.5", "untouch", "wait 0.1");
		Assert.Equal(60f * Mathf.Sqrt(0.5f), cam.fieldOfView, 1);
		Harness.Run("click Slow", "wait 0.5");
		// The first Slow press is expected to leave timeScale at 0.25 or up to 2/30 above it; the
		// second press returns time to a full freeze.
		Assert.InRange(Time.timeScale, 0.25f, 0.25f + 2f / 30f);
		Harness.Run("click Slow", "wait 0.1");
		Assert.Equal(0f, Time.timeScale);
		Harness.Run("click Back", "wait 0.1");
		Assert.Equal(HUDManager.Screen.Game, Harness.Screen);
		Assert.Equal(1f, Time.timeScale);
		// Leaving photo mode destroys the screenshot camera; Unity converts a destroyed or missing
		// object to false.
		Assert.False(GameObject.Find("ScreenshotCamera"));
	}

	[Fact]
	public void FirstPresentGivesHundredCoinsThenTheWaitIsShown()
	{
		Harness.Launch();
		PlayToGameOver();
		Harness.Run("click PresentBanner/Button");
		Assert.Equal("You got 100", Harness.Label("PresentBanner/Text"));
		Assert.Equal(100, GameData.GetTotalCoinCount());
		Assert.Equal("100", Harness.Label("Coin/Text"));
		Harness.Run("click RestartButton", "wait 1");
		PlayToGameOver();
		Assert.False(Active("GameOverScreen/BannerRoot/PresentBanner/Button"));
		// After the first present the banner button is hidden and the label shows the remaining
		// wait; just after taking it, a six-hour wait reads 5h 59m.
		Assert.Equal("5h 59m", Harness.Label("PresentBanner/Text"));
	}

	[Fact]
	public void WithNoRewardedAdTheBannerSaysPlayAgain()
	{
		Harness.Launch();
		PlayToGameOver();
		// With no rewarded ad loaded, the ad banner only says Play Again! and its button stays
		// inactive.
		Assert.Equal("Play Again!", Harness.Label("AdBanner/Text"));
		Assert.False(Active("GameOverScreen/BannerRoot/AdBanner/Button"));
	}

	[Fact]
	public void PrizeSpendsHundredCoinsAndUnlocksTheShownVehicle()
	{
		Harness.Launch();
		PlayToGameOver();
		// With zero coins the banner reads 100 to go, so the prize costs 100; the first present's
		// 100 coins then pay for it exactly.
		Assert.Equal("100 to go", Harness.Label("PrizeBanner/Text"));
		Harness.Run("click PresentBanner/Button", "click PrizeBanner/Button");
		Assert.Equal(HUDManager.Screen.Prize, Harness.Screen);
		Assert.Equal(0, GameData.GetTotalCoinCount());
		// The prize is identified by matching the shown label against VehicleInfoSet; FindIndex
		// gives -1 when nothing matches, so the check that the index is above 0 also rules out
		// index 0.
		int prize = Array.FindIndex(VehicleInfoSet.instance.data, v => v.label == Harness.Label("PrizeScreen/Label"));
		Assert.True(prize > 0);
		Assert.True(GameData.GetVehicleUnlocked(prize));
		Harness.Run("click PrizeScreen/Use", "wait 1");
		Assert.Equal(prize, GameData.GetVehicle());
		// StartsWith is used because Unity appends a suffix such as (Clone) to instantiated object
		// names.
		Assert.StartsWith(VehicleInfoSet.instance.data[prize].prefab.name, GameManager.instance.playerVehicle.name);
	}

	[Fact]
	public void TenthRunOffersATrialAndAcceptingDrivesTheLockedVehicle()
	{
		Harness.Launch();
		// Nine direct ApplySessionStats calls count as runs, which makes the played run the tenth.
		for (int i = 0; i < 9; ++i)
			GameData.ApplySessionStats();
		PlayToGameOver();
		Assert.True(Active("GameOverScreen/TrialBanner"));
		string text = Harness.Label("TrialBanner/Text");
		// The banner text has the form Try "label" ?, which is used to recover the offered
		// vehicle's index.
		int trial = Array.FindIndex(VehicleInfoSet.instance.data, v => text == "Try \"" + v.label + "\" ?");
		Assert.True(trial > 0);
		Harness.Run("click TrialBanner/Button", "wait 1");
		Assert.True(GameData.IsTrial());
		// During the trial the vehicle is driven while it still counts as not available.
		Assert.False(GameData.GetVehicleAvailable(trial));
		Assert.Equal(trial, GameData.GetVehicle());
		Assert.StartsWith(VehicleInfoSet.instance.data[trial].prefab.name, GameManager.instance.playerVehicle.name);
	}

	[Fact]
	public void LeaderboardButtonSignsInReportsTheRunAndShowsTheBoard()
	{
		Harness.Launch();
		PlayToGameOver();
		// The leaderboard score is the best distance times 1000, truncated to long; 321.5 m gives
		// 321500.
		long score = (long)(GameData.GetTravelledDistanceMax() * 1000f);
		Assert.True(score > 0);
		Assert.False(Global.UserSignedIn);
		Harness.Run("click LeaderboardButton");
		Assert.True(Global.UserSignedIn);
		Assert.True(Active("GameOverScreen/LeaderboardButton/GPGLeaderboard"));
		// The first click signs in; the log from a second click contains the board's entries.
		string board = Logged("click LeaderboardButton");
		Assert.Contains("1. Player " + score, board);
		Harness.Run("click RestartButton", "wait 1", "click StartButton", "wait 1");
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ScoreMarker>(), m => m.GetComponentInChildren<Text>().text == "Player");
	}

	[Fact]
	public void ShopBrowsesPricesDeclinesABuyAndUsesAnUnlockedVehicle()
	{
		string dir = Harness.Launch();
		GameData.SetVehicleUnlocked(2);
		Harness.Run("click ShopButton", "wait 1");
		// The shop is the scene at build index 2.
		Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("Hatchback", Harness.Label("Label"));
		Harness.Run("click Next");
		Assert.Equal("Rally Hatchback", Harness.Label("Label"));
		Assert.Equal("$0.99", Harness.Label("Price"));
		Harness.Run("click Buy", "wait 1");
		// The purchase fails here, the status shows Purchase Failed, and vehicle 1 stays
		// unavailable.
		Assert.Equal("Purchase Failed", Harness.Label("TransactionStatus/Text"));
		Assert.False(GameData.GetVehicleAvailable(1));
		// Next moves from vehicle 1 to vehicle 2, which was unlocked above, so Use selects it and
		// returns to Start; the relaunch with the same folder shows that the choice was saved.
		Harness.Run("click Next", "click Use", "wait 1");
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
		Harness.Launch(dir);
		Assert.Equal(2, GameData.GetVehicle());
		// Previous followed by Back leaves the saved choice unchanged.
		Harness.Run("click ShopButton", "wait 1", "click Previous", "click Back", "wait 1");
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
		Assert.Equal(2, GameData.GetVehicle());
	}

	[Fact]
	public void SettingsCreditsAndStudioLinksOpenAndReturn()
	{
		Harness.Launch();
		Harness.Run("click SettingsButton", "click Credits");
		Assert.Equal(HUDManager.Screen.Credits, Harness.Screen);
		Harness.Run("click CreditsScreen/Back");
		Assert.Equal(HUDManager.Screen.Settings, Harness.Screen);
		Harness.Run("key Escape");
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
		Harness.Run("click DraranorButton");
		Assert.Equal(HUDManager.Screen.Draranor, Harness.Screen);
		string opened = Logged("click Portrait/GamesRect/CS/CSButton", "click Portrait/GamesRect/SI/SIButton", "click Portrait/Twitter", "click Portrait/Facebook");
		// Each of the four link buttons is expected to print one open URL line with an https
		// address.
		Assert.Equal(4, opened.Split('\n').Count(l => l.StartsWith("open URL https://")));
		Assert.Contains("twitter.com", opened);
		Harness.Run("key Escape");
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
	}

	[Fact]
	public void EveryThirdRunARestartTriesAnInterstitialAd()
	{
		Harness.Launch();
		var tried = new List<bool>();
		for (int i = 0; i < 3; ++i)
			tried.Add(Logged("click StartButton", "wait 1", "key Escape", "click Restart", "wait 1").Contains("Ad/Interstitial/FailedToLoad"));
		Assert.Equal(new[] { false, false, true }, tried);
		Assert.Equal(HUDManager.Screen.Start, Harness.Screen);
		// A failed interstitial must not leave the game muted.
		Assert.False(GameManager.muted);
	}

	[Fact]
	public void OrientationMovesTheCameraLaysOutTheStudioScreenAndScalesTheCanvas()
	{
		Harness.Launch();
		Camera front = GameObject.Find("FrontendCamera").GetComponent<Camera>();
		Harness.Run("click DraranorButton", "screen 1920 1080", "wait 0.1");
		Assert.Equal(45f, front.fieldOfView);
		Assert.Equal(GameObject.Find("LandscapeView").transform.position, front.transform.position);
		Assert.True(Active("DraranorScreen/Landscape"));
		Assert.False(Active("DraranorScreen/Portrait"));
		Harness.Run("screen 640 360", "wait 0.1");
		// At 640x360 the HUD canvas is expected to scale by 0.5.
		Assert.Equal(0.5f, GameObject.Find("HUD").GetComponent<Canvas>().scaleFactor);
		Harness.Run("screen 1080 1920", "wait 0.1");
		Assert.Equal((GameObject.Find("PortraitView").transform.position, 60f), (front.transform.position, front.fieldOfView));
		// The touch at x 700 lies left of the 960 centre in a 1920-wide landscape screen, so it
		// steers left; in 1080-wide portrait it lies right of the 540 centre, so it steers right.
		Harness.Run("screen 1920 1080", "key Escape", "click StartButton", "wait 5", "touch 700 500", "wait 0.1");
		Assert.Equal(InputManager.SteeringDirection.Left, InputManager.instance.steerDirection);
		Harness.Run("untouch", "screen 1080 1920", "wait 0.1", "touch 700 500", "wait 0.1");
		Assert.Equal(InputManager.SteeringDirection.Right, InputManager.instance.steerDirection);
	}

	[Fact]
	public void SevenQuickTapsOnTheDriversHeadMakeItBig()
	{
		Harness.Launch();
		Camera cam = Camera.main;
		Transform head = GameManager.instance.playerVehicle.myDriver.driversHead;
		// The head is brought into camera space through the inverse camera rotation, then divided
		// by depth z and by the tangent of half the vertical field of view; x is also divided by
		// the aspect w/h, and the -1..1 result is mapped to pixels.
		Vector3 p = Quaternion.Inverse(cam.transform.rotation) * (head.position - cam.transform.position);
		float tan = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad), w = Screen.width, h = Screen.height;
		float x = (p.x / p.z / (tan * w / h) + 1f) * w / 2f, y = (p.y / p.z / tan + 1f) * h / 2f;
		Vector3 scale = head.localScale;
		for (int i = 0; i < 7; ++i)
			Harness.Run("touch 10 10", "wait 0.05", "untouch", "wait 0.05");
		Assert.Equal(scale, head.localScale);
		for (int i = 0; i < 7; ++i)
			Harness.Run(FormattableString.Invariant($"touch {x} {y}"), "wait 0.05", "untouch", "wait 0.05");
		// Seven quick taps on the head's projected position scale it by 2.5.
		Assert.Equal(scale * 2.5f, head.localScale);
	}

	static void PresentTakenAt(DateTime time)
	{
		var flags = System.Reflection.BindingFlags.NonPublic;
		// GetValue(null) reads the static non-public field current, which holds the GameData
		// instance whose private presentLastAwardedTime is then overwritten.
		object data = typeof(GameData).GetField("current", flags | System.Reflection.BindingFlags.Static).GetValue(null);
		typeof(GameData).GetField("presentLastAwardedTime", flags | System.Reflection.BindingFlags.Instance).SetValue(data, time);
	}

	static int SeedRolling(float min, float max)
	{
		// Tries seeds from 1 upward and returns the first whose first Random.value falls in [min,
		// max).
		for (int seed = 1; ; ++seed)
		{
			UnityEngine.Random.InitState(seed);
			float roll = UnityEngine.Random.value;
			if (roll >= min && roll < max)
				return seed;
		}
	}

	[Fact]
	public void LaterPresentsAfterSixHoursRollTwentyFiveFiftyOrHundred()
	{
		Harness.Launch();
		GameData.SetPresentCollected();
		int coins = 0;
		foreach (var (min, max, amount) in new[] { (0f, 0.6f, 25), (0.6f, 0.9f, 50), (0.9f, 1.1f, 100) })
		{
			// Setting the last present to six hours and one second ago makes a present available
			// again.
			PresentTakenAt(DateTime.UtcNow.AddHours(-6).AddSeconds(-1));
			PlayToGameOver();
			// Reseeding just before the click means the roll made by the click is expected to use
			// that seed's first value: below 0.6 gives 25, 0.6 to 0.9 gives 50, and 0.9 or more
			// gives 100.
			UnityEngine.Random.InitState(SeedRolling(min, max));
			Harness.Run("click PresentBanner/Button");
			Assert.Equal("You got " + amount, Harness.Label("PresentBanner/Text"));
			Assert.Equal(coins += amount, GameData.GetTotalCoinCount());
			Harness.Run("click RestartButton", "wait 1");
		}
		// Four presents: the one marked collected at the start plus the three rolled ones.
		Assert.Equal(4, GameData.GetPresentsCollected());
	}

	[Fact]
	public void PrizeNeedsHundredCoinsRepeatsAreStillPaidAndPremiumIsNeverGiven()
	{
		Harness.Launch();
		GameData.AddPresentCoins(99);
		PlayToGameOver();
		Assert.Equal("1 to go", Harness.Label("PrizeBanner/Text"));
		Assert.False(Active("GameOverScreen/BannerRoot/PrizeBanner/Button"));
		GameData.AddPresentCoins(1);
		// After adding the last coin, the prize button only becomes active once the game over
		// screen is left for Settings and shown again.
		Harness.Run("click GameOverScreen/SettingsButton", "click SettingsScreen/Back");
		Assert.True(Active("GameOverScreen/BannerRoot/PrizeBanner/Button"));
		for (int i = 1; i < 4; ++i)
			GameData.SetVehicleUnlocked(i);
		string log = Logged("click PrizeBanner/Button");
		Assert.Contains("analytics: event Prize/Repeat/", log);
		Assert.Equal(0, GameData.GetTotalCoinCount());
		Assert.False(GameData.GetVehicleAvailable(4));
		Harness.Run("click PrizeScreen/Back");
		Assert.Equal(HUDManager.Screen.GameOver, Harness.Screen);
		Assert.Equal("100 to go", Harness.Label("PrizeBanner/Text"));
	}

	[Fact]
	public void TrialIsOfferedOnlyWithMoreThanAFifthOfVehiclesLocked()
	{
		Harness.Launch();
		for (int i = 1; i < 4; ++i)
			GameData.SetVehicleUnlocked(i);
		for (int i = 0; i < 9; ++i)
			GameData.ApplySessionStats();
		PlayToGameOver();
		// The trial counter is due, but with vehicles 0 to 3 unlocked the trial banner stays
		// hidden and the normal banner row shows instead.
		Assert.True(GameData.IsTrialAvailable());
		Assert.False(Active("GameOverScreen/TrialBanner"));
		Assert.True(Active("GameOverScreen/BannerRoot"));
	}

	[Fact]
	public void CrashInPhotoModeKeepsPhotoModeAndTheDelayedGameOverLeavesIt()
	{
		Harness.Launch();
		Harness.Run("click StartButton", "wait 5", "click Screenshot");
		GameManager.instance.playerVehicle.Crash(Vector3.zero, Quaternion.identity);
		Assert.Equal(HUDManager.Screen.Screenshot, Harness.Screen);
		Harness.Run("click ScreenshotScreen/Back");
		Assert.Equal(HUDManager.Screen.Crashed, Harness.Screen);
		// The delayed game over is started and photo mode is entered again; after 13 seconds in
		// slow motion the game over screen replaces photo mode and screenshotMode is cleared.
		HUDManager.instance.ShowDelayedGameOverScreen();
		Harness.Run("click CrashScreen/Screenshot", "click Slow", "wait 13");
		Assert.Equal(HUDManager.Screen.GameOver, Harness.Screen);
		Assert.False(GameManager.instance.screenshotMode);
	}

	/// <summary>
	/// Records each ReportProgress call as an id and percent, and LoadAchievements hands back
	/// whatever was put in loaded; ReportScore, LoadUsers and ShowAchievementsUI do nothing.
	/// </summary>
	class Platform : UnityEngine.SocialPlatforms.ISocialPlatform
	{
		public readonly List<(string, double)> reported = new List<(string, double)>();
		public UnityEngine.SocialPlatforms.IAchievement[] loaded;
		public UnityEngine.SocialPlatforms.ILocalUser localUser { get { return null; } }
		public void ReportScore(long score, string board, Action<bool> callback) { }
		public void ReportProgress(string id, double progress, Action<bool> callback) { reported.Add((id, progress)); }
		public void LoadAchievements(Action<UnityEngine.SocialPlatforms.IAchievement[]> callback) { callback(loaded); }
		public void LoadUsers(string[] userIDs, Action<UnityEngine.SocialPlatforms.IUserProfile[]> callback) { }
		public void ShowAchievementsUI() { }
	}

	class Loaded : UnityEngine.SocialPlatforms.IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
	}

	[Fact]
	public void AchievementsReportOnlyRisesAndLoadedProgressIsNotSentBack()
	{
		Harness.Clean();
		Achievements.Clear();
		var social = new Platform();
		Social.Active = social;
		// Progress is given either as a fraction or as a value and target, and is reported in
		// percent: 3 of 4 gives 75, and 6 of 4 is capped at 100; Invalid and Count are ignored.
		Achievements.SetProgress(AchievementId.runsilver, 0.5f);
		Achievements.SetProgress(AchievementId.coinbronze, 3, 4);
		Achievements.SetProgress(AchievementId.coinsilver, 6, 4);
		Achievements.SetProgress(AchievementId.Invalid, 1f);
		Achievements.SetProgress(AchievementId.Count, 1f);
		Achievements.ReportAll();
		Assert.Equal(new[] { ("ACHIEVEMENT_ID_02", 50.0), ("ACHIEVEMENT_ID_10", 75.0), ("ACHIEVEMENT_ID_11", 100.0) }, social.reported);
		social.reported.Clear();
		// Setting the same or a lower value reports nothing, although the lower value does become
		// the stored progress.
		Achievements.SetProgress(AchievementId.runsilver, 0.5f);
		Achievements.SetProgress(AchievementId.coinbronze, 0.25f);
		Achievements.ReportAll();
		Assert.Empty(social.reported);
		Assert.Equal(0.25f, Achievements.GetProgress(AchievementId.coinbronze));
		Assert.Equal(0f, Achievements.GetProgress(AchievementId.Invalid));
		social.loaded = new[] { new Loaded { id = "ACHIEVEMENT_ID_18", percentCompleted = 40 }, new Loaded { id = "unknown", percentCompleted = 90 } };
		// Refresh replaces local progress with the loaded values: ID_18 at 40 percent becomes 0.4
		// for flipgold, runsilver drops to 0, and the unknown id is skipped; the loaded values are
		// not reported back.
		Achievements.Refresh();
		Achievements.ReportAll();
		Assert.Empty(social.reported);
		Assert.Equal(0.4f, Achievements.GetProgress(AchievementId.flipgold), 5);
		Assert.Equal(0f, Achievements.GetProgress(AchievementId.runsilver));
		Assert.Equal(AchievementId.runbronze, Achievements.GetIdFromString("ACHIEVEMENT_ID_01"));
		Assert.Equal(AchievementId.Invalid, Achievements.GetIdFromString("unknown"));
	}

	[Fact]
	public void GameOverDistanceIsReportedInHundredMetreBuckets()
	{
		Harness.Clean();
		// Before launch, GameOver logs nothing.
		Assert.Equal("", Captured(() => Analytics.GameOver(500f)));
		Harness.Launch();
		// Distances are floored to 100 m and padded to four digits: 99.9 gives 0000m, 950 gives
		// 0900m, and 12345 gives the five-digit 12300m.
		string log = Captured(() => Array.ForEach(new[] { 0f, 99.9f, 100f, 950f, 1234f, 12345f }, d => Analytics.GameOver(d)));
		var buckets = new[] { "0000m", "0000m", "0100m", "0900m", "1200m", "12300m" };
		Assert.Equal(string.Join("\n", buckets.Select(b => "analytics: event Game/GameOver/" + b + "/0")), log);
	}
}
