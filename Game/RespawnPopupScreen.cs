/*
 * Opens a pause popup when the player runs out of consumables, and offers free consumables, the
 * shop, a like-us reward or waiting for regeneration. init wires the buttons and subscribes to the
 * player's last-consumable-used event. That handler subscribes once to the spawner's collected
 * event, and last_consumable_collected then opens the popup, or first shows one interstitial whose
 * failed or dismissed callbacks re-enter it. dismiss_respawn_popup undoes the pause and UI flags
 * and drops the subscription. The lowercase update must be called by its owner to refresh the
 * countdown.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(TextMesh))]

/// <summary>
/// This class acts as a hybrid of two pages, shop and main.
/// It is used when the ball catcher doesn't get any consumables,
/// and it allows the user to spawn more when clicking on likeUs
/// or buying more consumables. It also allows the option to
/// respawn the consumable if it is close enough to the next
/// consumable regeneration.
/// </summary>
public class RespawnPopupScreen : MonoBehaviour
{
    private const int CONSUMABLE_TOLERANCE = 5;

    [SerializeField]
    private UIPanelManager m_main_panel_manager;

    [SerializeField]
    private ShopScreen m_shop_screen;

    [SerializeField]
    private ShopItemBase m_cheapest_buy_grabs_button;

    [SerializeField]
    private UIButton m_free_consumables_button;

    [SerializeField]
    private UIButton m_go_to_shop_button;

    [SerializeField]
    private UIButton m_like_us_button;

    [SerializeField]
    private TextMesh m_respawn_timer;

    [SerializeField]
    private PackedSprite m_star_sprite;

    [SerializeField]
    private string m_shop_panel_name = "ShopPanel";

    [SerializeField]
    private string m_consumables_sub_panel_name = "Ball_Panel";

    [SerializeField]
    private string m_IAP_sub_panel_name = "IAP_Panel";

    private SpawnerPaplinko m_spawner;
    private GamePaplinko m_game;
    private Player m_player;

    /// <summary>
    /// The consumable timer must exceed this many seconds before the popup opens.
    /// </summary>
    [SerializeField]
    private float m_wait_threshold = 15f;

    /// <summary>
    /// When false, the buy button opens the IAP sub panel only if the player can't afford the
    /// cheapest item.
    /// </summary>
    [SerializeField]
    private bool m_buy_button_always_goes_to_iap = true;

    /// <summary>
    /// Allows one interstitial per component lifetime, and is cleared again only by
    /// interstitial_failed.
    /// </summary>
    private bool m_has_shown_interstitial_this_session = false;

    [SerializeField]
    private float m_sound_delay_amount = 1f;

    /// <summary>
    /// Tracks whether last_consumable_collected is subscribed on the spawner, so it is added once
    /// and removed only if present.
    /// </summary>
    private bool m_already_registered_delegate = false;


	/// <summary>
	/// Each missing reference from spawner to star sprite logs a warning and returns before any
	/// delegate is registered and before the popup is hidden.
	/// </summary>
	public void init(SpawnerPaplinko spawner, GamePaplinko game, Player player)
	{
        m_spawner = spawner;
        if ( m_spawner == null )
        {
            Debug.LogWarning("Spawner not hooked up");
            return;
        }

        m_game = game;
        if (m_game == null)
        {
            Debug.LogWarning("Game not hooked up");
            return;
        }

        if ( m_main_panel_manager == null )
        {
            Debug.LogWarning("Main Panel Manager not hooked up on Respawn Popup");
            return;
        }

        if ( m_respawn_timer == null )
        {
            Debug.LogWarning("No Text mesh included in children");
            return;
        }

        if ( m_star_sprite == null )
        {
            Debug.LogWarning("No Star Sprite hooked up to RespawnPopupScreen");
            return;
        }

        if (m_free_consumables_button)
        {
            m_free_consumables_button.AddInputDelegate(free_button_delegate);
        }
        // The shop delegate needs the cheapest item, because shop_button_delegate reads its cost.
        if (m_go_to_shop_button && m_cheapest_buy_grabs_button)
        {
            m_go_to_shop_button.AddInputDelegate(shop_button_delegate);
        }
        if ( player != null )
        {
            m_player = player;
            m_player.register_m_last_consumable_used_delegate(last_consumable_used);
        }
        // A saved like-us flag hides the like button and its renderers from the start.
        if (SaveSystem.GetBool("has_liked_us_facebook", false))
        {
            m_like_us_button.Hide(true);
            UnityHelper.set_renderer_recursively(m_like_us_button.transform, false);
        }
        
        gameObject.SetActiveRecursively(false);
	}

    private void last_consumable_used()
    {
        if (m_spawner && !m_already_registered_delegate)
        {
            m_already_registered_delegate = true;
            m_spawner.register_delegate_consumable_collected(last_consumable_collected);
        }
    }

    private void last_consumable_collected()
    {
        // For example, spawner 1, player 0 and timer 20 against a threshold of 15 opens the popup;
        // a timer of 10 leaves it closed and keeps the subscription for the next collection.
        if (m_game && m_spawner && m_player && m_spawner.get_current_consumables() <= 1 &&
            m_player.get_current_consumable_count() < 1 && m_game.get_consumable_timer() > m_wait_threshold)
        {
            // After at least one run, the first qualifying collection shows an interstitial and
            // returns, and the popup opens later from its callbacks; without a plugin manager it
            // falls through to the popup.
            if ( m_game.get_number_of_runs() > 0 && !m_has_shown_interstitial_this_session )
            {
                PluginManager plugin_manager = PluginManager.get_instance();
                if (plugin_manager != null)
                {
                    plugin_manager.show_interstitial(interstitial_successful, interstitial_failed, interstitial_dismissed);
                    m_has_shown_interstitial_this_session = true;
                    return;
                }
            }

            GameUIManagerPaplinko game_Ui = GameUIManagerPaplinko.get_instance_paplinko();
            if (game_Ui)
            {
                game_Ui.close_pop_ups();
                game_Ui.set_consider_main_panel_active(false);
                game_Ui.set_pop_up_open(true);
            }
            this.gameObject.SetActiveRecursively(true);

            GameBase curr = GameBase.get_instance();
            if (curr)
            {
                curr.pause_game();
            }
            StartCoroutine(wait_to_play_sound());
            m_star_sprite.PlayAnim(0);

            // After this, the next last_consumable_used event must subscribe again before the
            // popup can reopen.
            m_spawner.unregister_delegate_consumable_collected(last_consumable_collected);
            m_already_registered_delegate = false;
       }
    }

    void interstitial_successful()
    {
        MetricsManager.log_event("Monetize::InterstitialDisplayed");
    }

    void interstitial_failed()
    {
        // The flag is still set during this call, so it can't show a second interstitial; clearing
        // it afterwards lets a later cycle try again.
        last_consumable_collected();
        m_has_shown_interstitial_this_session = false;
    }

    void interstitial_dismissed()
    {
        last_consumable_collected();
    }

    IEnumerator wait_to_play_sound()
    {
        yield return new WaitForSeconds(m_sound_delay_amount);
        // Skips the sound if the popup was dismissed during the delay.
        if (gameObject.active)
        {
            SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_NO_CONSUMABLES_POPUP);
        }
    }

    /// <summary>
    /// Dismisses this screen and sends them back to the ball catcher page
    /// </summary>
    public void dismiss_respawn_popup()
    {
        // Unpauses the shared game instance paused on opening, and m_game as well.
        this.gameObject.SetActiveRecursively(false);

        GameBase curr = GameBase.get_instance();

        if (curr)
        {
            curr.unpause_game();
        }

        if (m_game)
        {
            m_game.unpause_game();
        }

        GameUIManager ui_manager = GameUIManager.get_instance();
        if ( ui_manager )
        {
            ui_manager.set_consider_main_panel_active(true);
            ui_manager.set_pop_up_open(false);
        }

        // The popup-opening path has already unsubscribed, so this only runs when the popup is
        // dismissed before it opened.
        if ( m_already_registered_delegate )
        {
            m_spawner.unregister_delegate_consumable_collected(last_consumable_collected);
            m_already_registered_delegate = false;
        }
    }

    /// <summary>
    /// Gets rid of any popups that might have been created and causes PluginManager
    /// to show free consumables
    /// </summary>
    public void free_button_delegate( ref POINTER_INFO ptr )
    {
        // On a tap, the popup stays open when display_no_internet_connection_message returns true;
        // otherwise it closes even without a plugin manager.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GameUIManager ui_manager = GameUIManager.get_instance();            
            if (ui_manager != null && !ui_manager.display_no_internet_connection_message())
            {
                PluginManager plugin_manager = PluginManager.get_instance();
                if (plugin_manager != null)
                {
                    plugin_manager.show_free_consumables();
                }
                dismiss_respawn_popup();
            }
        }
    }

    public void shop_button_delegate( ref POINTER_INFO ptr )
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            MetricsManager.log_event_with_parameters("UI::BuyButtonPressed", "Type", "OhNoScreen");
        
            Player curr = Player.get_instance();

            m_main_panel_manager.BringIn(m_shop_panel_name);

            // With the flag false, a balance of 40 against a cost of 50 opens the IAP sub panel
            // and 60 opens the consumables one; with no Player instance it opens the consumables
            // one.
            if ( m_buy_button_always_goes_to_iap || (curr && curr.get_current_bonus_currency() < m_cheapest_buy_grabs_button.get_currency_cost()) )
            {
                m_shop_screen.bring_in_sub_panel(m_IAP_sub_panel_name);
            }
            else
            {
                m_shop_screen.bring_in_sub_panel(m_consumables_sub_panel_name);
            }
            dismiss_respawn_popup();
        }
    }

    /// <summary>
    /// Sends a log event, gives the player 20 consumables, hides the button,
    /// and goes to the facebook page.
    /// </summary>
	public void like_us_button()
	{
        GameUIManager ui_manager = GameUIManager.get_instance();
        if (ui_manager != null && !ui_manager.display_no_internet_connection_message())
        {
            Player player = Player.get_instance();
            if (player != null)
            {
                // The 20 consumables are granted only when a Player instance exists; the save flag
                // and hiding below run either way.
                player.increment_current_consumable(20, false, true);
                MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "LikeButton", 20);
            }
            SaveSystem.SetBool("has_liked_us_facebook", true);
            m_like_us_button.Hide(true);
            UnityHelper.set_renderer_recursively(m_like_us_button.transform, false);

            Application.OpenURL("http://www.facebook.com/pages/Sample-Studio/100000000000000");
        }
	}

	/// <summary>
	/// Lowercase, so Unity never calls it by itself; its owner must call it each frame.
	/// </summary>
	public void update()
	{
        if (this.gameObject.active && m_game)
        {
            if (m_game.get_spawnable_consumables() > 0)
            {
                SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_CONSUMABLE_REGENERATED);
                dismiss_respawn_popup();
            }
            else
            {
                // The countdown shows as 0: plus rounded seconds, so 7.6 becomes 0:08.
                m_respawn_timer.text = "0:" + Mathf.RoundToInt(m_game.get_consumable_timer()).ToString("00");
            }
        }
	}
}
