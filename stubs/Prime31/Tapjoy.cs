// Stand-in for the Prime31 Tapjoy plug-in (TapjoyAndroid, TapjoyAndroidManager): no offers are
// shown; the tap-point balance starts at 0, spending reduces it, and only a test's own call adds
// points, which the next getTapPoints reports through getUpdatePointsEvent.
using System;
using UnityEngine;

public static class TapjoyAndroid
{
	private static int s_points;

	public static void init(string appId, string secretKey, bool enableLogging)
	{
		Debug.Log("[Tapjoy] init");
	}

	public static void showFeaturedApp()
	{
		Debug.Log("[Tapjoy] showFeaturedApp: no fill");
	}

	public static void showOffers()
	{
		Debug.Log("[Tapjoy] showOffers: no offers");
	}

	public static void actionComplete(string actionId)
	{
		Debug.Log("[Tapjoy] actionComplete " + actionId);
	}

	public static void getTapPoints()
	{
		SdkCallbacks.later(() => TapjoyAndroidManager.raise_update_points(s_points));
	}

	public static void spendTapPoints(int points)
	{
		s_points = Math.Max(0, s_points - points);
		Debug.Log("[Tapjoy] spendTapPoints " + points + ", balance " + s_points);
	}

	// Test-only: adds points that the next getTapPoints reports. Nothing in the program or host calls it.
	public static void TestGrantPoints(int points)
	{
		s_points += points;
	}
}

public static class TapjoyAndroidManager
{
	public static event Action<int> getUpdatePointsEvent;

	internal static void raise_update_points(int points) { getUpdatePointsEvent?.Invoke(points); }
}
