/*
 * Turns reward notifications from the Tapjoy offer wall and from the ad system into player balls,
 * then shows a popup that travels to the consumables display and logs a metric for each
 * completion. Start subscribes both listeners and OnDestroy removes them, so rewards are handled
 * only while this component exists. Each grant goes through give_reward, which adds the balls,
 * shows the popup and raises the static reward event. Static events also let other code suppress
 * game input while a Tapjoy view is open.
 */
using System;
using TapjoyUnity;
using UnityEngine;

public class IncentivizedManager : MonoBehaviour 
{
    /// <summary>
    /// Public wrapper over the reward event so callers can subscribe and unsubscribe.
    /// </summary>
    public static event Action<int> VideoRewardEvent
    {
        add
        {
            s_video_reward_event += value;
        }
        remove
        {
            s_video_reward_event -= value;
        }
    }

    /// <summary>
    /// Same wrapper pattern as VideoRewardEvent, over the input-suppression event; handlers receive
    /// true when a Tapjoy view opens and false when it closes.
    /// </summary>
    public static event Action<bool> SupressInputOfferWal
    {
        add
        {
            s_supress_input_offer_wall += value;
        }
        remove
        {
            s_supress_input_offer_wall -= value;
        }
    }

    public static class IncentivizedPlacements
    {
        public const string MysteryBoxDouble = "mystery_box_double";
    }

    private const int VIDEO_AD_REWARD = 6;
    /// <summary>
    /// Used both as the default value of show_incentivized's parameter and as the placement it
    /// actually shows.
    /// </summary>
    private const string DEFAULT_INCENTIVIZED_PLACEMENT = "default_video";

    /// <summary>
    /// Prefab set in the inspector; when it is null, rewards are still granted and announced but no
    /// popup appears.
    /// </summary>
    [SerializeField]
    private GameObject m_popup = null;

    /// <summary>
    /// Subscribes to both reward sources; OnDestroy unsubscribes.
    /// </summary>
    private void Start()
    {
        TapjoyAdapter.OnTapjoyPointsAwardedEvent += tapjoy_offer_wall_reward_listener;
        AdSystem.OnRewardGrantedEvent += video_ad_reward_listener;
    }

    private void OnDestroy()
    {
        TapjoyAdapter.OnTapjoyPointsAwardedEvent -= tapjoy_offer_wall_reward_listener;
        AdSystem.OnRewardGrantedEvent -= video_ad_reward_listener;
    }

    /// <summary>
    /// Tapjoy's point count is used directly as the ball count, so 10 points grants 10 balls; the
    /// metric is logged even for 0 points, which give_reward ignores.
    /// </summary>
    private void tapjoy_offer_wall_reward_listener(int points_available)
    {
        give_reward(points_available);
        Metrics.track_event(new MetricEventData("Offerwall_Completed", "Monetization", "OfferWall", "TapjoyOfferWall", points_available));
    }

    /// <summary>
    /// Any positive amount from the provider grants the fixed VIDEO_AD_REWARD, not the reported
    /// amount; the completion is tracked either way.
    /// </summary>
    private void video_ad_reward_listener(ref RewardGrantedInfo info)
    {
        // A provider reporting 1 or 100 both grant 6 balls; a reported amount of 0 grants nothing.
        if (info.m_reward_amount > 0)
        {
            give_reward(VIDEO_AD_REWARD);
        }
        Metrics.track_event(new MetricEventData("Videoad_Completed", "Monetization", "Reward", info.m_provider_name, info.m_reward_amount));
    }

    /// <summary>
    /// Always shows the default placement; the placement argument is ignored.
    /// </summary>
    static public void show_incentivized(string placement = DEFAULT_INCENTIVIZED_PLACEMENT)
    {
        AdSystem.show_interstitial(DEFAULT_INCENTIVIZED_PLACEMENT);
    }

    /// <summary>
    /// Amounts below 1 grant nothing and raise no event.
    /// </summary>
    private void give_reward(int points_available)
    {
        if (points_available < 1)
        {
            return;
        }

        Player player = Player.get_instance();
        if (player != null)
        {
            // Balls are added before the popup runs, and the display is refreshed only when the
            // popup finishes.
            player.increment_current_consumable(points_available, false, false);

            if (m_popup != null)
            {
                // Instantiate returns an Object, so it is cast; the clone's first child TextMesh
                // shows the granted amount.
                GameObject popup = (GameObject)Instantiate(m_popup);
                if (popup != null)
                {
                    TextMesh popup_text = popup.GetComponentInChildren<TextMesh>();
                    if (popup_text != null)
                    {
                        popup_text.text = points_available.ToString();
                    }

                    // The popup first moves to the back centre of the screen, then to the
                    // consumables area, and pop_up_complete runs when it arrives.
                    GameUIManagerPaplinko game_UI_manager = GameUIManagerPaplinko.get_instance_paplinko();
                    game_UI_manager.make_object_into_popup(popup,
                                                           PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                                                           PopUpDescriptions.DestinationLocations.CENTER_BACK,
                                                           PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                                                           PopUpDescriptions.DestinationLocations.CONSUMABLES,
                                                           null,
                                                           pop_up_complete);
                }
            }
        }

        // Listeners are told of the reward even when no player exists.
        if (s_video_reward_event != null)
        {
            // Receives the amount actually granted, for example 6 after a video.
            s_video_reward_event(points_available);
        }
    }

    /// <summary>
    /// Fetches the player again instead of reusing the earlier reference, so nothing happens if no
    /// player exists when the popup ends.
    /// </summary>
    private void pop_up_complete()
    {
        Player player = Player.get_instance();
        if (player != null)
        {
            player.update_consumable_display();
        }
    }

    /// <summary>
    /// Forwards the action id unchanged to the Tapjoy plugin.
    /// </summary>
    public static void tapjoy_action_complete(string action_id)
    {
        TapjoyPlugin.ActionComplete(action_id);
    }

    /// <summary>
    /// Suppresses game input while a Tapjoy view is open; tapjoy_view_closed restores it.
    /// </summary>
    private void tapjoy_view_opened(TapjoyViewType obj)
    {
        if (s_supress_input_offer_wall != null)
        {
            s_supress_input_offer_wall(true);
        }

        string metrics_text = string.Empty;
        // Maps the view type to a label; any other view type leaves the label empty.
        switch (obj)
        {
            case TapjoyViewType.TapjoyFullScreenAd:
                {
                    metrics_text = "FullScreen";
                }
                break;
            case TapjoyViewType.TapjoywOfferWall:
                {
                    metrics_text = "Offerwall";
                }
                break;
            case TapjoyViewType.TapjoywVideoAd:
                {
                    metrics_text = "VideoAd";
                }
                break;
        }
    }

    /// <summary>
    /// Mirror of tapjoy_view_opened: it raises the suppression event with false so game input is
    /// restored.
    /// </summary>
    private void tapjoy_view_closed(TapjoyViewType obj)
    {
        if (s_supress_input_offer_wall != null)
        {
            s_supress_input_offer_wall(false);
        }

        string metrics_text = string.Empty;
        switch (obj)
        {
            case TapjoyViewType.TapjoyFullScreenAd:
                {
                    metrics_text = "FullScreen";
                }
                break;
            case TapjoyViewType.TapjoywOfferWall:
                {
                    metrics_text = "Offerwall";
                }
                break;
            case TapjoyViewType.TapjoywVideoAd:
                {
                    metrics_text = "VideoAd";
                }
                break;
        }
    }

    /// <summary>
    /// Backing events for the wrappers above; they are null when nobody has subscribed, which is
    /// why every raise checks for null first.
    /// </summary>
    public static event Action<int> s_video_reward_event;
    public static event Action<bool> s_supress_input_offer_wall;
}
