// Stand-in for Unity Ads (UnityEngine.Advertisements): ads are not rebuilt. Initialising succeeds, but no
// placement is ever ready, and Show reports ShowResult.Failed to its callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return false;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			options?.resultCallback?.Invoke(ShowResult.Failed);
		}
	}
}
