// Stand-in for the Flurry analytics plug-in (Android): sends nothing, prints each session start and
// each event through Debug.Log.
using UnityEngine;

public class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		Debug.Log("Flurry: session started, key " + apiKey);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log(isTimed ? "Flurry: timed event started: " + eventName : "Flurry: event: " + eventName);
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("Flurry: timed event ended: " + eventName);
	}
}
