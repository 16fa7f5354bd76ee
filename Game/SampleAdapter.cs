/*
 * Ad wrapper that implements the banner and interstitial interfaces with empty bodies, so the ad
 * system can drive it with no network behind it; its only behaviour is reporting its identity.
 */
using System.Collections;

/// <summary>
/// Sample Ad Wrapper 
/// </summary>
public sealed class SampleAdapter : AdWrapperBase, IBanner, IInterstitial
{
	#region IInterstitial interface

	void IInterstitial.show(string placement_alias)
	{
	}

	void IInterstitial.cache(string placement_alias)
	{
	}

	void IInterstitial.on_pause()
	{
	}

	void IInterstitial.on_unpause()
	{
	}

	void IInterstitial.on_quit()
	{
	}

	#endregion

	#region IBanner interface

	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
		// Reports success, so callers treat the banner as enabled even though nothing is created.
		return true;
	}

	void IBanner.disable()
	{
	}

	void IBanner.show()
	{
	}

	void IBanner.hide()
	{
	}

	void IBanner.next()
	{
	}

	#endregion

	#region AdWrapperBase overrides

	public override string get_identity()
	{
		return "SampleAdapter";
	}

	public override void initialize(string callback_handler)
	{
	}

	public override void shutdown()
	{
	}

	public override void enable_test_mode()
	{
	}

	public override void create_platform_banner(Hashtable value_table)
	{
	}

	public override void create_platform_interstitial(Hashtable value_table)
	{
	}

	#endregion
}
