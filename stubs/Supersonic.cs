// Stand-in for the Supersonic rewarded-video SDK: ads are not rebuilt, so initialising rewarded video fails
// through SupersonicEvents.onRewardedVideoInitFailEvent and no video is ever available.
using System;
using UnityEngine;

public static class Supersonic
{
	public static class Agent
	{
		public static void start()
		{
		}

		public static void reportAppStarted()
		{
		}

		public static void initRewardedVideo(string appKey, string userId)
		{
			// appKey and userId are ignored, and the fail event is raised at once on the calling
			// thread, before initRewardedVideo returns; the SDK reports the outcome later, through
			// its event object.
			SupersonicEvents.RewardedVideoInitFailed(new SupersonicError(SupersonicError.InitFailed));
		}

		public static void onPause()
		{
		}

		public static void onResume()
		{
		}

		public static bool isRewardedVideoAvailable()
		{
			return false;
		}

		public static SupersonicPlacement getPlacementInfo(string placementName)
		{
			return null;
		}

		public static void showRewardedVideo()
		{
		}

		public static void showRewardedVideo(string placementName)
		{
		}
	}
}

public class SupersonicConfig
{
	public static readonly SupersonicConfig Instance = new SupersonicConfig();
	bool clientSideCallbacks;

	public void setClientSideCallbacks(bool status)
	{
		clientSideCallbacks = status;
	}
}

public class SupersonicError
{
	public const int InitFailed = 508;
	readonly int code;

	public SupersonicError(int code)
	{
		this.code = code;
	}

	public int getCode()
	{
		return code;
	}
}

public class SupersonicPlacement
{
	readonly string rewardName;
	readonly int rewardAmount;

	public SupersonicPlacement(string rewardName, int rewardAmount)
	{
		this.rewardName = rewardName;
		this.rewardAmount = rewardAmount;
	}

	public string getRewardName()
	{
		return rewardName;
	}

	public int getRewardAmount()
	{
		return rewardAmount;
	}
}

public class SupersonicEvents : MonoBehaviour
{
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	internal static void RewardedVideoInitFailed(SupersonicError error)
	{
		onRewardedVideoInitFailEvent?.Invoke(error);
	}
}
