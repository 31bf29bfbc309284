// Stand-in for the Google Analytics v4 plugin: hits are not sent; each is printed as one line through Host.Log.
// The tracker is the component's latest instance (put one in the first scene; it outlives scene loads).
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	static GoogleAnalyticsV4 instance;

	public static GoogleAnalyticsV4 getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Host.Log("analytics: event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		Host.Log("analytics: exception " + (isFatal ? "fatal " : "") + exceptionDescription);
	}

	public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		Host.Log("analytics: social " + socialNetwork + "/" + socialAction + "/" + socialTarget);
	}

	public void DispatchHits()
	{
	}
}
