/*
 * Shows a won item while the game is paused and offers a rewarded video that doubles it.
 * show_popup pauses the game, flags a popup as open and starts listening for the double-earned
 * event. watch_video_pressed locks the button and requests the ad, and unlocks it again if the ad
 * fails. When the double arrives, a copy of the item becomes a second reward. dismiss_pressed
 * closes and unpauses, then activate_reward resolves the copy, if any, and the original. A saved
 * count of dismissals without doubling grows on each plain close and resets to zero after a
 * double, and can_show stops offering the popup once it reaches the A/B threshold.
 */
using System;
using UnityEngine;

// A popup that shows a mystery box reward and offers to double it by watching a video.
public class MysteryRewardPopup : MonoBehaviour
{
	/// <summary>
	/// Saved count of consecutive closes without doubling; can_show reads it, and activate_reward
	/// and the debug reset write it.
	/// </summary>
	private const string DISMISS_COUNT_KEY = "MysteryBox::DismissWithoutDoubleCount";

	public bool IsShowing { get; private set; }

	[SerializeField]
	private TextMesh m_item_description;

	[SerializeField]
	private GameObject m_watch_video_button_object;

	[SerializeField]
	private UIActionBtn m_watch_video_button;

	[SerializeField]
	private Pulse m_watch_video_button_pulse;

	/// <summary>
	/// The reward passed to show_popup; it is resolved only when the popup is dismissed.
	/// </summary>
	private ItemPaplinko m_current_bonus;

	/// <summary>
	/// Copy of the current reward made when the double is earned; null means no double, and
	/// activate_reward clears it after granting.
	/// </summary>
	private ItemPaplinko m_secondary_bonus;


	/// <summary>
	/// These static events each pass the current reward, raised on display, dismissal, video
	/// request and double grant.
	/// </summary>
	public static event Action<ItemPaplinko> on_mystery_reward_dialog_displayed_event;

	public static event Action<ItemPaplinko> on_mystery_reward_dialog_dismissed_event;

	public static event Action<ItemPaplinko> on_mystery_reward_watch_video_pressed_event;

	public static event Action<ItemPaplinko> on_mystery_reward_double_reward_granted_event;


	/// <summary>
	/// Each check can block: offline, A/B switch off, or the dismiss cap reached. With threshold 3,
	/// a count of 3 returns false and a count of 2 returns true; a threshold of -1 turns the cap
	/// off.
	/// </summary>
	public static bool can_show()
	{
		if (!NetworkStateManager.isConnected)
		{
			return false;
		}

		// Activation A/B variable
		if (!ABVariables.MYSTERY_BOX_VIDEO_DOUBLE_ENABLED.Value)
		{
			return false;
		}

		// Player has currently dismissed this popup too many times
		if (ABVariables.MYSTERY_BOX_DISMISS_THRESHOLD.Value != -1
			&& SaveSystem.GetInt(DISMISS_COUNT_KEY, 0) >= ABVariables.MYSTERY_BOX_DISMISS_THRESHOLD.Value)
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// reward must not be null, since its transform is read below and it is passed to every event.
	/// </summary>
	public void show_popup(ItemPaplinko reward)
	{
		m_current_bonus = reward;

		GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (ui_manager != null)
		{
			ui_manager.set_pop_up_open(true);
		}
		GameBase game = GameBase.get_instance();
		if (game)
		{
			game.pause_game();
		}

		// Keeps the reward's x and y but moves it onto the popup's z plane.
		Vector3 position = m_current_bonus.transform.position;
		position.z = this.gameObject.transform.position.z;
		m_current_bonus.transform.position = position;

		if (m_item_description != null)
		{
			if (string.IsNullOrEmpty(m_current_bonus.get_item_descriptor()))
			{
				m_item_description.text = string.Empty;
			}
			else
			{
				m_item_description.text = "You won 1\n" + m_current_bonus.get_item_descriptor() + "!";
			}
		}

		// Listening lasts only while the popup is open; the handler and dismiss_pressed both
		// remove it.
		IncentiveRewardMysteryBox.on_mystery_box_double_earned_event += on_mystery_box_double_earned_listener;

		// Resets the video button to visible, clickable and pulsing, since an earlier double hides
		// it.
		if (m_watch_video_button_object != null)
		{
			m_watch_video_button_object.SetActive(true);
		}
		if (m_watch_video_button != null)
		{
			m_watch_video_button.controlIsEnabled = true;
		}
		if (m_watch_video_button_pulse != null)
		{
			m_watch_video_button_pulse.enable();
		}

		// Activate the popup
		IsShowing = true;
		this.gameObject.SetActive(true);

		if (on_mystery_reward_dialog_displayed_event != null)
		{
			on_mystery_reward_dialog_displayed_event.Invoke(m_current_bonus);
		}
	}

	public void watch_video_pressed()
	{
		if (m_watch_video_button != null)
		{
			m_watch_video_button.controlIsEnabled = false;
		}
		if (m_watch_video_button_pulse != null)
		{
			m_watch_video_button_pulse.disable();
		}

		// Subscribes before the request so a failure raised from within it is still handled; the
		// handler removes itself.
		AdSystem.OnIncentivizedFailedEvent += video_failed_to_load;
		IncentivizedManager.show_incentivized(IncentivizedManager.IncentivizedPlacements.MysteryBoxDouble);

		if (on_mystery_reward_watch_video_pressed_event != null)
		{
			on_mystery_reward_watch_video_pressed_event.Invoke(m_current_bonus);
		}
	}

	/// <summary>
	/// Lets the player try the video again after an ad failure.
	/// </summary>
	private void video_failed_to_load()
	{
		AdSystem.OnIncentivizedFailedEvent -= video_failed_to_load;

		if (m_watch_video_button != null)
		{
			m_watch_video_button.controlIsEnabled = true;
		}
		if (m_watch_video_button_pulse != null)
		{
			m_watch_video_button_pulse.enable();
		}
	}

	/// <summary>
	/// Raises the dismissed event before closing, and grants rewards only after the game is
	/// unpaused.
	/// </summary>
	public void dismiss_pressed()
	{
		if (on_mystery_reward_dialog_dismissed_event != null)
		{
			on_mystery_reward_dialog_dismissed_event.Invoke(m_current_bonus);
		}

		IncentiveRewardMysteryBox.on_mystery_box_double_earned_event -= on_mystery_box_double_earned_listener;

		// Deactivate the popup
		IsShowing = false;
		this.gameObject.SetActive(false);
		GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (ui_manager != null)
		{
			ui_manager.set_pop_up_open(false);
		}
		GameBase game = GameBase.get_instance();
		if (game)
		{
			game.unpause_game();
		}

		activate_reward();
	}


	/// <summary>
	/// Unsubscribes first so one showing grants at most one double, hides the video button, then
	/// copies the reward into the same parent, local position and scale, with the same destruction
	/// behavior.
	/// </summary>
	private void on_mystery_box_double_earned_listener()
	{
		IncentiveRewardMysteryBox.on_mystery_box_double_earned_event -= on_mystery_box_double_earned_listener;

		if (m_watch_video_button_object != null)
		{
			m_watch_video_button_object.SetActive(false);
		}
		if (m_watch_video_button != null)
		{
			m_watch_video_button.controlIsEnabled = true;
		}
		if (m_watch_video_button_pulse != null)
		{
			m_watch_video_button_pulse.enable();
		}

		m_secondary_bonus = (ItemPaplinko)ItemPaplinko.Instantiate(m_current_bonus);
		m_secondary_bonus.set_destruction_behavior(m_current_bonus.get_destruction_behavior());
		m_secondary_bonus.transform.parent = m_current_bonus.transform.parent;
		m_secondary_bonus.transform.localPosition = m_current_bonus.transform.localPosition;
		m_secondary_bonus.transform.localScale = m_current_bonus.transform.localScale;

		if (m_item_description != null)
		{
			if (m_current_bonus.get_item_descriptor() == string.Empty)
			{
				m_item_description.text = string.Empty;
			}
			else
			{
				// For example, the descriptor "Coin" yields "You won 2\nCoins!".
				m_item_description.text = "You won 2\n" + m_current_bonus.get_item_descriptor() + "s!";
			}
		}

		if (on_mystery_reward_double_reward_granted_event != null)
		{
			on_mystery_reward_double_reward_granted_event.Invoke(m_current_bonus);
		}
	}

	/// <summary>
	/// A copy present means the player doubled: it is resolved and the count resets to 0; otherwise
	/// the count rises, for example from 2 to 3. The original is resolved in both cases.
	/// </summary>
	private void activate_reward()
	{
		if (m_current_bonus == null)
		{
			return;
		}

		int dismiss_count = SaveSystem.GetInt(DISMISS_COUNT_KEY, 0);
		if (m_secondary_bonus != null)
		{
			handle_bonus(m_secondary_bonus);
			m_secondary_bonus = null;
			dismiss_count = 0;
		}
		else
		{
			dismiss_count += 1;
		}
		SaveSystem.SetInt(DISMISS_COUNT_KEY, dismiss_count);
		handle_bonus(m_current_bonus);
	}

	private void handle_bonus(ItemPaplinko bonus)
	{
		if (bonus == null)
		{
			return;
		}

		ItemBase.DestroyBehavior original_behavior = bonus.get_destruction_behavior();
		// Destruction is held off while resolving so the object survives resolve_object; it is
		// destroyed here only if it has no destination and was set to DESTROY_ON_COLLECTION.
		bonus.set_destruction_behavior(ItemBase.DestroyBehavior.DO_NOTHING);
		bonus.resolve_object(false);
		if (!bonus.has_destination() && original_behavior == ItemBase.DestroyBehavior.DESTROY_ON_COLLECTION)
		{
			Destroy(bonus.gameObject);
		}
	}


	/// <summary>
	/// Only acts in debug builds; zeroing the count lifts the dismiss cap in can_show.
	/// </summary>
	public static void debug_reset_mystery_box_dismiss_cap()
	{
		if (!Debug.isDebugBuild)
		{
			return;
		}
		SaveSystem.SetInt(DISMISS_COUNT_KEY, 0);
	}
}
