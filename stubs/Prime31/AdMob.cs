// Stand-in for the Prime31 AdMob plug-in (AdMobAndroid, AdMobAndroidAd, AdMobAndroidManager): ads
// have no fill, so a created banner reports failedToReceiveAdEvent("no fill").
using System;
using UnityEngine;
#pragma warning disable CS0067 // events that the absent service never raises

public enum AdMobAndroidAd { smartBanner }

public static class AdMobAndroid
{
	public static void init(string publisherId)
	{
		Debug.Log("[AdMob] init");
	}

	public static void createBanner(AdMobAndroidAd type, int horizontalPosition, int verticalPosition)
	{
		Debug.Log("[AdMob] createBanner " + type + ": no fill");
		SdkCallbacks.later(() => AdMobAndroidManager.raise_failed_to_receive_ad("no fill"));
	}

	public static void hideBanner(bool shouldHide)
	{
	}

	public static void destroyBanner()
	{
	}
}

public static class AdMobAndroidManager
{
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action presentingScreenEvent;

	internal static void raise_failed_to_receive_ad(string error) { failedToReceiveAdEvent?.Invoke(error); }
}
