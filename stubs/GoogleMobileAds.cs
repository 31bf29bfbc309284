// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): ads are not rebuilt and no ad is ever
// available, so every load ends in AdFailedToLoad and an interstitial is never loaded.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class InterstitialAd
	{
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdClosed;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
		}

		public void Destroy()
		{
		}
	}
}
