/*
 * Runs the Tapjoy offer wall as an incentivized ad and turns Tapjoy currency into in-game rewards.
 * initialize finds the callback GameObject, connects (retrying after a delay until it succeeds),
 * subscribes to currency and placement events and loads the saved lifetime totals. A successful
 * connection creates the offer wall placement and starts a heartbeat coroutine that polls the
 * currency balance. Each balance reply becomes spendable points according to the static
 * RewardMethod, and rewards are reported through SendMessage to the callback object, through
 * OnTapjoyPointsAwardedEvent and through Metrics. Lifetime totals are kept in PlayerPrefs under
 * keys that exist only after the advertiser ID arrives.
 */
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;
namespace TapjoyUnity;

public class TapjoyAdapter : AdWrapperBase, IIncentivized
{
	#region Enums

	/// <summary>
	/// MethodOne spends the polled balance on the server and rewards on the spend reply. MethodTwo
	/// rewards the growth of the balance over the saved lifetime total without spending.
	/// MethodThree rewards from earned-currency events only.
	/// </summary>
	public enum Method
	{
		MethodOne = 0,
		MethodTwo,
		MethodThree
	}
	
	#endregion

	#region Constants

	private const string TAPJOY_HEARTBEAT_COROUTINE_NAME = "tapjoy_heartbeat_coroutine";
	private const string TAPJOY_CONNECTION_COROUTINE_NAME = "connect_to_tapjoy_coroutine";
	private const string LIFETIME_TAPJOY_POINTS_SAVE_KEY = "TapjoyAdapter::LifeTimeTapjoyPoints";
	private const string LIFETIME_TAPJOY_POINTS_AWARDED_SAVE_KEY = "TapjoyAdapter::LifeTimeTapjoyPointsAwarded";

	private const string OFFERWALL_PLACEMENT = "offer_wall";

	/// <summary>
	/// Pause inserted into the heartbeat after a spend request, before the balance is polled again.
	/// </summary>
	private const float SPEND_POINT_TIMEOUT = 10.0f;
	/// <summary>
	/// Delay before each connect attempt until the first connection succeeds, including the very
	/// first attempt.
	/// </summary>
	private const float CONNECTION_TIMEOUT = 10.0f;
	
	#endregion

	#region Static Properties

	private static Method s_reward_method = Method.MethodOne;
	public static event System.Action<int> OnTapjoyPointsAwardedEvent;
	
	#endregion
	
	#region Serialized Properties

	/// <summary>
	/// Poll intervals in seconds; the sequence restarts from the first entry after each offer wall
	/// show and then stays on the last entry.
	/// </summary>
	[SerializeField]
	private float[] m_get_tap_points_heartbeat_seconds = new float[] { 1f, 2f, 4f, 8f, 10f, 15f };
	/// <summary>
	/// With the default list, the delayed-reward warning goes out on the fifth poll after a show,
	/// after waits of 1, 2, 4 and 8 seconds (15 seconds).
	/// </summary>
	[SerializeField]
	private int m_heartbeat_warn_index = 4;
	
	#endregion

	#region Instance Fields
	
	private bool m_connected_to_tapjoy_once = false;
	/// <summary>
	/// Prevents overlapping balance requests; either balance reply listener clears it.
	/// </summary>
	private bool m_loading_tap_points = false;
	/// <summary>
	/// Set by a MethodOne spend so the heartbeat waits SPEND_POINT_TIMEOUT before its next poll.
	/// </summary>
	private bool m_spending_points = false;
	private GameObject m_ad_system_object = null;
	/// <summary>
	/// Starts at the last interval, so before any show the balance is polled every 15 seconds with
	/// the default list.
	/// </summary>
	private int m_heartbeat_index = 5;
	/// <summary>
	/// Sum of the waits since the last show, reported as the time-to-reward metric.
	/// </summary>
	private float m_heartbeat_elapsed = 0;
	private TJPlacement m_offerwall_placement = null;
	/// <summary>
	/// Under MethodOne this holds the points sent for spending until the spend reply resets it to
	/// the remaining balance; under MethodTwo it is the balance already rewarded.
	/// </summary>
	private int m_lifetime_tapjoy_points = 0;
	/// <summary>
	/// The save keys stay null until the advertiser ID is known, so until then the totals live only
	/// in memory.
	/// </summary>
	private string m_lifetime_tapjoy_points_save_key = null;
	private int m_lifetime_tapjoy_points_awarded = 0;
	private string m_lifetime_tapjoy_points_awarded_save_key = null;
	
	#endregion

	#region IIncentivized members
	
	void IIncentivized.show(string placement_alias)
	{
		// Restarting the interval sequence makes polling fast right after the wall opens; the
		// change takes effect once the coroutine's current wait ends.
		this.m_heartbeat_index = 0;
		this.m_heartbeat_elapsed = 0;
		
		if (Tapjoy.IsConnected)
		{
			// Needs the placement that create_placement made on connect. If content is not ready,
			// a one-shot listener shows it when it arrives. Without a connection the call does
			// nothing.
			if (this.m_offerwall_placement.IsContentReady())
			{
				this.m_offerwall_placement.ShowContent();
			}
			else
			{
				TJPlacement.OnContentReady += this.on_placement_content_ready_listener;
			}
		}
		else
		{
		}
	}
	
	void IIncentivized.cache(string placement_alias)
	{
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
	
	#region TapjoyAdapter public members
	
	private int LifeTimeTapjoyPoints
	{
		get { return this.m_lifetime_tapjoy_points; }
		// Setting the total also writes it to PlayerPrefs, but only once the save key exists.
		set
		{
			this.m_lifetime_tapjoy_points = value;

			if (!string.IsNullOrEmpty(this.m_lifetime_tapjoy_points_save_key))
			{
				PlayerPrefs.SetInt(this.m_lifetime_tapjoy_points_save_key, this.m_lifetime_tapjoy_points);
			}
		}
	}

	private int LifeTimeTapjoyPointsAwarded
	{
		get { return this.m_lifetime_tapjoy_points_awarded; }
		set
		{
			this.m_lifetime_tapjoy_points_awarded = value;
		
			if (!string.IsNullOrEmpty(this.m_lifetime_tapjoy_points_awarded_save_key))
			{
				PlayerPrefs.SetInt(m_lifetime_tapjoy_points_awarded_save_key, this.m_lifetime_tapjoy_points_awarded);
			}
		}
	}
	
	public static Method RewardMethod
	{
		get { return s_reward_method; }
		set { s_reward_method = value; }
	}

	public static bool IsViewShowing
	{
		get; private set;
	}
	
	public static void action_complete(string action_id)
	{
		if (Tapjoy.IsConnected)
		{
			Tapjoy.ActionComplete(action_id);
		}
	}

	public static void on_level_change(int level)
	{
		if (Tapjoy.IsConnected)
		{
			Tapjoy.SetUserLevel(level);
		}
	}
	
	#endregion

	#region AdWrapperBase overrides
	
	public override string get_identity()
	{
		return "Tapjoy";
	}
	
	public override void initialize(string callback_handler)
	{
		this.m_ad_system_object = GameObject.Find(callback_handler);
		
		// When Tapjoy is already connected, the success path runs at once; otherwise the connect
		// coroutine starts and the listeners wait for its result.
		if (!Tapjoy.IsConnected)
		{
			Tapjoy.OnConnectSuccess += this.on_connect_success_listener;
			Tapjoy.OnConnectFailure += this.on_connect_failure_listener;
			CoroutineManager.Instance.start_coroutine(this, TAPJOY_CONNECTION_COROUTINE_NAME, connect_to_tapjoy_coroutine());
		}
		else
		{
			this.on_connect_success_listener();
		}

		if (Debug.isDebugBuild)
		{
			Tapjoy.SetDebugEnabled(true);
		}
		
		Tapjoy.OnEarnedCurrency += this.on_tap_points_earned_listener;
		Tapjoy.OnGetCurrencyBalanceResponse += this.get_tap_points_succeeded_listener;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += this.get_tap_points_failed_listener;
		Tapjoy.OnSpendCurrencyResponseFailure += this.spend_tap_points_failed_listener;
		Tapjoy.OnSpendCurrencyResponse += this.spend_tap_points_succeeded_listener;
		
		TJPlacement.OnContentShow += this.view_opened_listener;
		TJPlacement.OnContentDismiss += this.view_closed_listener;
		
		TJPlacement.OnPurchaseRequest += this.on_purchase_request_listener;
		TJPlacement.OnRewardRequest += this.on_reward_request_listener;

		// Loads the totals now if the keys exist, or else waits for the advertiser ID.
		this.load_lifetime_total();
	}

	private IEnumerator connect_to_tapjoy_coroutine()
	{
		// The flag stays false until the first success, so the first attempt and every retry wait
		// CONNECTION_TIMEOUT before calling Connect.
		if (!this.m_connected_to_tapjoy_once)
		{
			yield return new WaitForSeconds(CONNECTION_TIMEOUT);
		}

		Tapjoy.Connect();
	}
	
	public void on_connect_success_listener()
	{
		this.m_connected_to_tapjoy_once = true;
		
		// Removing the connection listeners keeps later connect events from creating the placement
		// again or starting a second heartbeat.
		Tapjoy.OnConnectSuccess -= this.on_connect_success_listener;
		Tapjoy.OnConnectFailure -= this.on_connect_failure_listener;
		this.create_placement();
		CoroutineManager.Instance.start_coroutine(this, TAPJOY_HEARTBEAT_COROUTINE_NAME, get_tap_points_coroutine());
	}
	
	public void on_connect_failure_listener()
	{
		// Retries until the first success; after that, failures are ignored.
		if (!this.m_connected_to_tapjoy_once)
		{
			CoroutineManager.Instance.start_coroutine(this, TAPJOY_CONNECTION_COROUTINE_NAME, connect_to_tapjoy_coroutine());
		}
	}

	private void create_placement()
	{
		this.m_offerwall_placement = TJPlacement.CreatePlacement(OFFERWALL_PLACEMENT);
		// Both request listeners remove themselves on either outcome, so only this first
		// RequestContent is tracked; later requests from view_closed_listener are not.
		TJPlacement.OnRequestFailure += this.on_placement_request_failure_listener;
		TJPlacement.OnRequestSuccess += this.on_placement_request_success_listener;
		this.m_offerwall_placement.RequestContent();		
	}
	
	public void on_placement_request_failure_listener(TJPlacement placement, string error)
	{
		// Tracks the failure with the placement name, then tells the callback object the offer
		// wall is unavailable.
		Metrics.track_event(new MetricEventData(
			"TapjoyFailedToLoadPlacement", "Monetization", "Offerwall", null, placement.GetName()), MetricsLevel.Debug);
		
		TJPlacement.OnRequestFailure -= this.on_placement_request_failure_listener;
		TJPlacement.OnRequestSuccess -= this.on_placement_request_success_listener;
		this.offer_wall_failed_to_load_listener();
	}
	
	public void on_placement_request_success_listener(TJPlacement placement)
	{	
		TJPlacement.OnRequestFailure -= this.on_placement_request_failure_listener;
		TJPlacement.OnRequestSuccess -= this.on_placement_request_success_listener;
	}
	
	public void on_purchase_request_listener(TJPlacement placement, TJActionRequest request, string productId)
	{
	}
	
	public void on_reward_request_listener(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
	{
	}
	
	public override void shutdown()
	{
		TJPlacement.OnContentShow -= this.view_opened_listener;
		TJPlacement.OnContentDismiss -= this.view_closed_listener;

		Tapjoy.OnEarnedCurrency -= this.on_tap_points_earned_listener;
		Tapjoy.OnGetCurrencyBalanceResponse -= this.get_tap_points_succeeded_listener;
		Tapjoy.OnSpendCurrencyResponseFailure -= this.spend_tap_points_failed_listener;
		Tapjoy.OnSpendCurrencyResponse -= this.spend_tap_points_succeeded_listener;
		
		CoroutineManager.Instance.stop_coroutine(this, TAPJOY_HEARTBEAT_COROUTINE_NAME);
		CoroutineManager.Instance.stop_coroutine(this, TAPJOY_CONNECTION_COROUTINE_NAME);
	}

	private void load_lifetime_total()
	{
		if (string.IsNullOrEmpty(this.m_lifetime_tapjoy_points_save_key))
		{
			DeviceUtilities.OnAdvertiserIDObtained -= this.on_advertiser_id_obtained_listener;
			DeviceUtilities.OnAdvertiserIDObtained += this.on_advertiser_id_obtained_listener;
		}
		else
		{
			// Stored values replace the in-memory totals, including any change made before the key
			// existed.
			if (PlayerPrefs.HasKey(this.m_lifetime_tapjoy_points_save_key))
			{
				this.m_lifetime_tapjoy_points = PlayerPrefs.GetInt(this.m_lifetime_tapjoy_points_save_key);
			}

			if (PlayerPrefs.HasKey(this.m_lifetime_tapjoy_points_awarded_save_key))
			{
				this.m_lifetime_tapjoy_points_awarded = PlayerPrefs.GetInt(this.m_lifetime_tapjoy_points_awarded_save_key);
			}
		}
	}

	private void on_advertiser_id_obtained_listener(string id)
	{
		DeviceUtilities.OnAdvertiserIDObtained -= this.on_advertiser_id_obtained_listener;

		// Keys are made per advertiser ID: each constant is followed by two colons and the ID.
		this.m_lifetime_tapjoy_points_save_key = string.Format("{0}::{1}", LIFETIME_TAPJOY_POINTS_SAVE_KEY, id);
		this.m_lifetime_tapjoy_points_awarded_save_key = string.Format("{0}::{1}", LIFETIME_TAPJOY_POINTS_AWARDED_SAVE_KEY, id);

		// On this second call the keys are set, so the saved totals are loaded.
		this.load_lifetime_total();
	}
	
	public override void enable_test_mode()
	{
	}
	
	public override void create_platform_interstitial(Hashtable value_table)
	{		
	}
	
	/// <summary>
	/// The alias is read from GC_PLACEMENT_ALIAS and passed on, but show always uses the offer wall
	/// placement.
	/// </summary>
	public override void create_platform_incentivized(Hashtable value_table)
	{
		(this as IIncentivized).show(value_table["GC_PLACEMENT_ALIAS"] as string);
	}
	
	public override void create_platform_banner(Hashtable value_table)
	{
	}
	
	#endregion
	
	#region Tapjoy event listeners
	
	public void on_placement_content_ready_listener(TJPlacement placement)
	{
		// Removes itself before showing, so later content-ready events do not reopen the wall.
		TJPlacement.OnContentReady -= this.on_placement_content_ready_listener;
		this.m_offerwall_placement.ShowContent();
	}
	
	private void send_get_tap_points_request()
	{
		if (!this.m_loading_tap_points)
		{
			this.m_loading_tap_points = true;
			
			Tapjoy.GetCurrencyBalance();				
		}
	}
	
	private IEnumerator get_tap_points_coroutine()
	{
		// Each pass may pause after a spend, polls the balance, moves the interval index forward
		// until it reaches the last entry, warns at the warn index, and then waits. After a show
		// resets the index to 0, the default waits are 1, 2, 4, 8 and 10 seconds, then 15 seconds
		// repeatedly.
		while (true)
		{		
			if (this.m_spending_points)
			{
				// The flag is cleared before the wait, so one spend causes only one pause.
				this.m_spending_points = false;
				
				yield return new WaitForSeconds(SPEND_POINT_TIMEOUT);
			}
			
			this.send_get_tap_points_request();
			
			// The wait uses the index read before the increment, so index 0 gives a 1 second wait.
			int current_index = this.m_heartbeat_index;
			if (this.m_heartbeat_index < (this.m_get_tap_points_heartbeat_seconds.Length - 1))
			{
				++this.m_heartbeat_index;
			}
			
			if (current_index == this.m_heartbeat_warn_index)
			{
				this.m_ad_system_object.SendMessage("incentivized_delayed_listener", this.get_identity());
			}
			
			this.m_heartbeat_elapsed += this.m_get_tap_points_heartbeat_seconds[current_index];
			
			yield return new WaitForSeconds(this.m_get_tap_points_heartbeat_seconds[current_index]);
		}
	}
	
	private void offer_wall_failed_to_load_listener()
	{
		// Notify anyone interested in this stuff that the ad is unavailable.
		if (this.m_ad_system_object != null)
		{
			this.m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", this.get_identity());
			this.m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", this.get_identity());
		}
	}
	
	private void view_opened_listener(TJPlacement placement)
	{
		// Notify anyone interested in this stuff that the view is open.
		if (this.m_ad_system_object != null)
		{
			this.m_ad_system_object.SendMessage("incentivized_displayed_listener", this.get_identity());
			this.m_ad_system_object.SendMessage("track_incentivized_displayed_listener", this.get_identity());
		}

		TapjoyAdapter.IsViewShowing = true;
	}
	
	private void view_closed_listener(TJPlacement placement)
	{
		// Polls at once, so rewards earned in the wall are picked up without waiting for the
		// heartbeat.
		this.send_get_tap_points_request();
		
		// Notify anyone interested in this stuff that the ad has been closed.
		if (this.m_ad_system_object != null)
		{
			this.m_ad_system_object.SendMessage("incentivized_dismissed_listener", this.get_identity());
			this.m_ad_system_object.SendMessage("track_incentivized_dismissed_listener", this.get_identity());
		}
		
		TapjoyAdapter.IsViewShowing = false;
		// Requests fresh content so the next show can display it right away.
		this.m_offerwall_placement.RequestContent();
	}
	
	private void on_tap_points_earned_listener(string currency_name, int amount)
	{
		if (amount <= 0)
		{
			return;
		}

		// Only MethodThree grants rewards from this event; the other methods pick the points up
		// from the balance poll.
		if (s_reward_method == Method.MethodThree)
		{
			this.reward_points(amount);
		}
	}
	
	private void get_tap_points_succeeded_listener(string currency_name, int balance)
	{			
		this.m_loading_tap_points = false;
		// The busy flag is cleared first, so the heartbeat can poll again even when nothing is
		// spent.
		int points_to_spend = this.get_spendable_points(balance);

		if (points_to_spend == 0)
		{
			return;
		}
		
		this.spend_points(points_to_spend);
	}
	
	private void get_tap_points_failed_listener(string error)
	{
		this.m_loading_tap_points = false;
	}

	private int get_spendable_points(int points)
	{
		// Under MethodTwo with no saved total, the first balance becomes the baseline, so points
		// already held are not awarded again.
		if (s_reward_method == Method.MethodTwo && !PlayerPrefs.HasKey(this.m_lifetime_tapjoy_points_save_key))
		{
			this.LifeTimeTapjoyPoints = points;
		}

		// A zero balance spends nothing; a balance below the lifetime total is tracked as an error
		// but still goes on.
		if (points == 0)
		{
			return 0;
		}
		else if (points < this.LifeTimeTapjoyPoints)
		{
			Metrics.track_event(new MetricEventData("TapjoyLifetimePointError", "Monetization", "Offerwall"), MetricsLevel.Debug);
		}

		// Example: under MethodTwo, with a lifetime total of 120 and a balance of 150, 30 points
		// are spendable; MethodOne and MethodThree return the whole balance. Negative results are
		// clamped to 0.
		if (s_reward_method == Method.MethodTwo)
		{
			points -= this.LifeTimeTapjoyPoints;
		}

		return Mathf.Max(0, points);
	}

	private void spend_points(int points_to_spend)
	{		
		if (points_to_spend <= 0)
		{			
			return;
		}

		// The lifetime total is raised for every method before the switch; under MethodThree
		// nothing else happens here.
		this.LifeTimeTapjoyPoints += points_to_spend;

		switch (s_reward_method)
		{
			case Method.MethodOne:
			{
				// The flag is set before SpendCurrency, so the heartbeat pauses before its next
				// poll.
				this.m_spending_points = true;
				Tapjoy.SpendCurrency(points_to_spend);
				break;
			}
			case Method.MethodTwo:
			{
				this.reward_points(points_to_spend); // Spend points and tell the parent it's been rewarded.
			   	break;
			}
		}
	}
	
	private void reward_points(int points)
	{
		// The awarded total is stored before any listener hears of the reward.
		this.LifeTimeTapjoyPointsAwarded += points;
		
		Dictionary<string, string> table = new Dictionary<string, string>();
		table.Add("GC_PROVIDER_NAME", this.get_identity());
		table.Add("REWARD_AMOUNT", points.ToString());
		
		
		if (this.m_ad_system_object != null)
		{
			// Both messages carry the same JSON with the provider name and the amount; they are
			// skipped when the callback object was not found.
			this.m_ad_system_object.SendMessage("incentivized_reward_granted_listener", table.to_json());
			this.m_ad_system_object.SendMessage("track_incentivized_reward_granted_listener", table.to_json());
		}
		if (OnTapjoyPointsAwardedEvent != null)
		{
			OnTapjoyPointsAwardedEvent(points);
		}
		
		Metrics.track_event(new MetricEventData("TapjoyTimeToReward", "Monetization", "Offerwall", null, this.m_heartbeat_elapsed), MetricsLevel.Debug);
	}
	
	private void spend_tap_points_succeeded_listener(string currency_name, int balance)
	{
		if (this.LifeTimeTapjoyPoints <= 0)
		{
			Metrics.track_event(new MetricEventData("TapjoyErrorOverdrawnSpend", "Monetization", "Offerwall", null, this.m_heartbeat_elapsed), MetricsLevel.Debug);
		}

		// The lifetime total includes the points just sent, so its difference from the balance
		// after the spend is what was actually spent. Example: a total of 50 and a balance of 0
		// rewards 50 and resets the total to 0; a balance of 10 rewards 40 and sets the total to
		// 10.
		int adjusted_points = this.LifeTimeTapjoyPoints - balance;

		if (balance != 0)
		{
			Metrics.track_event(new MetricEventData("TapjoyErrorPartialSpend", "Monetization", "Offerwall", null, balance), MetricsLevel.Debug);
		}

		// When nothing was spent, nothing is rewarded and the total is left unchanged.
		if (adjusted_points <= 0)
		{
			Metrics.track_event(new MetricEventData("TapjoyErrorZeroSpend", "Monetization", "Offerwall"), MetricsLevel.Debug);

			return;
		}

		this.reward_points(adjusted_points);
		this.LifeTimeTapjoyPoints = balance;
	}
	
	/// <summary>
	/// Reports the failed spend to the callback object with the provider name and a fixed message.
	/// </summary>
	public void spend_tap_points_failed_listener(string error)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		table.Add("GC_PROVIDER_NAME", this.get_identity());
		table.Add("REWARD_FAILED_MESSAGE", "Tapjoy failed to spend points");
		
		if (this.m_ad_system_object != null)
		{
			this.m_ad_system_object.SendMessage("incentivized_reward_failed_to_grant_listener", table.to_json());
			this.m_ad_system_object.SendMessage("track_incentivized_reward_failed_to_grant_listener", table.to_json());
		}		
	}
	
	#endregion
}
