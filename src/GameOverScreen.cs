/*
 * Shows the end-of-run results and the offers around them: a rewarded-video coin bonus, a timed
 * present, a prize counter, a free vehicle trial, the leaderboard and a replay share button. Awake
 * only finds child objects and wires button listeners. OnEnable raises onDisplayed, sets
 * GameManager.gameOver and runs Setup, which records the run's stats and decides which offers to
 * show, then Refresh for the coin-dependent prize banner. Paths that grant coins save GameData,
 * call Refresh and raise onCoinsChanged. Sign-in and recording events are subscribed in Setup and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class GameOverScreen : MonoBehaviour
{
	const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

	/// <summary>
	/// Raised after a present or a rewarded ad grants coins.
	/// </summary>
	public static event Action onCoinsChanged;
	public static event Action onDisplayed;

	Text distanceBestText;
	GameObject trialBanner;
	Text trialText;
	/// <summary>
	/// Index of the vehicle offered for trial, or -1 when none is offered.
	/// </summary>
	int trialVehicle;

	GameObject adBanner;
	Button adButton;
	Text adText;
	GameObject coinImage;
	Text adCoinText;

	GameObject prizeBanner;
	Button prizeButton;
	Text prizeToGoText;
	GameObject prizeWinText;
	GameObject prizeCoinImage;
	GameObject prizeDisabledImage;

	GameObject presentBanner;
	Button presentButton;
	Text presentText;
	GameObject presentCoinImage;
	GameObject presentDisabledImage;

	private Transform bannerRootXF;

	Button leaderboardButton;
	GameObject gpgLeaderboardImage;
	GameObject gpgSignInImage;
	/// <summary>
	/// Set once the run's distance has gone to the leaderboard, so a later sign-in event does not
	/// report it again.
	/// </summary>
	bool scoreReported;
	float distance;

	/// <summary>
	/// Makes Setup run only once for the life of this object, even if the screen is enabled again.
	/// </summary>
	bool hasBeenEnabled;

	GameObject shareRecordingBtn;

	void Awake()
	{
		AdMediation.GetRewardAmount ("DefaultRewardedVideo");

		distanceBestText = transform.Find ("BestDistance").GetComponent<Text> ();

		#region Restart
		{
			var restartButt = transform.Find ("RestartButton").GetComponent<Button> ();
			restartButt.onClick.AddListener (Restart);
		}
		#endregion

		#region Settings
		{
			Button settingsButton = transform.Find ("SettingsButton").GetComponent<Button>();
			settingsButton.onClick.AddListener(delegate() {
				HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			});
		}
		#endregion

		#region Trial
		{
			var bannerXF = transform.Find ("TrialBanner");

			trialBanner = bannerXF.gameObject;
			var trialTryButton = bannerXF.Find ("Button").GetComponent<Button> ();
			trialText = bannerXF.Find ("Text").GetComponent<Text> ();

			trialTryButton.onClick.AddListener (delegate() {
				// Ignores the tap when no trial vehicle was chosen.
				if (trialVehicle < 0)
					return;

				GameData.ActivateTrial();
				GameData.SetVehicle(trialVehicle);
				GameData.Save();

				GameManager.instance.Restart();
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

				Analytics.FreeTrial(trialVehicle, true);
			});
		}
		#endregion

		#region Ad
		{
			bannerRootXF = transform.Find ("BannerRoot");

			var bannerXF = bannerRootXF.Find ("AdBanner");
			adBanner = bannerXF.gameObject;
			adButton = bannerXF.Find ("Button").GetComponent<Button> ();
			adText = bannerXF.Find ("Text").GetComponent<Text> ();
			coinImage = bannerXF.Find ("Coin").gameObject;
			adCoinText = coinImage.transform.GetComponentInChildren<Text> ();

			adButton.onClick.AddListener (delegate() {
				// Disabled at once so repeated taps cannot start a second video; OnAdShowResult
				// turns it back on when no reward was given and another ad is ready.
				adButton.interactable = false;
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

				if (AdMediation.IsRewardedVideoAvailable()) {
					GameManager.MuteGame (); // We are showing an ad
					AdMediation.ShowRewardedVideo (OnAdShowResult, GameManager.UnmuteGame);
				}
			});
		}
		#endregion

		#region Prize
		{
			var bannerXF = bannerRootXF.Find ("PrizeBanner");

			prizeBanner = bannerXF.gameObject;
			prizeButton = bannerXF.Find ("Button").GetComponent<Button> ();
			prizeToGoText = bannerXF.Find ("Text").GetComponent<Text> ();
			prizeWinText = bannerXF.Find ("WinText").gameObject;
			prizeCoinImage = bannerXF.Find ("Coin").gameObject;
			prizeDisabledImage = bannerXF.Find ("DisabledImage").gameObject;

			prizeButton.onClick.AddListener (delegate() {
				HUDManager.instance.GoToScreen (HUDManager.Screen.Prize);
				AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			});
		}
		#endregion

		#region Present
		{
			var bannerXF = bannerRootXF.Find ("PresentBanner");

			presentBanner = bannerXF.gameObject;
			presentButton = bannerXF.Find ("Button").GetComponent<Button> ();
			presentText = bannerXF.Find ("Text").GetComponent<Text> ();
			presentCoinImage = bannerXF.Find ("Coin").gameObject;
			presentDisabledImage = bannerXF.Find ("DisabledImage").gameObject;

			presentButton.onClick.AddListener (delegate() {
				CollectPresent();
				AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			});
		}
		#endregion

		#region PlayGames
		{
			leaderboardButton = transform.Find ("LeaderboardButton").GetComponent<Button>();

			gpgLeaderboardImage = leaderboardButton.transform.Find ("GPGLeaderboard").gameObject;
			gpgSignInImage = leaderboardButton.transform.Find ("GPGSignIn").gameObject;
			
			leaderboardButton.transform.Find ("Image").gameObject.SetActive (false);

			leaderboardButton.onClick.AddListener(delegate() {
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				// When not signed in, a tap only starts a sign-in if the previous attempt has
				// completed; the result comes back through OnUserSignedIn, which swaps the button
				// icons.
				if (!Global.UserSignedIn) {
					if (Global.UserSignInComplete) {
						// Start a sign in
						Global.SignIn();
					}
					// else we are waiting for the first sign in dialog or last sign in to complete
				}
				else {
					Leaderboards.Show(LEADERBOARD_ID);
				}
			});
		}
		#endregion
		
		#region Replay
		{
			shareRecordingBtn = bannerRootXF.Find("ReplayBanner").gameObject;

			shareRecordingBtn.GetComponent<Button>().onClick.AddListener(delegate () {
				GameManager.MuteGame();
				ReplayManager.ShowUI((RectTransform)shareRecordingBtn.transform, GameManager.UnmuteGame);
			});
		}
		#endregion
	}

	void OnDestroy() {
		// These events are static, so without these removals they would keep calling into this
		// object after it is destroyed.
		Global.SignedInEvent -= OnUserSignedIn;
		ReplayManager.recordingStateChanged -= OnRecordingStateChanged;
	}

	// End click functions.
	void Restart() {
		GameManager.instance.Restart();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

		// A trial was offered but a plain restart was chosen, so the trial is reported with false;
		// the trial button reports true.
		if (trialVehicle >= 0)
			Analytics.FreeTrial(trialVehicle, false);
	}

	void CollectPresent()
	{
		int coinCount;
		// The first present always gives 100 coins. Later presents roll: below 0.6 gives 25, below
		// 0.9 gives 50, otherwise 100, which is about a 60/30/10 split. Example: a roll of 0.75
		// gives 50.
		if (GameData.GetPresentsCollected () == 0) {
			coinCount = 100;
		} else {
			float roll = UnityEngine.Random.value;
			
			if(roll < 0.6f)
				coinCount = 25;
			else if(roll < 0.9f)
				coinCount = 50;
			else
				coinCount = 100;
		}

		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CoinPickup);

		presentText.text = "You got " + coinCount;
		presentDisabledImage.SetActive (false);
		presentCoinImage.SetActive (true);
		presentButton.gameObject.SetActive (false);

		GameData.AddPresentCoins (coinCount);
		GameData.SetPresentCollected ();
		GameData.Save ();

		Refresh ();

		if (onCoinsChanged != null)
			onCoinsChanged ();

		Analytics.PresentCollected(coinCount);
	}

	void OnAdShowResult(string rewardName, int rewardAmount)
	{
		// Only a positive Credits reward counts, and it is capped at 100: a reward of 150 grants
		// and shows 100.
		if (rewardName == "Credits" && rewardAmount > 0) {
			GameData.AddCoinsByAd (UnityEngine.Mathf.Min(100, rewardAmount));
			GameData.Save ();
			GameManager.DelayInterstitialAd ();
			Refresh ();

			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.CoinPickup);

			adButton.gameObject.SetActive (false);
			adText.text = "Earned " + UnityEngine.Mathf.Min(100, rewardAmount);
			coinImage.SetActive (false);

			if (onCoinsChanged != null)
				onCoinsChanged ();
		}
		else {
			// Do we still have an ad??
			int adReward = AdMediation.GetRewardAmount ("DefaultRewardedVideo");
			// Same check as Setup: the button comes back only if another video is ready with a
			// positive reward; otherwise the banner falls back to the play-again text.
			if (AdMediation.IsRewardedVideoAvailable () && adReward > 0) {
				adText.text = "Earn!";
				adCoinText.text = adReward.ToString();
				adButton.gameObject.SetActive (true);
				adButton.interactable = true;
				coinImage.SetActive (true);
			}
			else {
				adButton.gameObject.SetActive (false);
				adText.text = "Play Again!";
				coinImage.SetActive (false);
			}
		}
	}

	void OnUserSignedIn (bool signedIn)
	{
		if (signedIn && !scoreReported) {
			// Distance is sent in thousandths as a whole number, truncated: 12.5 becomes 12500.
			Leaderboards.ReportScore (LEADERBOARD_ID, (long)(distance * 1000.0f), true, null);
			scoreReported = true;
		}
		gpgLeaderboardImage.SetActive (signedIn);
		gpgSignInImage.SetActive (!signedIn);
	}

	void OnRecordingStateChanged(bool recording)
	{
		// Only the end of a recording matters. The handler then removes itself, so it acts once,
		// and shows the share button if a recording exists.
		if(recording) { return; }

		ReplayManager.recordingStateChanged -= OnRecordingStateChanged;
		shareRecordingBtn.SetActive(ReplayManager.hasRecording);
	}

	void Setup()
	{
		if (hasBeenEnabled)
			return;

		hasBeenEnabled = true;

		// Stats
		distance = GameData.travelledDistance;
		// distance is read before the session stats are applied and reset, so later uses see the
		// value from before those calls.
		GameData.ApplySessionStats();
		GameData.ResetSessionStats();
		GameData.Save();

		GameData.ApplyAchievements(); // For Achievements continualy running between sessions
		
		// The subscription covers a sign-in that finishes later. If the user is already signed in,
		// the score is reported right away and scoreReported stops a second report.
		Global.SignedInEvent += OnUserSignedIn;
		if (Global.UserSignedIn) {
			Leaderboards.ReportScore (LEADERBOARD_ID, (long)(distance * 1000.0f), true, null);
			scoreReported = true;
		}
		gpgLeaderboardImage.SetActive (Global.UserSignedIn);
		gpgSignInImage.SetActive (!Global.UserSignedIn);

		Analytics.GameOver (distance);

		// Ads
		int adReward = AdMediation.GetRewardAmount ("DefaultRewardedVideo");
		if (AdMediation.IsRewardedVideoAvailable() && adReward > 0) {
			adText.text = "Earn!";
			adCoinText.text = adReward.ToString();
			adButton.gameObject.SetActive (true);
			adButton.interactable = true;
			coinImage.SetActive (true);
		}
		else {
			adButton.gameObject.SetActive (false);
			adText.text = "Play Again!";
			coinImage.SetActive (false);
		}

		// Replay
		if(ReplayManager.isRecording) {
			// Subscribing before stopping catches the stop notification. The share button stays
			// hidden while recording, and OnRecordingStateChanged shows it later.
			ReplayManager.recordingStateChanged += OnRecordingStateChanged;
			ReplayManager.StopRecording();
		}
		shareRecordingBtn.SetActive(!ReplayManager.isRecording && ReplayManager.hasRecording);

		trialBanner.SetActive (false);
		trialVehicle = -1;

		if (GameData.IsTrialAvailable()) {
			// Trial
			VehicleInfo[] data = VehicleInfoSet.instance.data;
			int vehicleCount = data.Length;
			List<int> unusedVehicles = new List<int> (vehicleCount);
			for (int i=0 ; i<vehicleCount ; ++i) {
				if(!GameData.GetVehicleAvailable(i))
					unusedVehicles.Add (i);
			}

			// A trial is offered only when more than a fifth of the vehicles (integer division)
			// are unavailable: with 12 vehicles, 12 / 5 = 2, so at least 3 must be unavailable.
			if(unusedVehicles.Count > vehicleCount / 5) {
				trialVehicle = unusedVehicles [UnityEngine.Random.Range (0, unusedVehicles.Count)];
			}

			if (trialVehicle >= 0) {
				// The trial banner replaces the whole banner root, which holds the ad, prize,
				// present and replay banners.
				bannerRootXF.gameObject.SetActive (false);
				trialBanner.SetActive (true);

				string name = data [trialVehicle].label;
				trialText.text = string.Format ("Try \"{0}\" ?", name);

				GameManager.instance.CreateUIVehicle (trialVehicle, false);
			}
		}

		// Present
		TimeSpan presentTime = GameData.TimeToNextPresent ();
		// While the next present is still pending, the button is hidden and the wait shows as
		// hours and two-digit minutes, such as 1h 05m.
		if (presentTime > TimeSpan.Zero) {
			presentButton.gameObject.SetActive (false);
			presentDisabledImage.SetActive (true);
			presentText.text = string.Format ("{0}h {1:D2}m", presentTime.Hours, presentTime.Minutes);
		}
		else {
			presentButton.gameObject.SetActive (true);
			presentButton.interactable = true;
		}
		
		// Score
		distanceBestText.text = "Best: " + GameData.GetTravelledDistanceMax().ToString("F0");
	}

	void Refresh()
	{
		// Prize
		if (GameData.GetTotalCoinCount () >= 100) {
			prizeCoinImage.SetActive (false);
			prizeToGoText.gameObject.SetActive (false);
			prizeDisabledImage.SetActive (false);
			prizeButton.gameObject.SetActive (true);
			prizeButton.interactable = true;
			prizeWinText.SetActive (true);
		} else {
			prizeWinText.SetActive (false);
			prizeButton.gameObject.SetActive (false);
			prizeCoinImage.SetActive (true);
			prizeToGoText.gameObject.SetActive (true);
			prizeToGoText.text = string.Format ("{0} to go", 100 - GameData.GetTotalCoinCount ());
			prizeDisabledImage.SetActive (true);
		}
	}

	// Mono functions.
	void OnEnable()
	{
		if (onDisplayed != null)
			onDisplayed ();

		// The entry animations are turned off unless this screen follows the crash screen, so they
		// play only after a crash.
		if (HUDManager.instance.GetLastScreen () != HUDManager.Screen.Crashed) {
			GetComponent<Animator> ().enabled = false;
			bannerRootXF.GetComponent<Animator>().enabled = false;
		}

		// Set before Setup; HUDManager.ShowCrashedScreen also reads this flag to switch screens
		// even in screenshot mode.
		GameManager.gameOver = true;

		// Setup runs only on the first enable, while Refresh runs on every enable so the prize
		// banner follows the current coin total.
		Setup ();
		Refresh ();
	}
}
