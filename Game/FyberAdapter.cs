/*
 * Connects the Fyber interstitial calls to the game's ad interface. initialize registers the
 * callback target, then waits for the device to report its advertiser ID before setting up the
 * SDK. After that setup, the static flag lets show requests through. Banner, caching and lifecycle
 * hooks do nothing here.
 */
using UnityEngine;
using System.Collections;

public sealed class FyberAdapter : AdWrapperBase, IInterstitial
{
	[SerializeField]
	bool m_show_toast_notification = false;

	public FyberAdapter()
	{
	}

	public bool IsInitialized
	{
		get { return s_initialized; }
	}

	/// <summary>
	/// Static, so every instance shares the same readiness. It stays false on Amazon, because
	/// initialize returns there before subscribing.
	/// </summary>
	static bool s_initialized = false;

	public override string get_identity()
	{
		return "Fyber";
	}

	public override void initialize(string callback_handler)
	{
		if(Platforms.IsAmazon)
			return; // Fyber (or Heyzap) doesn't support Amazon Fire TV.

		GCFyberInterstitial.set_callback_handler(callback_handler);

		// We will only request interstitials after we have obtained the advertiser ID.
		DeviceUtilities.OnAdvertiserIDObtained += init_internal;
	}

	public override void shutdown()
	{

	}

	public override void enable_test_mode()
	{

	}

	public override void create_platform_banner(System.Collections.Hashtable value_table)
	{
	}

	public override void create_platform_interstitial(System.Collections.Hashtable value_table)
	{
	}

	private void init_internal(string advertiser_id)
	{
		GCFyberInterstitial.init(AppIDs.FyberAppID, AppIDs.FyberSecurityKey, advertiser_id);
		GCFyberInterstitial.set_show_toast_notification(m_show_toast_notification);

		s_initialized = true;
	}

	#region IInterstitial implementation

	void IInterstitial.show(string placement_alias)
	{
		// Show requests made before the advertiser ID arrives are dropped, not queued.
		if(!s_initialized) return;

		GCFyberInterstitial.show_interstitial(placement_alias);
	}

	void IInterstitial.cache(string placement_alias)
	{
	}

	void IInterstitial.unpaused()
	{
	}

	#endregion
}
