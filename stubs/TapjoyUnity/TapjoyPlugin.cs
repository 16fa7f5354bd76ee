// Stand-in for the older Tapjoy Unity plug-in (TapjoyPlugin, TapjoyViewType): ads have no fill;
// completed actions are logged.
using UnityEngine;

public enum TapjoyViewType { TapjoyFullScreenAd, TapjoywOfferWall, TapjoywVideoAd }

public static class TapjoyPlugin
{
	public static void ActionComplete(string actionID)
	{
		Debug.Log("[Tapjoy] ActionComplete " + actionID);
	}
}
