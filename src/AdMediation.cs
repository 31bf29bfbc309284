using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdMediation : MonoBehaviour 
{
    #region Unity Ads
    const string unityAdsAppId = "UNITY_ADS_APP_ID";
    const bool unityAdsTestMode = false;
    #endregion

    #region SupersonicAds
    const string appKey = "SUPERSONIC_APP_KEY";
    bool supersonicStarted = false;
    #endregion

    #region Video Ad Callbacks
	static Action<string, int> rewardVideoResultCallback = null;
	static Action rewardVideoClosedCallback = null;
    static string unityAdsCurrentPlacement;
    #endregion

    void Start() 
    {        
        SupersonicInit();
    }

    static void RewardVideoResult(string rewardName, int rewardAmount) 
	{
#if UNITY_EDITOR
		rewardAmount = 10;
#endif
        Debug.Log("AdMediation.RewardVideoResult name:'" + rewardName + "' amount:" + rewardAmount);
		Action<string, int> handler = rewardVideoResultCallback;
		rewardVideoResultCallback = null;
		if (handler != null) 
        {
			handler(rewardName, rewardAmount);
		}
	}

    static void RewardVideoClosed() 
	{
		Action handler = rewardVideoClosedCallback;
		rewardVideoClosedCallback = null;
		if (handler != null) 
        {
			handler();
		}
	}

    #region SuperSonic
    static bool supersonicRetryInit = true;
    static bool supersonicVideoIniting = false;
    static bool supersonicVideoInitSucceeded = false;
    static bool supersonicInitFailReported = false;

    void SupersonicInit() 
    {
        GameObject ssEvents = new GameObject ("SupersonicEvents");
        ssEvents.AddComponent<SupersonicEvents>();

        Supersonic.Agent.start ();
        Supersonic.Agent.reportAppStarted ();

        supersonicStarted = true;

        SupersonicConfig.Instance.setClientSideCallbacks(true);

        SupersonicEvents.onRewardedVideoInitSuccessEvent += OnRewardedVideoInitSuccess;
        SupersonicEvents.onRewardedVideoInitFailEvent += OnRewardedVideoInitFail;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewarded;
        SupersonicEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosed;

        SupersonicVideoInit();
    }

    static void SupersonicVideoInit() 
    {
        if (supersonicVideoIniting || supersonicVideoInitSucceeded)
            return;

        supersonicVideoIniting = true;
        Application.RequestAdvertisingIdentifierAsync((advertisingId, interestBasedOptOut, errorMsg) => {           
            Debug.Log("AdMediation.AdvertisingIdentifierCallback(" + advertisingId + ", " + interestBasedOptOut + ", " + errorMsg + ")");
            Supersonic.Agent.initRewardedVideo(appKey, advertisingId.Length > 0 ? advertisingId : "anon");
        });
    }

    void OnApplicationPause(bool isPaused) 
    {
        if (!supersonicStarted)
            return;
        if (isPaused) 
        {
            Supersonic.Agent.onPause();
        }
        else
            Supersonic.Agent.onResume();
    }

    void OnRewardedVideoInitSuccess() 
    {
        supersonicVideoIniting = false;
        supersonicVideoInitSucceeded = true;
    }
    
    void OnRewardedVideoInitFail(SupersonicError error) 
    {
        supersonicVideoIniting = false;
        if (supersonicRetryInit) 
        {
            supersonicRetryInit = false;
            SupersonicVideoInit();
            return;
        }

        if (!supersonicInitFailReported) 
        {
            Analytics.AdvertisingEvent("rewardedVideoInitFail", error.getCode().ToString());
            supersonicInitFailReported = true;
        }
        UnityAdsInit();
    }

    void OnRewardedVideoAdRewarded(SupersonicPlacement ssp)
    {
        RewardVideoResult(ssp.getRewardName(), ssp.getRewardAmount());
        Analytics.AdvertisingEvent("rewardVideo", "supersonicReward" + ssp.getRewardName() + ssp.getRewardAmount());
    }

    System.Collections.IEnumerator WaitForVideoAdReward() 
    {
        yield return new WaitForSeconds(0.5f);
        if (rewardVideoResultCallback != null) 
        {
            RewardVideoResult("NoReward", 0);
            Analytics.AdvertisingEvent("rewardVideo", "supersonicNoReward");
        }
    }

    void OnRewardedVideoAdClosed() 
    {
        RewardVideoClosed();
        if (rewardVideoResultCallback != null) 
        {
            StartCoroutine(WaitForVideoAdReward());
        }
    }

    #endregion

    #region Public Interface
    public static bool IsRewardedVideoAvailable() 
	{
        if (supersonicVideoInitSucceeded) 
        {
            return Supersonic.Agent.isRewardedVideoAvailable();
        }
        
        SupersonicVideoInit();

		if (Advertisement.isInitialized) 
		{
            return Advertisement.IsReady("rewardedVideo");
		}
		return false;
	}

    public static int GetRewardAmount(string placementName) 
    {
        if (supersonicVideoInitSucceeded) 
        {
            SupersonicPlacement ssp = Supersonic.Agent.getPlacementInfo(placementName);
            return ssp != null ? ssp.getRewardAmount() : 0; 
        }

        if (Advertisement.isInitialized) 
        {
            return UnityAdsRewardAmount(placementName); 
        }
        return 0;
    }

	public static void ShowRewardedVideo(Action<string, int> onReward, Action onClosed, string placementName = null) 
	{
		rewardVideoResultCallback = onReward;
		rewardVideoClosedCallback = onClosed;

        if (supersonicVideoInitSucceeded) 
        {
            if (placementName != null)
                Supersonic.Agent.showRewardedVideo(placementName);
            else
                Supersonic.Agent.showRewardedVideo();
            return;
        }

		if (Advertisement.isInitialized) 
		{
            UnityAdsShow(placementName);	
			return;
		}
	    RewardVideoResult("Error", 0);
		RewardVideoClosed();
	}
    #endregion

    #region UnityAds platform specific
    void UnityAdsInit() 
    {
        if (Advertisement.isSupported) 
        {
            Advertisement.Initialize(unityAdsAppId, unityAdsTestMode);
    
        }
    }

    static void UnityAdsShow(string placementName)
    {
        unityAdsCurrentPlacement = placementName;

        ShowOptions showOptions = new ShowOptions {
            resultCallback = OnUnityAdsResult,
        };
        Advertisement.Show("rewardedVideo", showOptions);
    }

    static int UnityAdsRewardAmount(string placementName) 
    {
        if (unityAdsCurrentPlacement != null && unityAdsCurrentPlacement == "Home_Screen")
            return 20;

        return 20;
    }

	static void OnUnityAdsResult(ShowResult result) 
	{
        string resultString;
        int amount = 0;

        if (result == ShowResult.Finished) 
        {
            if (unityAdsCurrentPlacement != null && unityAdsCurrentPlacement == "Home_Screen") 
            {
                resultString = "Seconds";
                amount = 20;
            }
            else 
            {
                resultString = "Credits";
                amount = 20;
            }
        }
        else 
        {
            resultString = result.ToString();
        }

		RewardVideoResult(resultString, amount);

        unityAdsCurrentPlacement = null;
		RewardVideoClosed();
		Analytics.AdvertisingEvent("rewardedVideo", result.ToString());
	}
    #endregion
}
