/*
 * Coordinates the game's ad, offer-wall, analytics and Facebook plugins from one scene object.
 * init starts each component that is hooked up, then Flurry and GCFacebook. PlayHaven starts only
 * when the network is reachable and the platform is not Amazon; otherwise a coroutine keeps
 * polling for a connection. Interstitials store one-shot callbacks that PlayHaven's display, error
 * and dismiss events, or an immediate fallback failure, consume.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PluginManager : MonoBehaviour
{
	// components
	[SerializeField]
	private AdMob m_ad_mob = null;
	[SerializeField]
	private ChartBoost m_chart_boost = null;
	[SerializeField]
	private Tapjoy m_tapjoy = null;
	[SerializeField]
	private PlayHavenManager m_play_haven_manager_prefab = null;
	/// <summary>
	/// Records the OS version check; m_play_haven_inited is set only once the PlayHaven prefab
	/// exists and its events are hooked.
	/// </summary>
	private bool m_play_haven_supported = false;
	private bool m_play_haven_inited = false;
	
	// state
	private bool m_interstitial_successful = false;	
	/// <summary>
	/// Set while the Tapjoy offer wall is open and cleared when the app resumes.
	/// </summary>
	private bool m_viewing_free_consumables = false;
	/// <summary>
	/// Limits show_more_games to one outstanding request; interstitial failure or dismissal
	/// re-enables it.
	/// </summary>
	private bool m_more_games_enabled = true;
	private bool m_internet_available = false;
	[SerializeField]
	private int m_internet_check_time = 120; // seconds
	
	// events
	private Action m_interstitial_successful_callback;
	private Action m_interstitial_failed_callback;
	private Action m_interstitial_dismissed_callback;
	
	// singleton
	private static PluginManager s_instance = null;
	public static PluginManager get_instance()
	{
		return s_instance;
	}

	//
	public void Awake()
	{
		if (!s_instance)
		{
		   s_instance = this;
		}		
		else
		{
			Debug.LogError( "More than one PluginManager in scene" );	
		}
	}
	
	public void init()
	{
		if (m_ad_mob == null)
		{
			Debug.LogWarning("m_ad_mob not hooked up");
		}
		if (m_chart_boost == null)
		{
			Debug.LogWarning("m_chart_boost not hooked up");
		}
		if (m_tapjoy == null)
		{
			Debug.LogWarning("m_tapjoy not hooked up");
		}
		
		if (m_ad_mob != null) m_ad_mob.init();
		if (m_chart_boost != null) m_chart_boost.init();
		if (m_tapjoy != null) m_tapjoy.init();
		
		Flurry.init();
		
		GCFacebook.init();
		
		// Connectivity is sampled once here; only the unreachable branch starts polling.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (!Platforms.isAmazon()) 
			{
				init_playhaven();
			}
			m_internet_available = true;
		}
		else
		{
			StartCoroutine(check_for_internet_coroutine());
		}
	}
	
	public void init_flurry()
	{
		Flurry.init();
	}
	
	public void enable_ads()
	{
		m_ad_mob.enable();
	}
	
	public void disable_ads()
	{
		// Besides hiding AdMob, tells InternalAdSystem that ad removal was purchased.
		m_ad_mob.disable();
		
		InternalAdSystem internal_ad_system = InternalAdSystem.get_instance();
		internal_ad_system.remove_ads_purchased();
	}
	
	public void show_ads()
	{
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		// Ads show when there is no UI manager to ask, or when it reports they are not permanently
		// removed.
		if (game_ui_manager == null || !game_ui_manager.are_ads_permanently_removed())
			m_ad_mob.show();
	}
	
	public void hide_ads()
	{
		m_ad_mob.hide();
	}
	
	public void show_interstitial(Action interstitial_successful_callback, Action interstitial_failed_callback)
	{
		// Each call replaces the previous callbacks and clears the success flag; each callback is
		// set to null once it has run.
		m_interstitial_successful_callback = interstitial_successful_callback;
		m_interstitial_failed_callback = interstitial_failed_callback;
		m_interstitial_successful = false;
		
		if (!Platforms.isAmazon() && m_play_haven_manager_prefab != null && m_play_haven_supported) 
		{
			PlayHavenManager.instance.ContentRequest("interstitial_ad");
		}
		else
		{
			// Invoke defers the fallback failure to a later frame, so the failure callback never
			// runs inside show_interstitial itself.
			Invoke("interstitial_not_requested", 0f);
		}
	}
	
	public void show_interstitial(Action interstitial_successful_callback, Action interstitial_failed_callback, Action interstitial_dismissed_callback)
	{
		m_interstitial_dismissed_callback = interstitial_dismissed_callback;
		show_interstitial(interstitial_successful_callback, interstitial_failed_callback);	
	}
	
	public void show_more_games()
	{
		// check for internet access
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager == null || game_ui_manager.display_no_internet_connection_message())
			return;
		
		if (m_play_haven_inited && m_more_games_enabled && m_play_haven_manager_prefab != null && m_play_haven_supported) 
		{
			// Cleared before the request and set back by interstitial_failed or
			// interstitial_dismissed, so repeated taps send no extra requests.
			m_more_games_enabled = false;
			if (!Platforms.isAmazon()) 
			{
				PlayHavenManager.instance.ContentRequest("more_games");
			}
		}
	}
	
	// since we added this from the start without update messaging - need to check support
	public void init_playhaven()
	{
		m_play_haven_supported = UnityHelper.IsOSVersionIsGreaterOrEqualToThisVersion("2.2");
		
		// instantiate required prefabs
		if (m_play_haven_manager_prefab != null && m_play_haven_supported && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The manager is parented at this object's origin, and its handlers are then attached
			// through PlayHavenManager.instance.
			PlayHavenManager play_haven_manager = (PlayHavenManager)Instantiate(m_play_haven_manager_prefab);
			play_haven_manager.transform.parent = transform;
			play_haven_manager.transform.localPosition = Vector3.zero;
		
			PlayHavenManager.instance.OnDidDisplayContent += interstitial_succeeded;
			PlayHavenManager.instance.OnErrorContentRequest += interstitial_failed;
			PlayHavenManager.instance.OnDismissContent += interstitial_dismissed;
			
			m_play_haven_inited = true;
		}
	}
	
	public void show_free_consumables()
	{
		if (!m_viewing_free_consumables)
		{
			m_viewing_free_consumables = true;
			// The flag blocks reopening the offer wall until OnApplicationPause reports a resume.
			m_tapjoy.show_offers();	
		}
	}
	
	public void complete_tapjoy_action(string action)
	{
		m_tapjoy.complete_action(action);
	}
	
	private void interstitial_succeeded(int requestId)
	{
		m_interstitial_successful = true;
		// Success drops the failure callback so a later error cannot run it; the flag stays true
		// until reset_successful_interstitial.
		m_interstitial_failed_callback = null;
		
		if (m_interstitial_successful_callback != null)
		{
			// leave remaining events active until the user engages with the interstitial
			m_interstitial_successful_callback();
			m_interstitial_successful_callback = null;
		}
	}
	
	private void interstitial_failed(int requestId, PlayHaven.Error error)
	{
		m_interstitial_successful = false;
		m_interstitial_successful_callback = null;
		
		if (m_interstitial_failed_callback != null)
		{
			// leave remaining events active until the user engages with the interstitial
			m_interstitial_failed_callback();
			m_interstitial_failed_callback = null;
		}

		m_more_games_enabled = true;
	}
	
	private void interstitial_not_requested()
	{
		// Request id 0 and a null error are passed because interstitial_failed reads neither.
		interstitial_failed(0, null);
	}
	
	private void interstitial_dismissed(int requestId, PlayHaven.DismissType dismissType)
	{
		if (m_interstitial_dismissed_callback != null)
		{
			// leave remaining events active until the user engages with the interstitial
			m_interstitial_dismissed_callback();
			m_interstitial_dismissed_callback = null;
		}

		m_more_games_enabled = true;
	}
	
	public bool was_interstitial_successful()
	{
		return m_interstitial_successful;	
	}
	
	public void reset_successful_interstitial()
	{
		m_interstitial_successful = false;	
	}
		
	public void show_rate_us_dialog()
	{
		string title = "Enjoying Paplinko?";
		string message = "Please take the time to give us a 5 star rating!";
		
		EtceteraAndroid.askForReviewNow(title, message, "com.dalratec.Paplinko", Platforms.isAmazon());
	}	
	
	public void facebook_login()
	{
		// check for internet access
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager == null || game_ui_manager.display_no_internet_connection_message())
			return;
		
		GCFacebook.login();
		// Recorded once login is requested, before the plugin reports the outcome.
		SaveSystem.SetBool("has_seen_facebook_dialog", true);
	}
	
	public void facebook_logout()
	{	
		MetricsManager.log_event("Social::FacebookLogout");
		GCFacebook.logout();
	}
	
	// coroutines
	public IEnumerator check_for_internet_coroutine()
	{
		// only need to check if we don't have internet
		while (!m_internet_available)
		{
			// Waits before each check, so the first retry comes m_internet_check_time seconds
			// after startup; the loop ends once reachability is seen.
			yield return new WaitForSeconds(m_internet_check_time);
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				// metrics
				MetricsManager.log_event("Monetize::NoInternetAtStartup");	
				
				m_internet_available = true;
				
				// replace failsafes with real calls
				init_playhaven();
			}
		}
	}

	public void OnApplicationPause(bool paused)
	{
		if (paused == false)
		{
			m_viewing_free_consumables = false;	
		}
	}
}
