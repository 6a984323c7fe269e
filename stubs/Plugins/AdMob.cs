// Stand-in for the AdMob ads plug-in (Android): shows no ad; keeps whether a banner exists, prints
// its creation and removal, and raises AdMobAndroidManager.receivedAdEvent once when a banner is
// created, as the service does when the banner's first ad arrives.
using UnityEngine;

public enum AdMobBannerType { Phone_320x50, Tablet_728x90, SmartBanner }

public enum AdMobAdPosition { BottomCenter }

public enum AdMobAndroidAd { smartBanner }

public enum AdMobAdPlacement { BottomCenter }

public class AdMobAndroid
{
	private static string ms_strPublisherId = string.Empty;
	private static bool ms_bBannerExists;

	public static void init(string publisherId)
	{
		ms_strPublisherId = publisherId;
	}

	// A banner made while one exists replaces it.
	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		ms_bBannerExists = true;
		Debug.Log("AdMob: banner created (" + type + ", " + placement + ", id " + ms_strPublisherId + ")");
		AdMobAndroidManager.RaiseReceivedAd();
	}

	public static void destroyBanner()
	{
		if (ms_bBannerExists)
		{
			ms_bBannerExists = false;
			Debug.Log("AdMob: banner removed");
		}
	}
}

public class AdMobAndroidManager
{
	public static event System.Action receivedAdEvent;

	internal static void RaiseReceivedAd()
	{
		if (receivedAdEvent != null)
			receivedAdEvent();
	}
}
