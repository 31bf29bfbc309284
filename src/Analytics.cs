/*
 * Forwards game, ad, purchase, social and vehicle events to the Google Analytics v4 singleton.
 * Each method fetches the instance and does nothing when it is null, so calls made before the
 * tracker exists are simply dropped. Methods that take a vehicle index look up its id in
 * VehicleInfoSet first, so an out-of-range index throws even when there is no tracker.
 */
using UnityEngine;

public static class Analytics 
{

    public static void Flush() 
    {
        GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();

        if (ga != null) 
        {
            ga.DispatchHits ();
        }
    }

	public static void LogException(System.Exception exception, bool isFatal) 
	{
		// Any exception raised while fetching the tracker or logging, including one from
		// exception.ToString, is caught here and written to the Unity console instead of reaching
		// the caller.
		try 
		{
			GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();

			if (ga != null) 
			{
				ga.LogException(exception.ToString(), isFatal);
			}
		}
		catch (System.Exception ex) 
		{
			Debug.LogException (ex);
		}
	}

	public static void AdvertisingEvent(string zone, string result) 
	{
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();
		
		if (ga != null) 
		{
			ga.LogEvent ("Ad", zone, result, 0);
		}
    }
	public static void IAPEvent(string action, string product) 
	{
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();
		
		if (ga != null) 
		{
			ga.LogEvent ("IAP", action, product, 0);
		}
    }

    public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) 
    {
    }

    public static void VehicleSelected(int index) 
	{
        string vehicleId = VehicleInfoSet.instance.data[index].id;
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();
		
		if (ga != null) 
		{
			ga.LogEvent ("Vehicle", "Selected", vehicleId, 0);
		}
    }

	public static void SocialEvent(string network, string action) 
	{
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();
		
		if (ga != null) 
		{
			ga.LogSocial (network, action, string.Empty);
		}
    }

	public static void GameOver(float travelled) 
	{
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();

		if (ga != null) 
		{
			// Buckets distance into whole hundreds: 1234.5 gives 12, labelled "1200m". D2 pads
			// single digits, so 750 gives "0700m" and 50 gives "0000m".
			int hundreds = Mathf.FloorToInt(travelled * 0.01f);
			ga.LogEvent ("Game", "GameOver", hundreds.ToString("D2") + "00m", 0);
		}
    }

	public static void GameQuit() 
	{
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();
		
		if (ga != null) 
		{
			ga.LogEvent ("Game", "Quit", string.Empty, 0);
		}
    }

    public static void PresentCollected(int value) 
    {
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();
		
		if (ga != null) 
		{
			ga.LogEvent ("Present", "Collected", "Coins_" + value, 0);
		}
    }

	public static void PrizeAwarded(int index, bool wasAvailable) 
	{
        string vehicleId = VehicleInfoSet.instance.data[index].id;
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();

		if (ga != null) 
		{
            // The label is "Repeat" when the awarded vehicle was already available and "New"
            // otherwise.
            ga.LogEvent ("Prize", wasAvailable? "Repeat" : "New", vehicleId, 0);
		}
	}

	public static void FreeTrial(int index, bool accepted) 
	{
        string vehicleId = VehicleInfoSet.instance.data[index].id;
		GoogleAnalyticsV4 ga = GoogleAnalyticsV4.getInstance();

		if (ga != null) 
		{
            ga.LogEvent ("Trial", accepted? "Accepted" : "Passed", vehicleId, 0);
		}
	}
}
