/*
 * Routes the ad system's banner, interstitial and incentivized calls to the GCMoPubBanner,
 * GCMoPubInterstitial and GCMoPubIncentivized wrappers. initialize must run first, and outside the
 * editor. It records which of the three MoPub IDs exist, gives the callback handler name to each
 * wrapper, and inits only the formats that have an ID. Interstitial and incentivized requests look
 * up a per-placement ID from the default placement name saved during initialize, and fall back to
 * the default ID when there is none.
 */
using System.Collections;


public sealed class MoPubAdapter : AdWrapperBase, IBanner, IIncentivized, IInterstitial
{
	#region Fields

	/// <summary>
	/// Set by initialize so the static override methods can reach this adapter; it stays null if
	/// initialize returned early in the editor.
	/// </summary>
	private static MoPubAdapter s_instance = null;

	private bool m_banner_available;
	private bool m_interstitial_available;
	private bool m_incentivized_available;
	private string m_interstitial_default_placement = string.Empty;
	private string m_incentivized_default_placement = string.Empty;

	#endregion

	#region IInterstitial interface

	void IInterstitial.show(string placement_alias)
	{
		string interstitial_id = AppIDs.MoPubInterstitialID;
		// With a default placement name of Interstitial and an alias of level_end, the key
		// Interstitial_level_end is checked; if AppIDs has no such entry, the default MoPub
		// interstitial ID is used.
		if (AppIDs.has_string_id(this.m_interstitial_default_placement + "_" + placement_alias))
		{
			interstitial_id = AppIDs.get_string_id(this.m_interstitial_default_placement + "_" + placement_alias);
		}

		// show and cache resolve the ID the same way and differ only in the flag passed here:
		// false for show, true for cache.
		GCMoPubInterstitial.request_interstitial(interstitial_id, false);
	}

	void IInterstitial.cache(string placement_alias)
	{
		string interstitial_id = AppIDs.MoPubInterstitialID;
		if (AppIDs.has_string_id(this.m_interstitial_default_placement + "_" + placement_alias))
		{
			interstitial_id = AppIDs.get_string_id(this.m_interstitial_default_placement + "_" + placement_alias);
		}

		GCMoPubInterstitial.request_interstitial(interstitial_id, true);
	}

	void IInterstitial.on_pause()
	{
	}

	void IInterstitial.on_unpause()
	{
		GCMoPubInterstitial.unpaused();
	}

	void IInterstitial.on_quit()
	{
	}

	#endregion

	#region IBanner interface

	/// <summary>
	/// Returns false without creating anything in the editor or when NetworkStateManager reports no
	/// connection; params_in is not read.
	/// </summary>
	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
		if (UnityEngine.Application.isEditor)
		{
			return false;
		}

		if (!NetworkStateManager.isConnected)
		{
			return false;
		}

		GCMoPubBanner.create_banner(refresh_frequency_in_sec, position);
		return true;
	}

	void IBanner.disable()
	{
		GCMoPubBanner.destroy_banner();
	}

	void IBanner.show()
	{
		GCMoPubBanner.show_banner();
	}

	void IBanner.hide()
	{
		GCMoPubBanner.hide_banner();
	}

	void IBanner.next()
	{
		GCMoPubBanner.refresh_banner();
	}

	#endregion

	#region IIncentivized interface

	void IIncentivized.show(string placement_alias)
	{
		string incentivized_id = AppIDs.MoPubIncentivizedID;
		if (AppIDs.has_string_id(this.m_incentivized_default_placement + "_" + placement_alias))
		{
			incentivized_id = AppIDs.get_string_id(this.m_incentivized_default_placement + "_" + placement_alias);
		}

		GCMoPubIncentivized.request_incentivized(false, incentivized_id);
	}

	void IIncentivized.cache(string placement_alias)
	{
		string incentivized_id = AppIDs.MoPubIncentivizedID;
		if (AppIDs.has_string_id(this.m_incentivized_default_placement + "_" + placement_alias))
		{
			incentivized_id = AppIDs.get_string_id(this.m_incentivized_default_placement + "_" + placement_alias);
		}

		GCMoPubIncentivized.request_incentivized(true, incentivized_id);
	}

	void IIncentivized.on_pause()
	{
	}

	void IIncentivized.on_unpause()
	{
	}

	void IIncentivized.on_quit()
	{
	}

	#endregion

	#region AdWrapperBase overrides

	public override string get_identity()
	{
		return "MoPub";
	}

	public override void initialize(string callback_handler)
	{
		// In the editor nothing is set up, so s_instance, the availability flags and the placement
		// names keep their defaults.
		if (UnityEngine.Application.isEditor)
		{
			return;
		}

		s_instance = this;
	
		this.m_banner_available = AppIDs.has_string_id(ValidAppIDs.MoPubBannerID);
		this.m_interstitial_available = AppIDs.has_string_id(ValidAppIDs.MoPubInterstitialID);
		this.m_incentivized_available = AppIDs.has_string_id(ValidAppIDs.MoPubIncentivizedID);
	
		GCMoPubInterstitial.set_callback_handler(callback_handler);
		GCMoPubIncentivized.set_callback_handler(callback_handler);
		GCMoPubBanner.set_callback_handler(callback_handler);

		if (this.m_interstitial_available)
		{
			// The default placement name must be stored before any show or cache, since both build
			// their lookup keys from it.
			this.m_interstitial_default_placement = AppIDs.get_app_id_name_by_enum(ValidAppIDs.MoPubInterstitialID);
			GCMoPubInterstitial.init(AppIDs.MoPubInterstitialID);
		}				
		else
		{
		}

		if (this.m_banner_available)
		{
			GCMoPubBanner.init(AppIDs.MoPubBannerID);
		}				
		else
		{
		}

		if (this.m_incentivized_available)
		{
			this.m_incentivized_default_placement = AppIDs.get_app_id_name_by_enum(ValidAppIDs.MoPubIncentivizedID);
			GCMoPubIncentivized.init(AppIDs.MoPubIncentivizedID);
		}				
		else
		{
		}	
	}

	public override void shutdown()
	{
		// Only the banner and the interstitial are torn down, each gated on the flag that
		// initialize set.
		if (this.m_banner_available)
		{
			(this as IBanner).disable();
		}

		if (this.m_interstitial_available)
		{
			GCMoPubInterstitial.stop();
			GCMoPubInterstitial.destroy();
		}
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

	public override void create_platform_incentivized(Hashtable value_table)
	{
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Marks interstitials available and re-inits the wrapper with the given ID; it reads
	/// s_instance, so it must run after initialize has set it.
	/// </summary>
	public static void set_mopub_interstitial_override(string interstitial_id)
	{
		MoPubAdapter.s_instance.m_interstitial_available = true;
		GCMoPubInterstitial.init(interstitial_id);
	}

	public static void set_mopub_banner_override(string banner_id)
	{
		MoPubAdapter.s_instance.m_banner_available = true;
		GCMoPubBanner.init(banner_id);
	}

	#endregion
}
