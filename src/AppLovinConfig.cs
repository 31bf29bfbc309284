/*
 * Lazily created singleton that, on construction, fetches the Java bridge object through its
 * static getInstance call and later forwards an SDK key string to it.
 */
using UnityEngine;


public class AppLovinConfig {
	private static readonly string AndroidBridge = "com.supersonic.unity.androidbridge.AndroidBridge";

	private static AppLovinConfig mInstance = null;

	public static AppLovinConfig Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new AppLovinConfig();
			}
			return mInstance;
		}
	}
	/// <summary>
	/// Static, so every construction replaces the bridge shared by all instances.
	/// </summary>
	private static AndroidJavaObject _androidBridge;
	public AppLovinConfig() {
		using (AndroidJavaClass bridge = new AndroidJavaClass(AndroidBridge)) {
			_androidBridge = bridge.CallStatic<AndroidJavaObject>("getInstance");
		}
	}
	public void setSdkKey(string key) {
		_androidBridge.Call("setAppLovinSDKKey", key);
	}


}
