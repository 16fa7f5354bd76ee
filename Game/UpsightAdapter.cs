/*
 * Forwards interstitial calls to GCUpsightInterstitial and passes placement aliases and platform
 * tables through unchanged. initialize sets the wrapper up only outside the editor and only when
 * both the Playhaven ID and the secret exist.
 */
using System.Collections;

/// <summary>
/// Upsight Ad Wrapper 
/// </summary>
public sealed class UpsightAdapter : AdWrapperBase, IInterstitial
{
	#region Fields

	/// <summary>
	/// True only after init has run past both early returns; shutdown stops and destroys the
	/// wrapper only when it is set.
	/// </summary>
	private bool m_initialized = false;

	#endregion

	#region IInterstitial interface

	void IInterstitial.show(string placement_alias)
	{
		GCUpsightInterstitial.show_interstitial(placement_alias);		
	}

	void IInterstitial.cache(string placement_alias)
	{
		GCUpsightInterstitial.cache_interstitial(placement_alias);
	}

	void IInterstitial.on_pause()
	{
	}

	void IInterstitial.on_unpause()
	{
		GCUpsightInterstitial.unpaused();
	}

	void IInterstitial.on_quit()
	{
	}

	#endregion
	
	#region AdWrapperBase overrides

	public override string get_identity()
	{
		return "Upsight";
	}

	public override void initialize(string callback_handler)
	{
		if (UnityEngine.Application.isEditor)
		{
			return;
		}
		
		if (!AppIDs.has_string_id(ValidAppIDs.PlayhavenID) || !AppIDs.has_string_id(ValidAppIDs.PlayhavenSecret))
		{
			return;
		}

		GCUpsightInterstitial.set_callback_handler(callback_handler);
		// The secret is passed before the ID.
		GCUpsightInterstitial.init(AppIDs.PlayhavenSecret, AppIDs.PlayhavenID);
		this.m_initialized = true;
	}

	public override void shutdown()
	{
		if (this.m_initialized)
		{
			GCUpsightInterstitial.stop();
			GCUpsightInterstitial.destroy();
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
		GCUpsightInterstitial.create_platform_interstitial(value_table);
	}

	#endregion
}
