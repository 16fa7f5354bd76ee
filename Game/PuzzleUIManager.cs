/*
 * Drives the puzzle screen's UI from the state held by PuzzleManager. init wires the tap and swipe
 * handlers, sets up the three popups with a back reference, registers display_puzzle_changed for
 * change events and calls it once to sync the icons. The public lowercase update is not a Unity
 * message, so its owner must call it; it polls the manager and shows or hides sprites, buttons and
 * text to match. Swipes on the background move the displayed puzzle and clear
 * m_should_change_to_current, so a pending delayed return to the current puzzle is cancelled. init
 * must run first, because most methods use m_puzzle_manager without a null check.
 */
using UnityEngine;
using System.Collections;

public class PuzzleUIManager : MonoBehaviour 
{
	// Inspector Properties
	[SerializeField] private string		m_finished_text_mesh_prefix = "Finished x";
	[SerializeField] private UIButton	m_selected_button = null;
	[SerializeField] private PackedSprite		m_current_puzzle_sprite = null;
	[SerializeField] private PackedSprite		m_locked_puzzle_sprite = null;
	[SerializeField] private UIProgressBar	m_progress_bar = null;
	[SerializeField] private UIButton	m_view_button = null;
	[SerializeField] private TextMesh	m_finished_text_mesh = null;
	[SerializeField] private TextMesh	m_puzzle_title_mesh = null;
	[SerializeField] private UIButton	m_background_button = null;
	[SerializeField] private AudioSource m_sound_on_swipe = null;
	/// <summary>
	/// Minimum horizontal distance, in world units, between the press and release hit points for a
	/// drag to count as a swipe.
	/// </summary>
	[SerializeField] private float m_change_puzzle_drag_delta = 1.5f;
	[SerializeField] private PackedSprite m_completed_background = null;
	
	[SerializeField] private GameObject m_reward_parent = null;
	[SerializeField] private GameObject m_puzzle_scene_parent = null;
	[SerializeField] private TextMesh m_puzzle_scene_text_mesh = null;
	[SerializeField] private GameObject m_puzzle_scene_lock = null;
	[SerializeField] private UIButton	m_reset_puzzle_button = null;
	[SerializeField] private HelpPopUp  m_puzzle_help_pop_up = null;
	/// <summary>
	/// Set through set_display_pop_up_screen; while false, close_open_pop_ups does nothing and
	/// returns false.
	/// </summary>
	[SerializeField] private bool		m_displaying_pop_ups = false;
	
	[SerializeField] private PuzzleResetPopup	m_puzzle_reset_popup = null;
	[SerializeField] private PuzzleResetPopup	m_puzzle_complete_popup = null;
	[SerializeField] private PuzzleRewardPopup	m_puzzle_reward_popup = null;
	[SerializeField] private PuzzleMenuScreen	m_puzzle_menu_screen = null;
	
	[SerializeField] private AudioSource		m_popup_button_sound = null;
	[SerializeField] private AudioSource		m_menu_button_sound = null;
	[SerializeField] private AudioSource 		m_menu_button_locked_sound = null;
	/// <summary>
	/// Seconds change_to_current_puzzle_coroutine waits before jumping back to the current puzzle.
	/// </summary>
	[SerializeField] private float m_change_to_current_puzzle_delay = 3.0f;
	
	private PuzzleManager	m_puzzle_manager = null;
	private HelpTipManager  m_help_tip_manager = null;
	private ShopScreen	m_shop_screen = null;
	private PackedSprite m_current_reward_sprite = null;
	private PackedSprite m_current_scene_sprite = null;
	private TextMesh m_progress_bar_text_mesh = null;
	/// <summary>
	/// Copy of the view button's visibility as last set by update; view_button_delegate ignores
	/// taps while it is false.
	/// </summary>
	private bool			m_view_button_enabled = false;	
	/// <summary>
	/// Cleared by swipes, so a coroutine started earlier finds it false and does not override the
	/// user's choice.
	/// </summary>
	private bool 			m_should_change_to_current = true;
	/// <summary>
	/// Last active state given to the selected button, so update calls SetActiveRecursively only
	/// when the wanted state changes.
	/// </summary>
	private bool 			m_selected_button_enabled = true;
	/// <summary>
	/// World hit point of the last PRESS on the background, read when the pointer is released.
	/// </summary>
	private Vector3 m_start_position = Vector3.zero;

	/// <summary>
	/// Stores the collaborators and hooks up input. It must be called before update or any handler
	/// runs.
	/// </summary>
	public void init(GameUIManager game_ui_manager, PuzzleManager puzzle_manager, HelpTipManager help_tip_manager, ShopScreen shop_screen)
	{
		m_puzzle_manager = puzzle_manager;

		if(help_tip_manager)
		{
			m_help_tip_manager = help_tip_manager;
		}
		
		if(shop_screen)
		{
			m_shop_screen = shop_screen;
		}
		if (m_selected_button)
		{
			m_selected_button.SetInputDelegate(selected_button_delegate);
		}
		if(m_view_button)
		{
			m_view_button.SetInputDelegate(view_button_delegate);
		}
		if(m_background_button)
		{
			m_background_button.AddInputDelegate(background_button_delegate);
		}
		
		if(m_puzzle_title_mesh)
		{
			m_puzzle_title_mesh.text = string.Empty;
		}
		
		if(m_progress_bar)
		{		
			// The percentage label is the first TextMesh found under the progress bar.
			m_progress_bar_text_mesh = m_progress_bar.GetComponentInChildren<TextMesh>();
		}
		
		// The popups get this manager so they can call back into it, for example
		// set_display_pop_up_screen.
		if(m_puzzle_reset_popup != null)
		{
			m_puzzle_reset_popup.init(m_puzzle_menu_screen, this);
		}
		if(m_puzzle_complete_popup != null)
		{
			m_puzzle_complete_popup.init(m_puzzle_menu_screen, this);
		}
		if(m_puzzle_reward_popup != null)
		{
			m_puzzle_reward_popup.init(this);
		}
		
		//register for display changing events for switching view icons
		m_puzzle_manager.register_delegate_display_puzzle_changed(display_puzzle_changed);
		// Immediate call so the icons match the puzzle already displayed, not only the next change
		// event.
		display_puzzle_changed();
	}
	
	/// <summary>
	/// Opens the menu panel only once a puzzle piece has been redeemed; otherwise only the locked
	/// sound plays.
	/// </summary>
	private void open_puzzle_menu()
	{
		if(m_puzzle_manager.has_puzzle_piece_been_redeemed())
		{
			if(m_menu_button_sound != null)
			{
				m_menu_button_sound.Play();
			}
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			if(game_ui_manager)
			{
				game_ui_manager.BringIn("PuzzleMenuPanel");
			}
		}
		else
		{
			if(m_menu_button_locked_sound != null)
			{
				m_menu_button_locked_sound.Play();
			}
		}
	}
	
	private void open_puzzle()
	{
		if(m_puzzle_manager.has_puzzle_piece_been_redeemed())
		{
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			if(game_ui_manager)
			{
				game_ui_manager.BringIn("PuzzlePanel");
				
				// Hides the selected button but leaves m_selected_button_enabled as it was, so
				// update will not reactivate it until the computed state changes.
				if(m_selected_button)
				{
					m_selected_button.gameObject.SetActiveRecursively(false);
				}
				
				display_puzzle_changed();
			}
			
			//should we bring up the help pop up
			if(m_help_tip_manager && m_help_tip_manager.helptips_enabled())
			{
				// The help popup is created only on the first visit (counter 0), but the counter
				// is raised on every visit while tips are enabled.
				if(m_puzzle_help_pop_up && m_puzzle_manager.get_times_gone_to_help_screen() == 0)
				{
					HelpPopUp help_pop_up = (HelpPopUp) Instantiate(m_puzzle_help_pop_up);
					help_pop_up.init();
				}
				m_puzzle_manager.increment_times_gone_to_help_screen();
			}
		}		
	}
	
	private void close_puzzle_menu()
	{
		close_open_pop_ups();
		
		// When the puzzle is complete, check_selected_puzzle_complete shows the completion popup
		// and the screen stays on this panel instead of returning to MainPanel.
		if(!check_selected_puzzle_complete())
		{
			GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if(game_ui_manager != null)
			{
				game_ui_manager.BringIn("MainPanel");				
			}
		}
	}
	
	private void close_puzzle()
	{
		close_open_pop_ups();
		// Unlike close_puzzle_menu, this also resets the manager's display-puzzle state before the
		// completion check.
		m_puzzle_manager.reset_display_puzzle_variables();
		
		if(!check_selected_puzzle_complete())
		{
			GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if(game_ui_manager != null)
			{
				game_ui_manager.BringIn ("MainPanel");				
			}
		}
	}
	
	/// <summary>
	/// Returns true when the completion ratio reaches 1, even when the popup was not shown because
	/// another popup was already open.
	/// </summary>
	public bool check_selected_puzzle_complete()
	{
		//did we complete a puzzle?
		if(m_puzzle_manager.get_completion_ratio() >= 1.0f)
		{
			if(!is_pop_up_open() && m_puzzle_complete_popup != null)
			{
				Puzzle current_puzzle = m_puzzle_manager.get_current_puzzle();
				m_puzzle_complete_popup.set_scene_icon(current_puzzle.get_scene_icon(), current_puzzle.get_scene_number_text());
				m_puzzle_complete_popup.show_popup();
			}
			return true;
		}
		return false;
	}
	
	public void show_puzzle_reset_popup()
	{
		if(!is_pop_up_open())
		{
			// Shows the reward icon of the puzzle currently displayed, not necessarily the current
			// puzzle.
			m_puzzle_reset_popup.set_reward_icon(m_puzzle_manager.get_display_puzzle_reward_icon());
			m_puzzle_reset_popup.show_popup();
		}
	}
	
	public void show_puzzle_reward_popup()
	{
		if(!is_pop_up_open())
		{
			// A reward popup appears only for a displayed puzzle that has never been completed.
			if(m_puzzle_manager.get_times_display_puzzle_completed() > 0)
			{
				return;
			}
			
			// Chooses the caption from the shop unlock type: background gives "Backboard Reward",
			// consumable gives the ball character caption, and any other type gives "Prizeline
			// Reward".
			if(get_unlock_type_for_reward() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
			{
				m_puzzle_reward_popup.set_description_text("Backboard Reward");
			}
			else if(get_unlock_type_for_reward() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
			{
				m_puzzle_reward_popup.set_description_text("Ball Character\nReward");
			}
			else
			{
				m_puzzle_reward_popup.set_description_text("Prizeline Reward");
			}
			
			m_popup_button_sound.Play();
			
			m_puzzle_reward_popup.set_reward_icon(m_puzzle_manager.get_display_puzzle_reward_icon(), m_puzzle_manager.get_display_puzzle());
			m_puzzle_reward_popup.set_progress(m_puzzle_manager.get_completion_ratio());
			m_puzzle_reward_popup.show_popup();
		}
	}
	
	public UnlockedShopItem.UnlockTypes get_unlock_type_for_reward()
	{
		// The shop screen maps the displayed puzzle's id to the kind of item it unlocks.
		return (m_shop_screen.get_unlock_type(m_puzzle_manager.get_display_puzzle_id()));
	}
	
	public void set_display_pop_up_screen(bool pop_up_showing)
	{
		m_displaying_pop_ups = pop_up_showing;
	}
	
	/// <summary>
	/// True if any of the three popups reports its screen as active; used so that only one popup
	/// shows at a time.
	/// </summary>
	private bool is_pop_up_open()
	{
		if(m_puzzle_reset_popup && m_puzzle_reset_popup.is_screen_active())
		{
			return true;
		}
		if(m_puzzle_complete_popup && m_puzzle_complete_popup.is_screen_active())
		{
			return true;
		}
		if(m_puzzle_reward_popup && m_puzzle_reward_popup.is_screen_active())
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Handles at most one popup per call, checked in the order reset, complete, reward. The
	/// complete popup gets set_previous_selected_puzzle instead of a dismiss. Returns true whenever
	/// the flag is set, even if no popup was active.
	/// </summary>
	public bool close_open_pop_ups()
	{
		bool handled = false;
		if(m_displaying_pop_ups)
		{
			if(m_puzzle_reset_popup.gameObject.active)
			{
				m_puzzle_reset_popup.dismiss_popup();
			}
			else if(m_puzzle_complete_popup.gameObject.active)
			{
				m_puzzle_complete_popup.set_previous_selected_puzzle();
			}
			else if(m_puzzle_reward_popup.gameObject.active)
			{
				m_puzzle_reward_popup.dismiss_popup();
			}
			handled = true;
		}
		return handled;
	}
	
	/// <summary>
	/// Rebuilds the reward icon, the scene icon and the reset button state for the puzzle now
	/// displayed.
	/// </summary>
	public void display_puzzle_changed()
	{
		//load the appropriate reward icon
		if(m_reward_parent != null && m_puzzle_manager.get_display_puzzle_reward_icon() != null)
		{
			// The previous instance is destroyed first so icons do not stack under
			// m_reward_parent.
			if(m_current_reward_sprite != null)
			{
				Destroy(m_current_reward_sprite.gameObject);
			}
			
			m_current_reward_sprite = (PackedSprite) Instantiate(m_puzzle_manager.get_display_puzzle_reward_icon());
			if(m_current_reward_sprite != null)
			{
				m_current_reward_sprite.transform.parent = m_reward_parent.transform;
				// Centred on the parent and offset by -1 on the local z axis.
				m_current_reward_sprite.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
				
				Puzzle current_puzzle = m_puzzle_manager.get_display_puzzle();
				
				// A never-completed puzzle shows a 0.8 scale icon; a completed one uses 0.9 and
				// gets trade-in text.
				if(current_puzzle.get_times_completed_puzzle() <= 0)
				{
					m_current_reward_sprite.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				}
				else
				{
					m_current_reward_sprite.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
					BonusItem bi = m_puzzle_manager.get_display_puzzle().get_completion_bonus();
					
					// The trade-in index is one below the current level and never below 0: level 2
					// gives index 1, while level 0 gives -1, clamped to 0.
					int trade_in_level = m_puzzle_manager.get_display_puzzle().current_trade_in_level() - 1;
					if(trade_in_level < 0)
					{
						trade_in_level = 0;
					}
					
					foreach(Transform child in m_current_reward_sprite.transform)
					{
						TextMesh tm = child.gameObject.GetComponent<TextMesh>();
						// Only child TextMesh components are set, and only with a non-empty
						// string, so the prefab's own text otherwise remains.
						if (tm && bi.get_trade_in_value_string(trade_in_level) != string.Empty)
						{
							tm.text = bi.get_trade_in_value_string(trade_in_level);
						}
					}
					
					// Turns on every renderer under the new icon, undoing any hidden state such as
					// the one hide_reset_and_reward leaves.
					UnityHelper.set_renderer_recursively(m_current_reward_sprite.transform, true);
				}
			}
		}
		
		//load appropriate scene icon
		if(m_puzzle_scene_parent != null && m_puzzle_scene_text_mesh != null)
		{
			// The scene icon shows only while browsing a puzzle other than the current one, and
			// only if it is unfinished; otherwise the icon, number and lock are cleared.
			if(!m_puzzle_manager.is_current_puzzle_selected() && m_puzzle_manager.get_completion_ratio() < 1.0f)
			{
				if(m_puzzle_manager.get_display_puzzle_scene_icon() != null)
				{
					if(m_current_scene_sprite != null)
					{
						Destroy (m_current_scene_sprite.gameObject);
					}
					m_current_scene_sprite = (PackedSprite) Instantiate(m_puzzle_manager.get_display_puzzle_scene_icon());
					if(m_current_scene_sprite != null)
					{
						m_current_scene_sprite.transform.parent = m_puzzle_scene_parent.transform;
						m_current_scene_sprite.transform.localPosition = Vector3.zero;
					}
				
					m_puzzle_scene_text_mesh.gameObject.active = true;
					m_puzzle_scene_text_mesh.text = m_puzzle_manager.get_display_puzzle_scene_number_text();
					// The lock overlay follows the current puzzle's locked state.
					m_puzzle_scene_lock.renderer.enabled = m_puzzle_manager.is_current_puzzle_locked();
				}
			}
			else
			{
				if(m_current_scene_sprite != null)
				{
					Destroy (m_current_scene_sprite.gameObject);
				}
				if(m_puzzle_scene_text_mesh != null)
				{
					m_puzzle_scene_text_mesh.text = string.Empty;
				}
				if(m_puzzle_scene_lock != null)
				{
					m_puzzle_scene_lock.renderer.enabled = false;
				}
			}
		}
		
		if(m_reset_puzzle_button != null)
		{
			// The reset button is visible and usable only once the completion ratio is 1 or more.
			if(m_puzzle_manager.get_completion_ratio() >= 1.0f)
			{
				UnityHelper.set_renderer_recursively(m_reset_puzzle_button.transform, true);
				m_reset_puzzle_button.Hide(false);
				m_reset_puzzle_button.RevertToStatic();
			}
			else
			{
				UnityHelper.set_renderer_recursively(m_reset_puzzle_button.transform, false);
				m_reset_puzzle_button.Hide(true);
				m_reset_puzzle_button.RevertToStatic();
			}
		}
	}
	
	/// <summary>
	/// Hides the reset button and the reward icon's renderers without destroying anything; the next
	/// display_puzzle_changed shows them again.
	/// </summary>
	public void hide_reset_and_reward()
	{
		if(m_reset_puzzle_button != null)
		{
			UnityHelper.set_renderer_recursively(m_reset_puzzle_button.transform, false);
			m_reset_puzzle_button.Hide(true);
			m_reset_puzzle_button.RevertToStatic();
		}
		if(m_current_reward_sprite != null)
		{
			UnityHelper.set_renderer_recursively(m_current_reward_sprite.transform, false);
		}
	}

	/// <summary>
	/// Sets the flag before starting, so only a swipe made during the delay can cancel the return.
	/// Each call starts another coroutine.
	/// </summary>
	public void start_change_to_current_puzzle_coroutine()
	{
		m_should_change_to_current = true;
		StartCoroutine(change_to_current_puzzle_coroutine());
	}
	
	public IEnumerator change_to_current_puzzle_coroutine()
	{
		yield return new WaitForSeconds(m_change_to_current_puzzle_delay);
		// After the delay, moves back to the current puzzle only if no swipe cleared the flag in
		// the meantime.
		if(m_puzzle_manager != null && m_should_change_to_current)
		{
			m_puzzle_manager.goto_current_puzzle();
		}
	}

	/// <summary>
	/// Each block compares the wanted state with what is shown and changes it only when they
	/// differ.
	/// </summary>
	public void update()
	{
		if(m_puzzle_manager && gameObject.active)
		{
			if(m_puzzle_title_mesh 
				&& m_puzzle_title_mesh.gameObject.active)
			{
				m_puzzle_title_mesh.text = m_puzzle_manager.get_display_puzzle_name();
			}
			
			if(m_current_puzzle_sprite 
				&& m_current_puzzle_sprite.gameObject.active
				&& m_current_puzzle_sprite.renderer.enabled != m_puzzle_manager.is_current_puzzle_selected())
			{
				UnityHelper.set_renderer_recursively(m_current_puzzle_sprite.transform, m_puzzle_manager.is_current_puzzle_selected());
			}
			if(m_locked_puzzle_sprite 
				&& m_locked_puzzle_sprite.renderer.enabled != m_puzzle_manager.is_current_puzzle_locked())
			{
				UnityHelper.set_renderer_recursively(m_locked_puzzle_sprite.transform, m_puzzle_manager.is_current_puzzle_locked());
			}
			if(m_selected_button)
			{
				// The selected button is active only when the displayed puzzle is neither the
				// current one nor locked.
				if(m_selected_button_enabled != (!m_puzzle_manager.is_current_puzzle_selected() && !m_puzzle_manager.is_current_puzzle_locked()))
				{
					m_selected_button_enabled = (!m_puzzle_manager.is_current_puzzle_selected() && !m_puzzle_manager.is_current_puzzle_locked());
					m_selected_button.gameObject.SetActiveRecursively(m_selected_button_enabled);
				}
			}
			if(m_view_button 
				&& m_view_button.gameObject.active 
				&& m_view_button.renderer.enabled != m_puzzle_manager.has_display_puzzle_been_completed())
			{
				m_view_button_enabled = m_puzzle_manager.has_display_puzzle_been_completed();
				UnityHelper.set_renderer_recursively(m_view_button.transform, m_puzzle_manager.has_display_puzzle_been_completed());
			}
			if(m_finished_text_mesh 
				&& m_finished_text_mesh.gameObject.active)
			{
				// The completed background animates when the displayed puzzle has been completed
				// and is static otherwise.
				if(m_completed_background != null)
				{
					if(m_puzzle_manager.has_display_puzzle_been_completed())
					{
						m_completed_background.PlayAnim(0);
					}
					else
					{
						m_completed_background.RevertToStatic();
					}
				}
				
				m_finished_text_mesh.text = m_finished_text_mesh_prefix + " " + m_puzzle_manager.get_times_display_puzzle_completed();
			}
			if(m_progress_bar 
				&& m_progress_bar.gameObject.active)
			{
				m_progress_bar.Value = m_puzzle_manager.get_completion_ratio();
			}
			if(m_progress_bar_text_mesh 
				&& m_progress_bar_text_mesh.gameObject.active)
			{
				// Floors the percentage and pads it to two digits: a ratio of 0.075 gives 7.5,
				// floored to 7, shown as "07%"; a ratio of 1.0 gives "100%".
				m_progress_bar_text_mesh.text = Mathf.FloorToInt(m_puzzle_manager.get_completion_ratio() * 100.0f).ToString("00") + "%";
			}
		}
	}
	
	private void selected_button_delegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_puzzle_manager)
		{
			// A tap switches puzzles when the button counts as enabled, or when the current puzzle
			// is the one selected.
			if(m_selected_button_enabled || m_puzzle_manager.is_current_puzzle_selected())
			{
				m_puzzle_manager.switch_puzzles();
				
				MetricsManager.log_event_with_parameters ("UI::PuzzleChanged", "PuzzleName", m_puzzle_manager.get_display_puzzle_name());			
			}
		}
	}
	
	private void view_button_delegate(ref POINTER_INFO ptr)
	{
		// Acts only on a tap while the view button is shown and the displayed puzzle has been
		// completed.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_view_button_enabled && m_puzzle_manager && m_puzzle_manager.has_display_puzzle_been_completed())
		{
			// Toggles view mode. The scene icon and number text are hidden while the finished
			// puzzle is viewed and restored when view mode ends.
			if(m_puzzle_manager.is_viewing_display_puzzle())
			{			
				m_puzzle_manager.reset_view_display_puzzle();
				if(m_current_scene_sprite != null)
				{
					m_current_scene_sprite.gameObject.active = true;
				}
				m_puzzle_scene_text_mesh.gameObject.active = true;
			}
			else
			{			
				m_puzzle_manager.view_current_display_puzzle();
				if(m_current_scene_sprite != null)
				{
					m_current_scene_sprite.gameObject.active = false;
				}
				m_puzzle_scene_text_mesh.gameObject.active = false;
			}
		}
	}
	
	private void background_button_delegate(ref POINTER_INFO ptr)
	{
		// The press records where the drag began; a release on or off the button ends it.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			m_start_position = ptr.hitInfo.point;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE 
					|| ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			// Start minus end on x: a press at 3.0 released at 1.0 gives 2.0, which exceeds the
			// 1.5 default, and the positive sign moves to the next puzzle.
			float delta = m_start_position.x - ptr.hitInfo.point.x;
				
			if(Mathf.Abs(delta) > m_change_puzzle_drag_delta)
			{
				if(m_sound_on_swipe != null)
				{
					m_sound_on_swipe.PlayOneShot(m_sound_on_swipe.clip);
				}
				
				if(Mathf.Sign(delta) > 0.0f)
				{
					next_display_puzzle();
				}
				else
				{
					previous_display_puzzle();
				}
			}
		}
	}
	/// <summary>
	/// Cancels any pending return to the current puzzle and closes an open popup before advancing
	/// in the story.
	/// </summary>
	private void next_display_puzzle()
	{
		m_should_change_to_current = false;
		close_open_pop_ups();
		m_puzzle_manager.goto_next_display_puzzle_in_story();
	}
	
	/// <summary>
	/// Works the same as next_display_puzzle, but steps back to the previous puzzle in the story.
	/// </summary>
	private void previous_display_puzzle()
	{
		m_should_change_to_current = false;
		close_open_pop_ups();
		m_puzzle_manager.goto_last_display_puzzle_in_story();
	}
}
