/*
 * Wraps ChartBoostAndroid: init picks credentials by store platform, and the other methods show an
 * interstitial or the more-apps page.
 */
using UnityEngine;

public class ChartBoost : MonoBehaviour
{
	public void init()
	{
		if (Platforms.isAmazon())
		{
			ChartBoostAndroid.init("CHARTBOOST_APP_ID_AMAZON", "CHARTBOOST_APP_SIGNATURE_AMAZON");
		}
		else
		{
			ChartBoostAndroid.init("CHARTBOOST_APP_ID_GOOGLE", "CHARTBOOST_APP_SIGNATURE_GOOGLE");
		}
	}

	public void show_interstitial()
	{
		// Interstitials are skipped when either screen dimension exceeds 1000 pixels.
		if (Screen.width > 1000 || Screen.height > 1000)
		{
			return;
		}
		
		ChartBoostAndroid.showInterstitial();
	}
	
	public void show_more_games()
	{
		ChartBoostAndroid.showMoreApps();
	}
}
