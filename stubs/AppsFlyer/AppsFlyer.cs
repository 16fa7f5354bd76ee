// Stand-in for the AppsFlyer Unity plug-in (AppsFlyer): each call is printed as a console line.
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("[AppsFlyer] setAppsFlyerKey " + key);
	}

	public static void setCustomerUserID(string id)
	{
		Debug.Log("[AppsFlyer] setCustomerUserID " + id);
	}

	public static void setAppID(string appleAppId)
	{
		Debug.Log("[AppsFlyer] setAppID " + appleAppId);
	}

	public static void trackAppLaunch()
	{
		Debug.Log("[AppsFlyer] trackAppLaunch");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Debug.Log("[AppsFlyer] trackEvent " + eventName + " " + eventValue);
	}
}
