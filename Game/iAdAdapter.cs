/*
 * Banner-only wrapper that forwards each banner call to GCiAdBanner. initialize registers the
 * callback handler and inits the wrapper, and shutdown destroys the banner through the IBanner
 * disable path.
 */
using System.Collections;

/// <summary>
/// iAd Ad Wrapper 
/// </summary>
public sealed class iAdAdapter : AdWrapperBase, IBanner
{
	#region IBanner interface

	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
		if (UnityEngine.Application.isEditor)
		{
			return false;
		}

		GCiAdBanner.create_banner(refresh_frequency_in_sec, position);
		return true;
	}

	void IBanner.disable()
	{
		GCiAdBanner.destroy_banner();
	}

	void IBanner.show()
	{
		GCiAdBanner.show_banner();
	}

	void IBanner.hide()
	{
		GCiAdBanner.hide_banner();
	}

	void IBanner.next()
	{
		GCiAdBanner.refresh_banner();
	}

	#endregion

	#region AdWrapperBase overrides

	public override string get_identity()
	{
		return "iAd";
	}

	public override void initialize(string callback_handler)
	{
		// Unlike enable, initialize has no editor check, so the wrapper is also set up in the
		// editor.
		GCiAdBanner.set_callback_handler(callback_handler);
		GCiAdBanner.init();
	}

	public override void shutdown()
	{
		(this as IBanner).disable();
	}

	public override void enable_test_mode()
	{
	}

	public override void create_platform_banner(Hashtable value_table)
	{
		GCiAdBanner.create_platform_banner(value_table);
	}

	public override void create_platform_interstitial(Hashtable value_table)
	{
	}

	#endregion
}
