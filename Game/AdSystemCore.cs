/*
 * Routes ad requests from game code to a set of SDK wrappers, picking providers through a
 * per-placement mediation list taken from the currently loaded JSON profile. Awake loads every
 * profile text from Resources, initializes the wrappers and subscribes to session and connectivity
 * events. A profile must be loaded through request_profile or load_profile before any banner,
 * interstitial or incentivized call can succeed. Each ad type starts at the mediation's first
 * provider, matches a wrapper by get_identity, and steps to the next provider when an SDK reports
 * a load failure through the string listener methods. Full-screen ads hide the banner through an
 * internal flag, and quitting can be routed through an interstitial guarded by a timeout
 * coroutine.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System;
using System.Collections.Generic;

/// <summary>
/// Wrappers receive this GameObject's name in initialize, and results come back as calls to the
/// public *_listener methods, each taking a provider_placement string or a JSON payload.
/// </summary>
public class AdSystemCore : MonoBehaviour
{
	/// <summary>
	/// Wrapper list taken from AdSystemConfig.AdSDKs; every lookup scans it in order and uses the
	/// first wrapper whose get_identity equals the provider name.
	/// </summary>
	private ReadOnlyCollection<AdWrapperBase> m_list_sdks;
	/// <summary>
	/// JSON text of the loaded profile, compared in load_profile so that loading the same text
	/// again does nothing.
	/// </summary>
	private string m_curr_profile_json = string.Empty;
	/// <summary>
	/// Parsed profile; null until a profile loads and again after uninit_profile, which makes every
	/// enable/show/cache method return false.
	/// </summary>
	private AdSystemProfile m_curr_profile;
	/// <summary>
	/// Profile name (the TextAsset name) mapped to its raw JSON text, filled once in Awake.
	/// </summary>
	private Dictionary<string, string> m_profiles = new Dictionary<string, string>();

	private bool m_test_mode = false;

	/// <summary>
	/// Keys read from, or written into, the Hashtables decoded from SDK JSON payloads.
	/// </summary>
	public const string JSON_PROVIDER_NAME_KEY = "GC_PROVIDER_NAME";
	public const string JSON_PLACEMENT_ALIAS_KEY = "GC_PLACEMENT_ALIAS";
	public const string JSON_PLACEMENT_ID_KEY = "GC_PLACEMENT_ID";
	public const string JSON_REWARD_AMOUNT_KEY = "REWARD_AMOUNT";
	public const string JSON_REWARD_FAILED_MESSAGE_KEY = "REWARD_FAILED_MESSAGE";

	/// <summary>
	/// Keys of the event_data dictionaries sent with metrics events.
	/// </summary>
	private const string PROVIDER_KEY = "Provider";
	private const string PLACEMENT_KEY = "Placement";
	private const string ERROR_KEY = "Error";

	/// <summary>
	/// Profiles load before the wrappers, and the wrappers before the ad types subscribe to events.
	/// init_sdks is the only place that reads m_test_mode, so enable_test_mode affects wrappers
	/// only if it is called before this runs.
	/// </summary>
	public void Awake()
	{
		add_profiles();
		init_sdks();
		init_banners();
		init_interstitials();
		init_incentivized();
		SessionManager.OnApplicationQuitEvent += on_application_quit_event_listener;
	}

	/// <summary>
	/// The old profile is torn down first, which disables the active banner, and then the new text
	/// is parsed. Banner visibility flags are kept and apply to the next enable_banner.
	/// </summary>
	public void load_profile(string json_profile_in)
	{
		if (json_profile_in == m_curr_profile_json)
			return;
		
		uninit_profile();

		m_curr_profile_json = json_profile_in;

		m_curr_profile = AdSystemProfileParserJSON.parse(json_profile_in);
	}

	/// <summary>
	/// Every configured wrapper is initialized, and test mode is switched on for each one when the
	/// flag is set.
	/// </summary>
	private void init_sdks()
	{
		m_list_sdks = AdSystemConfig.AdSDKs;

		foreach (AdWrapperBase item in m_list_sdks)
		{
			item.initialize(gameObject.name);
			if (m_test_mode)
				item.enable_test_mode();
		}
	}

	/// <summary>
	/// Runs on profile change and on application quit. It leaves m_curr_profile_json unchanged.
	/// </summary>
	private void uninit_profile()
	{
		disable_banner();
		m_curr_profile = null;
	}

	/// <summary>
	/// Resources.LoadAll returns Object[]; the foreach casts each entry to TextAsset. Removing
	/// before Add lets a later asset with the same name replace an earlier one instead of making
	/// Dictionary.Add throw.
	/// </summary>
	private void add_profiles()
	{
		UnityEngine.Object[] all_profiles = Resources.LoadAll("AdProfiles", typeof(TextAsset));

		foreach(TextAsset item in all_profiles)
		{
			if (item == null)
				continue;
			remove_profile(item.name);
			m_profiles.Add(item.name, item.text);
		}
	}

	private void remove_profile(string profile_name)
	{
		if (m_profiles.ContainsKey(profile_name))
			m_profiles.Remove(profile_name);
	}

	/// <summary>
	/// Returns false only for an unknown name. A known name returns true even when its JSON matches
	/// the loaded text and nothing is reloaded.
	/// </summary>
	public bool request_profile(string profile_name)
	{
		if (!m_profiles.ContainsKey(profile_name))
			return false;

		load_profile(m_profiles[profile_name]);

		return true;
	}

	// update the SDK's test mode
	public void enable_test_mode(bool status)
	{
		// Stores the flag only; wrappers already initialized are not updated here.
		m_test_mode = status;
	}

	private void on_application_quit_event_listener()
	{
		uninit_profile();
	}

	#region Banner

	/// <summary>
	/// Reward delegates take their info by ref, so every subscriber and the metrics call after them
	/// see the same struct instance.
	/// </summary>
	public delegate void RewardFailedAction(ref RewardFailedInfo info);
	public delegate void RewardGrantedAction(ref RewardGrantedInfo info);

	/// <summary>
	/// The public static event forwards to a private static backing event, so subscriptions do not
	/// depend on any one instance.
	/// </summary>
	public static event System.Action OnBannerLoadedEvent
	{
		add { banner_loaded_event += value; }
		remove { banner_loaded_event -= value; }
	}

	public static event System.Action OnBannerClickedEvent
	{
		add { banner_clicked_event += value; }
		remove { banner_clicked_event -= value; }
	}
	
	private static event System.Action banner_loaded_event;
	private static event System.Action banner_clicked_event;

	private AdProvider m_banner_provider = null;
	private AdMediation m_banner_mediation = null;
	private IBanner m_banner_interface = null;
	private AdSystemBannerPosition m_curr_position = AdSystemBannerPosition.Top;

	/// <summary>
	/// Visibility the game asked for. The banner shows only when this and m_banner_shown_internal
	/// are both true.
	/// </summary>
	private bool m_banner_shown = false;
    /// <summary>
    /// Cleared while an interstitial or incentivized ad is on screen and set again when it ends. It
    /// starts true.
    /// </summary>
    private bool m_banner_shown_internal = true;

	/// <summary>
	/// The payload's placement alias entry is overwritten with the current banner provider's
	/// placement id before it is passed on. Every wrapper whose identity equals the payload's
	/// provider name receives it, not only the first.
	/// </summary>
	public void request_banner(string json)
	{
		System.Collections.Hashtable dictionary = JSONUtility.decode_json(json) as System.Collections.Hashtable;

		string provider_name = dictionary[JSON_PROVIDER_NAME_KEY] as string;
		dictionary[JSON_PLACEMENT_ALIAS_KEY] = m_banner_provider.m_placement_id;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (sdk.get_identity().Equals(provider_name))
				sdk.create_platform_banner(dictionary);
		}
	}

	/// <summary>
	/// A connectivity change restarts banner selection from the top of the mediation list.
	/// </summary>
	public void init_banners()
	{
		NetworkStateManager.OnConnectedEvent += on_connected_event_listener;
	}

	private void on_connected_event_listener(bool connected)
	{
		reset_banner_priority_cycle();
	}

	/// <summary>
	/// Alias, position and shown flag are read before disable_banner, because disable_banner clears
	/// m_banner_mediation and the alias could not be recovered afterwards. Returns early when no
	/// banner mediation is active.
	/// </summary>
	public void reset_banner_priority_cycle()
	{
		if (m_banner_mediation == null)
			return;
		
		string placement_alias = m_banner_mediation.get_placement_alias();
		AdSystemBannerPosition curr_position = m_curr_position;
		bool new_toggle = m_banner_shown;

		disable_banner();
		enable_banner(placement_alias, curr_position);

		// extra measures is required due to timing in which toggles take affect and being required outside of banner profile control
		if (new_toggle)
			show_banner();
		else
			hide_banner();
	}

	// set the top or bottom banner, and sets the placement alias
	public bool enable_banner(string placement_alias, AdSystemBannerPosition position)
	{
		// Fails when no profile is loaded, the alias has no banner mediation, the mediation has no
		// provider, or no wrapper implements IBanner with the provider's identity.
		// m_banner_mediation and m_curr_position are still updated by the time the provider check
		// runs.
		if (m_curr_profile == null)
			return false;
		
		m_banner_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Banner);
		if (m_banner_mediation == null)
			return false;

		AdProvider provider = m_banner_mediation.get_first_provider();
		m_curr_position = position;

		if (provider == null)
			return false;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (!(sdk is IBanner))
				continue;

			if (sdk.get_identity() != provider.m_provider)
				continue;

			IBanner new_banner_adapter = sdk as IBanner;

			// The same provider and adapter are already active, so the adapter is told to rotate
			// instead of being enabled a second time.
			if (m_banner_provider == provider && m_banner_interface == new_banner_adapter)
			{
				next_banner();
			
				// priority system reported the same banner as the current one, inform it to
				// find the next one.
			}
			else
			{
				m_banner_provider = provider;
				m_banner_interface = new_banner_adapter;

				// A false return from enable is treated as a failure, and the next provider in the
				// mediation is tried without waiting for the refresh cycle.
				if (!m_banner_interface.enable(AdSystemConfig.BannerCycleRefreshFrequency, 
					m_curr_position, m_banner_provider.m_params))
					return try_next_banner();
			}

			// The stored visibility is applied to the adapter that was just enabled or rotated.
			if (m_banner_shown)
				show_banner();
			else
				hide_banner();
				
			return true;
		}

		return false;
	}

	// attempt to show the next banner with the highest priority that hasn't failed; works in conjuction with priority, but doesn't wait for the cycle - used for internal fallback mechanism so that when a banner fails, you don't have to wait for the cycle in order to find another fallback
	private bool try_next_banner()
	{
		// Each provider whose enable fails recurses to the one after it, so the depth grows with
		// the number of failing providers. The chain stops with false when get_next_provider
		// returns null or the next provider has no matching IBanner wrapper.
		if (m_banner_mediation == null)
			return false;

		m_banner_provider = m_banner_mediation.get_next_provider();
		if (m_banner_provider == null)
			return false;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (!(sdk is IBanner))
				continue;
			
			if (sdk.get_identity() != m_banner_provider.m_provider)
				continue;

			m_banner_interface = sdk as IBanner;

			if (!m_banner_interface.enable(AdSystemConfig.BannerCycleRefreshFrequency, 
				m_curr_position, m_banner_provider.m_params))
				return try_next_banner();

			if (m_banner_shown)
				show_banner();
			else
				hide_banner();

			return true;
		}

		return false;
	}

	// disables the current banner and removes it
	public void disable_banner()
	{
		// Acts only when both provider and adapter are set. m_banner_shown is left unchanged so
		// that a later enable keeps the caller's visibility.
		if (m_banner_provider != null && m_banner_interface != null)
		{
			m_banner_interface.disable();
			m_banner_provider = null;
			// Clearing the mediation makes reset_banner_priority_cycle a no-op until enable_banner
			// runs again.
			m_banner_mediation = null;
			m_banner_interface = null;
		}
	}

	// show the currently loaded sdk's banner
	public void show_banner()
	{
		// The flag is stored even with no adapter, so a banner enabled later opens in this state.
		m_banner_shown = true;

		resolve_banner_visibility();
	}

	// hide the currently loaded sdk's banner
	public void hide_banner()
	{
		m_banner_shown = false;

		resolve_banner_visibility();
	}

    /// <summary>
    /// Used by the full-screen ad paths; it changes only the internal flag and leaves the caller's
    /// choice alone.
    /// </summary>
    public void show_banner_internal()
    {
        m_banner_shown_internal = true;
        resolve_banner_visibility();
    }

    public void hide_banner_internal()
    {
        m_banner_shown_internal = false;
        resolve_banner_visibility();
    }

    /// <summary>
    /// Example: caller shown true while an interstitial has cleared the internal flag gives true
    /// AND false, so the banner hides; after dismissal it gives true AND true, so it shows.
    /// </summary>
    public void resolve_banner_visibility()
    {
        if (m_banner_interface == null)
            return;

		if(m_banner_shown && m_banner_shown_internal)
		    m_banner_interface.show();
		else
			m_banner_interface.hide();
    }

	/// <summary>
	/// Asks the active adapter for its next banner; nothing happens when none is active.
	/// </summary>
	public void next_banner()
	{
		if (m_banner_interface != null)
			m_banner_interface.next();
	}

	/// <summary>
	/// The whole provider_and_placement string is sent as the provider value, without the '_' split
	/// the other ad types use.
	/// </summary>
	private void track_banner_metrics(string provider, string action_type, MetricsLevel level)
	{
		if (string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(action_type))
			return;
		
		System.Collections.Generic.Dictionary<string, string> event_data = new System.Collections.Generic.Dictionary<string, string>();
		event_data.Add(PROVIDER_KEY, provider);

		Metrics.track_event(new MetricEventData (action_type, "Ads", "Banner", event_data), level);
	}

	#region listener

	/// <summary>
	/// The failing adapter is disabled, and selection moves to the next provider in the current
	/// mediation.
	/// </summary>
	public void banner_failed_to_load_listener(string provider_and_placement)
	{
		m_banner_interface.disable();
		try_next_banner();
	}

	public void banner_clicked_listener(string provider_and_placement) { }

	/// <summary>
	/// Visibility is reapplied, so a banner that finishes loading while hidden by either flag stays
	/// hidden.
	/// </summary>
	public void banner_loaded_listener(string provider_and_placement)
	{
		resolve_banner_visibility();
	}

	public void track_banner_failed_to_load_listener(string provider_and_placement)
	{
		track_banner_metrics (provider_and_placement, "FailedToLoad", MetricsLevel.Normal);
	}

	public void track_banner_clicked_listener(string provider_and_placement)
	{
		track_banner_metrics (provider_and_placement, "Pressed", MetricsLevel.Vital);
	}

	/// <summary>
	/// Counts a display only when the caller flag is set; the internal flag is not checked.
	/// </summary>
	public void track_banner_loaded_listener(string provider_and_placement)
	{
		if (m_banner_shown)
			track_banner_metrics (provider_and_placement, "Displayed", MetricsLevel.Vital);
	}

	#endregion



	#endregion // Banner

	#region incentivized

	/// <summary>
	/// Static backing events shared by every AdSystemCore; the instance event accessors below
	/// forward to them.
	/// </summary>
	private static event RewardGrantedAction s_reward_granted_event;
	private static event RewardFailedAction s_reward_failed_to_grant_event;

	public event RewardGrantedAction OnRewardGrantedEvent
	{
		add {
			s_reward_granted_event += value;
		}
		remove {
			s_reward_granted_event -= value;
		}
	}

	public event RewardFailedAction OnRewardFailedToGrantEvent
	{
		add {
			s_reward_failed_to_grant_event += value;
		}
		remove {
			s_reward_failed_to_grant_event -= value;
		}
	}

	public event System.Action OnIncentivizedFailedEvent
	{
		add { incentivized_failed_event += value; }
		remove { incentivized_failed_event -= value; }
	}

	public event System.Action OnIncentivizedDisplayedEvent
	{
		add { incentivized_displayed_event += value; }
		remove { incentivized_displayed_event -= value; }
	}

	public event System.Action OnIncentivizedDismissedEvent
	{
		add { incentivized_dismissed_event += value; }
		remove { incentivized_dismissed_event -= value; }
	}

	private static event System.Action incentivized_failed_event;
	private static event System.Action incentivized_displayed_event;
	private static event System.Action incentivized_dismissed_event;

	/// <summary>
	/// True from show_incentivized until a dismissal, or until a load failure that exhausts the
	/// fallback chain.
	/// </summary>
	private bool m_incentivized_is_active = false;

	/// <summary>
	/// Static, so the mediation chosen by the last show_incentivized is shared across instances,
	/// while the provider is kept per instance.
	/// </summary>
	private static AdMediation s_incentivized_mediation = null;
	private AdProvider m_incentivized_provider = null;

	/// <summary>
	/// Same flow as request_banner: the placement alias is overwritten with the current
	/// incentivized provider's placement id, and every wrapper matching the payload's provider name
	/// receives the payload.
	/// </summary>
	public void request_incentivized(string json)
	{
		System.Collections.Hashtable dictionary = JSONUtility.decode_json(json) as System.Collections.Hashtable;

		string provider_name = dictionary[JSON_PROVIDER_NAME_KEY] as string;
		dictionary[JSON_PLACEMENT_ALIAS_KEY] = m_incentivized_provider.m_placement_id;
	
		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (sdk.get_identity().Equals(provider_name))
				sdk.create_platform_incentivized(dictionary);
		}
	}

	/// <summary>
	/// Forwards application pause and resume to the wrapper that is showing the current
	/// incentivized ad.
	/// </summary>
	public void init_incentivized()
	{
		SessionManager.OnApplicationPauseEvent += on_application_pause_incentivized;
		SessionManager.OnApplicationResumeEvent += on_application_resume_incentivized;
	}

	/// <summary>
	/// Does nothing until show_incentivized has set a mediation and provider. Only the first
	/// matching IIncentivized wrapper is paused.
	/// </summary>
	private void on_application_pause_incentivized(bool should_start_new_session)
	{
		if (s_incentivized_mediation == null || m_incentivized_provider == null)
			return;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (!(sdk is IIncentivized))
				continue;
			
			if (sdk.get_identity() != m_incentivized_provider.m_provider)
				continue;

			(sdk as IIncentivized).on_pause();
			break;
		}
  	}

	/// <summary>
	/// Mirror of the pause handler, calling on_unpause on the same wrapper.
	/// </summary>
	private void on_application_resume_incentivized(bool should_start_new_session)
	{
		if (s_incentivized_mediation == null || m_incentivized_provider == null)
			return;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (!(sdk is IIncentivized))
				continue;
			
			if (sdk.get_identity() != m_incentivized_provider.m_provider)
				continue;

			(sdk as IIncentivized).on_unpause();
			break;
		}
  	}

	// caches & displays the highest priority incentivized ad from the current AdProfile
	public bool show_incentivized(string placement_alias)
	{
		// A true result means only that show was requested; the outcome arrives later through the
		// incentivized listeners.
		if (m_curr_profile == null)
			return false;
		
		s_incentivized_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Incentivized);
		if (s_incentivized_mediation == null)
			return false;
		
		m_incentivized_provider = s_incentivized_mediation.get_first_provider();
		if (m_incentivized_provider == null)
			return false;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
			if (!(sdk is IIncentivized))
				continue;

			if (sdk.get_identity() != m_incentivized_provider.m_provider)
				continue;

			// The flag is set and the banner hidden before show, so callbacks that arrive during
			// the show call already see the ad as active.
			m_incentivized_is_active = true;

			hide_banner_internal();
			
			(sdk as IIncentivized).show(m_incentivized_provider.m_placement_id);

			return true;
		}

		return false;
	}

	private bool try_next_incentivized()
	{
		// Moves to the next provider and shows it directly. m_incentivized_is_active stays as
		// show_incentivized set it. Returns false if the list is exhausted or the next provider
		// has no IIncentivized wrapper.
		if (s_incentivized_mediation == null) 
			return false;
		
		m_incentivized_provider = s_incentivized_mediation.get_next_provider();
		if (m_incentivized_provider != null)
		{
			foreach (AdWrapperBase sdk in m_list_sdks)
			{
				if (!(sdk is IIncentivized))
					continue;

				if (sdk.get_identity() != m_incentivized_provider.m_provider)
					continue;

				(sdk as IIncentivized).show(m_incentivized_provider.m_placement_id);

				return true;
			}
		}

		return false;
	}

	private void track_incentivized_metrics(string provider_and_placement, string action_type, MetricsLevel level)
	{
		// Empty strings are skipped. Split always returns at least one element, so the first
		// segment is taken as the provider name, e.g. "Foo_rewarded1" gives "Foo".
		if (provider_and_placement == string.Empty || action_type == string.Empty)
			return;

		string[] provider_id = provider_and_placement.Split('_');
		if (provider_id.Length > 0)
		{
			string provider_name = provider_id [0];

			System.Collections.Generic.Dictionary<string, string> event_data = new System.Collections.Generic.Dictionary<string, string>();
			event_data.Add(PROVIDER_KEY, provider_name);

			string ad_type = (is_offerwall(provider_name)) ? "Offerwall" : "Video";
			Metrics.track_event(new MetricEventData(action_type, "Monetization", ad_type, event_data), level);
		}
	}

	/// <summary>
	/// Null name or placement is recorded as empty, and the reward amount is attached to the
	/// metric.
	/// </summary>
	private void track_reward_granted_metrics(ref RewardGrantedInfo info)
	{
		Dictionary<string, string> event_data = new Dictionary<string, string>
		{
			{ PROVIDER_KEY, info.m_provider_name ?? string.Empty },
			{ PLACEMENT_KEY, info.m_placement_id ?? string.Empty }
		};

		Metrics.track_event(new MetricEventData("RewardGranted", "Monetization", info.m_is_offerwall ? "Offerwall" : "Video", event_data, info.m_reward_amount), MetricsLevel.Vital);


		// Uses the same substring test as is_offerwall: offerwall providers report an offer
		// completion with the amount, all others report a video completion with no value.
		if (info.m_provider_name.Contains("Tapjoy"))
			GCAppsFlyer.track_event("OfferCompleted", info.m_reward_amount.ToString());
		else
			GCAppsFlyer.track_event("VideoCompleted", string.Empty);
	}

	/// <summary>
	/// Sends a RewardFailed event with the provider and error message; null values are recorded as
	/// empty strings.
	/// </summary>
	private void track_reward_failure_metrics(ref RewardFailedInfo info)
	{
		Dictionary<string, string> event_data = new Dictionary<string, string>
		{
			{ PROVIDER_KEY, info.m_provider_name ?? string.Empty },
			{ ERROR_KEY, info.m_error_message ?? string.Empty }
		};

		Metrics.track_event(new MetricEventData("RewardFailed", "Monetization", info.m_is_offerwall ? "Offerwall" : "Video", event_data), MetricsLevel.Vital);
	}

	#region listener

	public void incentivized_failed_to_load_listener(string provider_and_placement)
	{
		// Ignored until show_incentivized has chosen a mediation and provider.
		if (s_incentivized_mediation == null || m_incentivized_provider == null)
			return;

		// Example: current provider "Foo" with placement "p1" matches "Foo_p1" exactly and
		// "Foo_p2" by prefix, but not "Bar_p1". Failures from other providers do not advance the
		// fallback, yet the failed event below is still raised.
		string id = m_incentivized_provider.m_provider + "_" + m_incentivized_provider.m_placement_id;
		if (id == provider_and_placement || provider_and_placement.StartsWith(m_incentivized_provider.m_provider))
		{
			// Only when no fallback could be shown does the ad end here, clearing the active flag
			// and restoring the banner.
			if (!try_next_incentivized())
			{
				m_incentivized_is_active = false;
				show_banner_internal();
			}
		}

		if (incentivized_failed_event != null)
			incentivized_failed_event();
	}

	public void incentivized_loaded_listener(string provider_and_placement)
	{
		
	}

	public void incentivized_displayed_listener(string provider_and_placement)
	{
		if (incentivized_displayed_event != null)
			incentivized_displayed_event();
	}

	public void incentivized_clicked_listener(string provider_and_placement) { }

	/// <summary>
	/// Ends the full-screen state: the active flag is cleared and the banner is allowed to show
	/// again before subscribers are told.
	/// </summary>
	public void incentivized_dismissed_listener(string provider_and_placement)
	{
		m_incentivized_is_active = false;
		show_banner_internal();

		if (incentivized_dismissed_event != null)
			incentivized_dismissed_event();
	}

	/// <summary>
	/// Example: "25" parses to 25 and goes to the granted path; a missing value or "abc" fails
	/// TryParse and goes to the failed path with the raw string in the message.
	/// </summary>
	public void incentivized_reward_granted_listener(string reward_granted_json)
	{
		System.Collections.Hashtable json_dict = JSONUtility.decode_json(reward_granted_json) as System.Collections.Hashtable;

        string reward_str = json_dict[JSON_REWARD_AMOUNT_KEY] as string;

		int reward_amount = 0;
		bool reward_amount_parsed = !string.IsNullOrEmpty (reward_str) && Int32.TryParse (reward_str, out reward_amount);
		// A missing or empty provider name becomes an empty string, so the later substring tests
		// never see null.
		string provider_name = json_dict.ContainsKey(JSON_PROVIDER_NAME_KEY) ? json_dict[JSON_PROVIDER_NAME_KEY] as string : null;
		if (string.IsNullOrEmpty(provider_name))
			provider_name = string.Empty;

		if (reward_amount_parsed)
		{
			// The granted event and its metrics both run only when at least one subscriber exists.
			// The placement comes from the current incentivized provider, or "unknown" when none
			// is set.
			if (s_reward_granted_event != null)
			{
				string placement_alias = m_incentivized_provider == null ? "unknown" : m_incentivized_provider.m_placement_id;
				RewardGrantedInfo info = new RewardGrantedInfo(provider_name, reward_amount, placement_alias, is_offerwall(provider_name));
				s_reward_granted_event(ref info);

                track_reward_granted_metrics(ref info);
			
			}
		}
		else
		{
			// On the failure path the subscribers are optional, but the failure metric is always
			// recorded.
			string error_str = "Reward string failed to parse into an integer. String: " + reward_str;
			RewardFailedInfo info = new RewardFailedInfo(provider_name, error_str, is_offerwall(provider_name));
			if (s_reward_failed_to_grant_event != null)
				s_reward_failed_to_grant_event(ref info);

			track_reward_failure_metrics(ref info);
		}
    }

    /// <summary>
    /// A missing or empty failure message is replaced with a fixed text before the event and
    /// metric.
    /// </summary>
    public void incentivized_reward_failed_to_grant_listener(string reward_failed_json)
    {
		System.Collections.Hashtable json_dict = JSONUtility.decode_json(reward_failed_json) as System.Collections.Hashtable;

		string provider_name = json_dict.ContainsKey(JSON_PROVIDER_NAME_KEY) ? json_dict[JSON_PROVIDER_NAME_KEY] as string : null;
		if (string.IsNullOrEmpty(provider_name))
			provider_name = string.Empty;
		string error_str = json_dict[JSON_REWARD_FAILED_MESSAGE_KEY] as string;
		if (string.IsNullOrEmpty(error_str))
			error_str = "Unknown reward error; failure message was not provided";


		RewardFailedInfo info = new RewardFailedInfo(provider_name, error_str, is_offerwall(provider_name));
		if (s_reward_failed_to_grant_event != null)
			s_reward_failed_to_grant_event(ref info);

		track_reward_failure_metrics(ref info);
    }

	/// <summary>
	/// The track_* listeners only record metrics; the state changes happen in the non-track
	/// listeners.
	/// </summary>
	public void track_incentivized_failed_to_load_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, "FailedToLoad", MetricsLevel.Normal);
	}

	public void track_incentivized_loaded_listener(string provider_and_placement)
	{
		
	}

	public void track_incentivized_already_loaded_listener(string provider_and_placement)
	{
		
	}

	public void track_incentivized_displayed_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, "Displayed", MetricsLevel.Vital);
	}

	public void track_incentivized_clicked_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, "Pressed", MetricsLevel.Vital);
	}

	public void track_incentivized_dismissed_listener(string provider_and_placement)
	{
		track_incentivized_metrics(provider_and_placement, "Dismissed", MetricsLevel.Normal);
	}

	public void track_incentivized_reward_granted_listener(string reward_granted_json)
	{  
	}

	public void track_incentivized_reward_failed_to_grant_listener(string reward_failed_json)
	{
	}

	#endregion

	/// <summary>
	/// Reports the flag that show_incentivized sets and that the dismissed or exhausted-failure
	/// paths clear.
	/// </summary>
	public bool is_incentivized_active()
	{
		return m_incentivized_is_active;
	}

	/// <summary>
	/// Offerwall classification is a plain substring test on the provider name. Null or empty names
	/// are never offerwall.
	/// </summary>
	private bool is_offerwall(string provider_name)
	{
		if (!string.IsNullOrEmpty(provider_name) && provider_name.Contains("Tapjoy"))
		{
			return true;
		}else
		{
			return false;
		}
	}

	#endregion // incentivized

	#region interstitial

	public event System.Action OnInterstitialFailedEvent
	{
		add { interstitial_failed_event += value; }
		remove { interstitial_failed_event -= value; }
	}

	public event System.Action OnInterstitialDisplayedEvent
	{
		add { interstitial_displayed_event += value; }
		remove { interstitial_displayed_event -= value; }
	}

	public event System.Action OnInterstitialDismissedEvent
	{
		add { interstitial_dismissed_event += value; }
		remove { interstitial_dismissed_event -= value; }
	}

	public event System.Action OnInterstitialQuitCancelledEvent
	{
		add { interstitial_quit_cancelled_event += value; }
		remove { interstitial_quit_cancelled_event -= value; }
	}

	/// <summary>
	/// Static backing events shared across instances and reached through the instance accessors
	/// above.
	/// </summary>
	private static event System.Action interstitial_failed_event;
	private static event System.Action interstitial_displayed_event;
	private static event System.Action interstitial_dismissed_event;
	private static event System.Action interstitial_quit_cancelled_event;

	/// <summary>
	/// True between show_interstitial and dismissal or exhausted fallback. try_next_interstitial
	/// reads it to choose between show and cache.
	/// </summary>
	private bool m_interstitial_is_active = false;

	private static AdMediation s_interstitial_mediation = null;
	private AdProvider m_interstitial_provider = null;
	/// <summary>
	/// Static flag marking a quit in progress: quit_game sets it, and it causes Application.Quit on
	/// dismissal or when the fallback chain runs out.
	/// </summary>
	private static bool QuitOnInterstitial { get; set; }
	/// <summary>
	/// Set on every quit_game call and compared on Android resume to detect a cancelled quit.
	/// </summary>
	private static DateTime QuitTime { get; set; }
	private bool m_quitting_timer_running = false;
	private const string DEFAULT_QUIT_GAME_INTERSTITIAL_PLACEMENT = "game_quit";
	private string m_quit_game_interstitial_placement = DEFAULT_QUIT_GAME_INTERSTITIAL_PLACEMENT;
	public string QuitInterstitialPlacement
	{
		get
		{
			return m_quit_game_interstitial_placement;
		}

		// Null or empty input resets the placement to the default instead of storing an empty
		// alias.
		set
		{
			if (string.IsNullOrEmpty(value))
				m_quit_game_interstitial_placement = DEFAULT_QUIT_GAME_INTERSTITIAL_PLACEMENT;
			else
				m_quit_game_interstitial_placement = value;
		}
	}

    /// <summary>
    /// Same flow as request_banner, using the current interstitial provider's placement id.
    /// </summary>
    public void request_interstitial(string json)
    {
		System.Collections.Hashtable dictionary = JSONUtility.decode_json(json) as System.Collections.Hashtable;
        string provider_name = dictionary[JSON_PROVIDER_NAME_KEY] as string;
		dictionary[JSON_PLACEMENT_ALIAS_KEY] = m_interstitial_provider.m_placement_id;

        foreach (AdWrapperBase sdk in m_list_sdks)
        {
            if (sdk.get_identity().Equals(provider_name))
                sdk.create_platform_interstitial(dictionary);
        }
    }

	public void init_interstitials()
	{
		SessionManager.OnApplicationPauseEvent += on_application_pause_interstitials;
		SessionManager.OnApplicationResumeEvent += on_application_resume_interstitials;
	}

	private void on_application_pause_interstitials(bool should_start_new_session)
	{
        call_interstitial_paused();
	}

    private void call_interstitial_paused()
    {
        if (s_interstitial_mediation == null || m_interstitial_provider == null)
            return;

        foreach (AdWrapperBase sdk in m_list_sdks)
        {
            if (!(sdk is IInterstitial))
                continue;

            if (sdk.get_identity() != m_interstitial_provider.m_provider)
                continue;

            (sdk as IInterstitial).on_pause();
            break;
        }
    }

	private void on_application_resume_interstitials(bool should_start_new_session)
	{
        call_interstitial_unpaused();

        // Android only: a resume more than MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT after QuitTime
        // counts as the user backing out. Example: quit at t and resume at t+25 cancels; a resume
        // at t+10 leaves the quit pending.
        if (Platforms.platform == Platform.Android && QuitOnInterstitial == true)
        {
            if (DateTime.Now > QuitTime.AddSeconds(MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT))
            {
                on_user_avoided_quit_interstitial();
            }
        }
	}

    /// <summary>
    /// Mirror of call_interstitial_paused, calling on_unpause on the same wrapper.
    /// </summary>
    void call_interstitial_unpaused()
    {
        if (s_interstitial_mediation == null || m_interstitial_provider == null)
            return;

        foreach (AdWrapperBase sdk in m_list_sdks)
        {
            if (!(sdk is IInterstitial))
                continue;

            if (sdk.get_identity() != m_interstitial_provider.m_provider)
                continue;

            (sdk as IInterstitial).on_unpause();
            break;
        }
    }

    /// <summary>
    /// Same lookup as show_interstitial, but it only preloads. The active flag and banner are
    /// untouched, and the stored mediation lets a later load failure fall back to caching the next
    /// provider.
    /// </summary>
    public bool cache_interstitial(string placement_alias)
    {
		if (m_curr_profile == null)
			return false;

		s_interstitial_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Interstitial);
        if (s_interstitial_mediation == null)
            return false;

		m_interstitial_provider = s_interstitial_mediation.get_first_provider();
		if (m_interstitial_provider == null)
			return false;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
            if (!(sdk is IInterstitial))
                continue;

            if (sdk.get_identity() != m_interstitial_provider.m_provider)
                continue;

            (sdk as IInterstitial).cache(m_interstitial_provider.m_placement_id);
            return true;
		}

        return false;
    }

	// caches & displays the highest priority interstitial from the current AdProfile
	public bool show_interstitial(string placement_alias)
	{
		if (m_curr_profile == null)
			return false;

		s_interstitial_mediation = m_curr_profile.get_mediation(placement_alias, AdMediation.ServiceType.Interstitial);
		if (s_interstitial_mediation == null)
			return false;

		m_interstitial_provider = s_interstitial_mediation.get_first_provider();
		if (m_interstitial_provider == null)
			return false;

		foreach (AdWrapperBase sdk in m_list_sdks)
		{
            if (!(sdk is IInterstitial))
                continue;

            if (sdk.get_identity() != m_interstitial_provider.m_provider)
                continue;

			// The active flag is set and the banner hidden before show is requested, as in
			// show_incentivized.
			m_interstitial_is_active = true;
			hide_banner_internal();
			(sdk as IInterstitial).show(m_interstitial_provider.m_placement_id);
			return true;
		}

		return false;
	}

	private bool try_next_interstitial()
	{
		// Continues the chain in the same mode it started in: show while an interstitial is
		// active, cache otherwise.
		if (s_interstitial_mediation == null)
			return false;

		m_interstitial_provider = s_interstitial_mediation.get_next_provider();
		if (m_interstitial_provider != null)
		{
			foreach (AdWrapperBase sdk in m_list_sdks)
			{
                if (!(sdk is IInterstitial))
                    continue;

                if (sdk.get_identity() != m_interstitial_provider.m_provider)
                    continue;

                if (m_interstitial_is_active)
                    (sdk as IInterstitial).show(m_interstitial_provider.m_placement_id);
                else
                    (sdk as IInterstitial).cache(m_interstitial_provider.m_placement_id);
				return true;
			}
		}
		// Reached when no further provider or wrapper exists; a pending quit then ends the
		// application instead of waiting for the timeout.
		if (QuitOnInterstitial)
		{
			Application.Quit();
		}

		return false;
	}

	private void track_interstitial_metrics(string provider_and_placement, string action_type, MetricsLevel level)
	{
		// Like the incentivized version, but it uses IsNullOrEmpty and always records the category
		// "Ads" with type "Interstitial".
		if (string.IsNullOrEmpty(provider_and_placement) || string.IsNullOrEmpty(action_type))
			return;

		string[] provider_id = provider_and_placement.Split('_');
		if (provider_id.Length > 0)
		{
			System.Collections.Generic.Dictionary<string, string> event_data = new System.Collections.Generic.Dictionary<string, string>();
			event_data.Add(PROVIDER_KEY, provider_id[0]);

			Metrics.track_event(new MetricEventData(action_type, "Ads", "Interstitial", event_data), level);
		}
	}

	#region listener

	/// <summary>
	/// Same matching and fallback rules as incentivized_failed_to_load_listener.
	/// </summary>
	public void interstitial_failed_to_load_listener(string provider_and_placement)
	{
		if (s_interstitial_mediation == null || m_interstitial_provider == null)
			return;

		string id = m_interstitial_provider.m_provider + "_" + m_interstitial_provider.m_placement_id;
		if (id == provider_and_placement || provider_and_placement.StartsWith(m_interstitial_provider.m_provider))
		{
			if (!try_next_interstitial())
			{
				m_interstitial_is_active = false;
				show_banner_internal();
			}
		}
		if (interstitial_failed_event != null)
			interstitial_failed_event();
	}

	public void interstitial_loaded_listener(string provider_and_placement)
	{
		
	}

	public void interstitial_displayed_listener(string provider_and_placement)
	{
		if (interstitial_displayed_event != null)
			interstitial_displayed_event();
    }

	public void interstitial_clicked_listener(string provider_and_placement) { }

	public void interstitial_dismissed_listener(string provider_and_placement)
	{
		// Dismissal during a pending quit ends the application; the rest of this method still runs
		// in this call.
		if (QuitOnInterstitial)
		{
			Application.Quit();
		}
		m_interstitial_is_active = false;
		show_banner_internal();

		if (interstitial_dismissed_event != null)
			interstitial_dismissed_event();
	}

	public void track_interstitial_failed_to_load_listener(string provider_and_placement)
	{
		track_interstitial_metrics(provider_and_placement, "FailedToLoad", MetricsLevel.Normal);
	}

	public void track_interstitial_loaded_listener(string provider_and_placement)
	{
		
	}

	public void track_interstitial_already_loaded_listener(string provider_and_placement)
	{
		
	}

	public void track_interstitial_displayed_listener(string provider_and_placement)
	{
		track_interstitial_metrics(provider_and_placement, "Displayed", MetricsLevel.Vital);
	}

	public void track_interstitial_clicked_listener(string provider_and_placement)
	{
		track_interstitial_metrics(provider_and_placement, "Pressed", MetricsLevel.Vital);
	}

	public void track_interstitial_dismissed_listener(string provider_and_placement)
	{
		track_interstitial_metrics(provider_and_placement, "Dismissed", MetricsLevel.Normal);
	}

	#endregion

	public bool is_interstitial_active()
	{
		return m_interstitial_is_active;
	}

	/// <summary>
	/// Clearing the flag also makes a running quitting_timeout_coroutine exit at its next
	/// one-second check without quitting.
	/// </summary>
	private void on_user_avoided_quit_interstitial()
	{
		QuitOnInterstitial = false;

		if (interstitial_quit_cancelled_event != null)
			interstitial_quit_cancelled_event();
	}

	/// <summary>
	/// QuitTime is refreshed even on a repeated call made while a quit is already pending. With no
	/// connection the app quits at once. Otherwise it tries the quit interstitial, calls
	/// Application.Quit if the show fails, and starts the timeout in either case.
	/// </summary>
	public void quit_game()
	{
		QuitTime = DateTime.Now;
		if (QuitOnInterstitial) { return; } //this means the quit process has already been initiated
		if (!NetworkStateManager.isConnected)
		{
			Application.Quit();
		}else
		{
			QuitOnInterstitial = true;
			if (!show_interstitial(QuitInterstitialPlacement))
			{
				Application.Quit();
			}
			StartCoroutine(quitting_timeout_coroutine());
		}
	}

	/// <summary>
	/// The guard makes a second start a no-op while one timer runs. Example: the flag is cleared at
	/// 2.5 s, the check after the third one-second wait sees it and exits; if it is never cleared,
	/// the loop ends after 5 waits and quits.
	/// </summary>
	private System.Collections.IEnumerator quitting_timeout_coroutine()
	{
		if (!m_quitting_timer_running)
		{
			m_quitting_timer_running = true;
			int quitting_popup_timer = 0;
			while(quitting_popup_timer < SECONDS_TO_WAIT_FOR_QUIT_INTERSTITIAL)
			{
				yield return new WaitForSeconds(1f);

                if (QuitOnInterstitial == false)
				{
					m_quitting_timer_running = false;
					yield break;
				}

				quitting_popup_timer++;
			}
			m_quitting_timer_running = false;
			Application.Quit();
		}
	}

	/// <summary>
	/// Resume delay, in seconds after QuitTime, beyond which an Android resume cancels the pending
	/// quit.
	/// </summary>
	private const float MIN_TIME_SPAN_IN_SECONDS_TO_CANCEL_QUIT = 20f;
	/// <summary>
	/// Number of one-second waits quitting_timeout_coroutine makes before it forces
	/// Application.Quit.
	/// </summary>
	private const int SECONDS_TO_WAIT_FOR_QUIT_INTERSTITIAL = 5;

	#endregion // interstitial
}

/// <summary>
/// Passed by ref to reward subscribers. The placement field holds the current provider's placement
/// id, or "unknown" when none is set.
/// </summary>
public struct RewardGrantedInfo
{
	public readonly string m_provider_name;
	public readonly int m_reward_amount;
	public readonly string m_placement_id;
	public readonly bool m_is_offerwall;

	public RewardGrantedInfo(string provider_name, int reward_amount, string placement_id, bool is_offerwall)
	{
		m_provider_name = provider_name;
		m_reward_amount = reward_amount;
		m_placement_id = placement_id;
		m_is_offerwall = is_offerwall;
	}
}

/// <summary>
/// Failure details handed to subscribers and to track_reward_failure_metrics; the provider name is
/// empty, never null, when built by the listeners here.
/// </summary>
public struct RewardFailedInfo
{
	public readonly string m_provider_name;
	public readonly string m_error_message;
	public readonly bool m_is_offerwall;

	public RewardFailedInfo(string provider_name, string error_message, bool is_offerwall)
	{
		m_provider_name = provider_name;
		m_error_message = error_message;
		m_is_offerwall = is_offerwall;
	}
}

/// <summary>
/// The constructor makes sure m_ids is a non-null, empty dictionary and the name is empty.
/// </summary>
public class AdProviderInfo
{
	public string m_name = string.Empty;
	public Dictionary<string, string> m_ids;

	public AdProviderInfo()
	{
		m_name = string.Empty;
		
		m_ids = new Dictionary<string, string>();
	}
}

/// <summary>
/// One provider entry in a mediation list. m_provider is compared with each wrapper's get_identity,
/// m_placement_id is passed to show and cache, and m_params is passed to a banner's enable.
/// </summary>
public class AdProvider
{
	public string m_provider;
	public int m_priority;
	public string m_placement_id;
	public string m_params;
}
