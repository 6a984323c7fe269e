/*
 * Static forwarders that pass analytics calls to the FlurryAndroid class; adsClearKeywords only
 * logs a warning.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryWrapper
{
    public static void adsClearKeywords()
    {
        Debug.LogWarning("FlurryWrapper->adsClearKeywords->Metoda nie zaimplementowana dla Androida !");
    }

    public static void startSession(string strKeyiOS, string strKeyAndroid)
    {
        FlurryAndroid.onStartSession(strKeyAndroid, false, false);
    }

    /// <summary>
    /// isTimed defaults to false, so a plain call logs an untimed event.
    /// </summary>
    public static void logEvent(string eventName, bool isTimed = false)
    {
        FlurryAndroid.logEvent(eventName, isTimed);
    }

    public static void endTimedEvent(string eventName)
    {
        FlurryAndroid.endTimedEvent(eventName);
    }

    public static void endTimedEvent(string eventName, Dictionary<string,string> parameters)
    {
        FlurryAndroid.endTimedEvent(eventName);
    }
}
