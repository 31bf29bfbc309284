/*
 * Lazily created singleton wrapping the same Java bridge class: the constructor obtains the bridge
 * instance, and each of the two setters forwards one string to its own bridge method.
 */
using UnityEngine;

public class ChartboostConfig {
	private static readonly string AndroidBridge = "com.supersonic.unity.androidbridge.AndroidBridge";

	private static ChartboostConfig mInstance = null;

	public static ChartboostConfig Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new ChartboostConfig();
			}
			return mInstance;
		}
	}
	/// <summary>
	/// Static, so a second construction overwrites it for every instance.
	/// </summary>
	private static AndroidJavaObject _androidBridge;
	public ChartboostConfig() {
		using (AndroidJavaClass bridge = new AndroidJavaClass(AndroidBridge)) {
			_androidBridge = bridge.CallStatic<AndroidJavaObject>("getInstance");
		}
	}
	public void setAppId(string appId) {
		_androidBridge.Call("setChartboostAppId",appId);
	}
	public void setAppSignature(string appSignature) {
		_androidBridge.Call("setChartboostAppSignature",appSignature);
	}
}
