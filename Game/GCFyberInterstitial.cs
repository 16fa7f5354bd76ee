/*
 * Static front for the Fyber interstitial calls. Init, show and toast settings go to
 * GCFyberInterstitialEditor. The callback target, lifecycle, logging and test-mode calls go
 * straight to DefaultInterstitialWrapper.
 */
using UnityEngine;

public class GCFyberInterstitial
{
	public static void set_callback_handler(string target)
	{
		DefaultInterstitialWrapper.set_callback_handler(target);
	}

	/// <summary>
	/// FyberAdapter passes the device advertiser ID in as user_id.
	/// </summary>
	public static void init(string app_id, string security_token, string user_id)
	{
		GCFyberInterstitialEditor.init(app_id, security_token, user_id);
	}

	public static void show_interstitial(string placement)
	{
		GCFyberInterstitialEditor.show_interstitial(placement);
	}

	public static void unpaused()
	{
		DefaultInterstitialWrapper.unpaused();
	}

	public static void stop()
	{
		DefaultInterstitialWrapper.stop();
	}

	public static void destroy()
	{
		DefaultInterstitialWrapper.destroy();
	}

	public static void enable_sdk_logging()
	{
		DefaultInterstitialWrapper.enable_sdk_logging();
	}

	public static void enable_test_mode()
	{
		DefaultInterstitialWrapper.enable_test_mode();
	}

	public static void set_show_toast_notification(bool should_show)
	{
		GCFyberInterstitialEditor.set_show_toast_notification(should_show);
	}
}
