/*
 * Gives init, show and toast settings empty bodies, so calls routed here have no effect.
 */
using UnityEngine;
using System;

public class GCFyberInterstitialEditor : DefaultInterstitialWrapper
{
	public static void init(String app_id, String security_token, String user_id)
	{
	}

	public static void show_interstitial(String placement)
	{
	}

	public static void set_show_toast_notification(bool should_show)
	{
	}
}
