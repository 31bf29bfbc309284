/*
 * Keeps one interstitial ad in static state and moves it through load, show and close by polling.
 * The close callback only signals an auto-reset event; IsClosed checks it without waiting and,
 * once signaled, destroys the ad, clears the flags and runs any load deferred while the ad was
 * showing.
 */
using System.Threading;
using GoogleMobileAds.Api;

public class InterstitialAd {
	private const string adUnitId = "YOUR_AD_UNIT_ID";

	private static GoogleMobileAds.Api.InterstitialAd interstitial = null;
	private static bool adShowing = false;
	private static EventWaitHandle adClosed;
	private static bool canShowAd = false;
	private static bool failedToLoad = false;
	private static bool autoLoadNextAd = false;

	/// <summary>
	/// While an ad is on screen this only records the request; IsClosed reissues it after the
	/// close.
	/// </summary>
	public static void LoadAd() {
		if (!IsClosed()) {
			autoLoadNextAd = true;
			return;
		}
		
		if (adClosed == null) {
			adClosed = new EventWaitHandle(false, EventResetMode.AutoReset);
		}
		
		if (interstitial == null) {
			interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
			interstitial.AdFailedToLoad += new System.EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs>(OnAdFailedToLoad);
			interstitial.AdClosed += new System.EventHandler<System.EventArgs>(OnAdClosed);
		}
		
		if (IsLoaded()) {
			return;
		}
		
		canShowAd = true;
		failedToLoad = false;
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
	}

	/// <summary>
	/// canShowAd is cleared on load failure and on close, so a stale ad object never reports
	/// loaded.
	/// </summary>
	public static bool IsLoaded() {
		if (!canShowAd) {
			return false;
		}
		
		return interstitial != null && interstitial.IsLoaded();
	}

	public static void CleanUp() {
		if (interstitial != null) {
			interstitial.Destroy();
		}

		interstitial = null;
	}

	private static void OnAdFailedToLoad(object sender, System.EventArgs e) {
		canShowAd = false;
		failedToLoad = true;
	}

	private static void OnAdClosed(object sender, System.EventArgs e) {
		adClosed.Set();
	}

	public static bool IsClosed() {
		if (!adShowing) {
			return true;
		}
		
		if (adClosed.WaitOne(0)) {
			CleanUp();
			adShowing = false;
			canShowAd = false;
			failedToLoad = false;
			if (autoLoadNextAd) {
				autoLoadNextAd = false;
				LoadAd();
			}
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Each call reports one outcome to Analytics, distinguishing a failed load from simply not
	/// ready.
	/// </summary>
	public static bool ShowAd() {
		if (IsClosed() && IsLoaded()) {
			Debug.Log("ShowAd() begin");
			adShowing = true;
			interstitial.Show();
			Analytics.AdvertisingEvent("Interstitial", "Shown");
			return true;
		} else {
			Debug.Log("ShowAd() skipped");
			Analytics.AdvertisingEvent("Interstitial", failedToLoad ? "FailedToLoad" : "NotShown");
			return false;
		}
	}

}
