// Stand-in for the Prime31 ChartBoost plug-in (ChartBoostAndroid): ads have no fill; calls are logged.
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature)
	{
		Debug.Log("[ChartBoost] init");
	}

	public static void showInterstitial()
	{
		Debug.Log("[ChartBoost] showInterstitial: no fill");
	}

	public static void showMoreApps()
	{
		Debug.Log("[ChartBoost] showMoreApps: no fill");
	}
}
