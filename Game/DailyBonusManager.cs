/*
 * Tracks a daily logon streak in SaveSystem. On a streak day it credits the player with a reward
 * and fills a three-slot panel showing the previous, current and next rewards. init runs the logon
 * check and picks the three rewards, first from the per-day array and then from a repeating loop
 * array. It also writes the slot labels and hides the panel again. display_daily_bonus_manager
 * later pauses the game and builds the icons, and the hide overload called with true unpauses. The
 * three reward fields and the needs-to-display flag carry state from init to the display calls, so
 * init must run first.
 */
using UnityEngine;

public class DailyBonusManager : MonoBehaviour 
{
	/// <summary>
	/// Slack added to a full day: a time difference of 0 to 24 + 12 = 36 hours from the saved
	/// midnight mark still extends the streak.
	/// </summary>
	private const int BUFFER_HOURS = 12;
	/// <summary>
	/// Matches the length of m_current_bonus_icons, one slot each for the previous, current and
	/// next icon.
	/// </summary>
	private const int DAY_ARRAY_SIZE = 3;

	public enum DailyBonusType
	{
		CURRENCY,
		CONSUMABLES, 
		XP
	}

	/// <summary>
	/// Pairs a reward type with the sprite cloned for it; get_icon_index_by_type uses the first
	/// entry whose type matches.
	/// </summary>
	[System.Serializable]
	private class DailyBonusItemIconInfo
	{
		public DailyBonusType bonus_type;
		public PackedSprite display_sprite;
	}
	/// <summary>
	/// Rewards chosen by init for the three slots; any of them can stay null, such as the previous
	/// one on day one.
	/// </summary>
	private DailyBonusItemInfo m_previous_rewarded_item;
	private DailyBonusItemInfo m_current_rewarded_item;
	private DailyBonusItemInfo m_next_rewarded_item;

	[System.Serializable]
	private class DailyBonusItemInfo
	{
		public DailyBonusType bonus_type;
		public int amount_of_bonus = 1;
	}
	[SerializeField]
	private float m_bonus_icon_scale = 1.0f;
	[SerializeField]
	private Vector3 m_bonus_icon_local_pos = Vector3.zero;
	
	[SerializeField]
	private DailyBonusItemIconInfo[] m_daily_bonus_icons;
	/// <summary>
	/// The regular items give one reward per streak day, with day 1 at index 0; once the streak
	/// runs past them, the loop items repeat in a cycle.
	/// </summary>
	[SerializeField]
	
	private DailyBonusItemInfo[] m_daily_bonus_items;
	[SerializeField]
	private DailyBonusItemInfo[] m_daily_bonus_loop_items;
	
	[SerializeField]
	private GameObject m_current_bonus_position;
	[SerializeField]
	private GameObject m_previous_bonus_position;
	[SerializeField]
	private GameObject m_next_bonus_position;
	
	private bool m_day_in_a_row_incremented;
	/// <summary>
	/// Set when the logon check extends the streak and cleared by display_daily_bonus_manager;
	/// while it is set, init skips the logon check.
	/// </summary>
	private bool m_daily_bonus_needs_to_display;
	private int m_day_in_a_row;
	/// <summary>
	/// Next free slot in m_current_bonus_icons; destroy_icons_in_array resets it to zero, so it
	/// must run before each new set of up to three icons.
	/// </summary>
	private int m_icon_array_index;
	private GameObject[] m_current_bonus_icons = new GameObject[3];
	
	public void init()
	{
		// Works only while the panel object is inactive; a full pass activates it for the label
		// lookups and then hides it again.
		if (gameObject.active)
			return;

		//if we don't need to display already, only run this once per launch.
		if (!m_daily_bonus_needs_to_display)
		{
			// Every path that does not extend the streak outputs 0 here, so the day count becomes
			// 0 and no bonus is due.
			m_day_in_a_row_incremented = process_logon_update(out m_day_in_a_row);
			m_daily_bonus_needs_to_display = m_day_in_a_row_incremented;
		}
		
		if (m_daily_bonus_items != null)
		{
			if (m_daily_bonus_items.Length <= 0)
			{
				Debug.LogWarning("DailyBonusManager: " + "m_daily_bonus_items array empty");
			}
			else if (MathHelper.within(m_day_in_a_row - 1, 0, m_daily_bonus_items.Length))
			{
				// there is no previous item on the first day
				if (m_day_in_a_row != 1)
					m_previous_rewarded_item = m_daily_bonus_items[m_day_in_a_row - 2];
				// Day N uses regular index N - 1, with N - 2 and N as its neighbours; for example,
				// day 3 takes items 1, 2 and 3 for previous, current and next.
				m_current_rewarded_item = m_daily_bonus_items[m_day_in_a_row - 1];

				// On the last regular day there is no regular item at index N, so the next slot is
				// taken from the start of the loop array.
				if (m_day_in_a_row != m_daily_bonus_items.Length)
				{
					m_next_rewarded_item = m_daily_bonus_items[m_day_in_a_row];
				}
				else
				{
					// no more days.  move to the loop items to fill next pos.
					if (m_daily_bonus_loop_items != null)
					{
						m_next_rewarded_item = m_daily_bonus_loop_items[0];
					}
				}
			}
			else if (m_daily_bonus_loop_items != null)
			{
				// check the loop items
				int index = ((m_day_in_a_row - 1) - m_daily_bonus_items.Length) % m_daily_bonus_loop_items.Length;
				// Past the regular array the loop items cycle. With 5 regular and 3 loop items,
				// day 6 gives index 0, day 7 gives 1, and day 9 gives (8 - 5) % 3 = 0 again. C#'s
				// % keeps the sign of its left operand, so a negative result is skipped here.
				if (index >= 0)
				{
					// we're the first loop item
					if ((m_day_in_a_row - 1) == m_daily_bonus_items.Length)
					{
						// that means that the last item of the regular array has to go to our prev pos.
						m_previous_rewarded_item = m_daily_bonus_items[m_daily_bonus_items.Length - 1];
					}
					else if ((index) == 0)
					{
						// we're the first loop item, and the last item is at the end of the loop array
						m_previous_rewarded_item = m_daily_bonus_loop_items[m_daily_bonus_loop_items.Length - 1];
					}
					else
					{
						m_previous_rewarded_item = m_daily_bonus_loop_items[index - 1];
					}
					m_current_rewarded_item = m_daily_bonus_loop_items[index];

					if (index == m_daily_bonus_loop_items.Length - 1)
					{
						// we're the last item.  start over
						m_next_rewarded_item = m_daily_bonus_loop_items[0];
					}
					else
					{
						m_next_rewarded_item = m_daily_bonus_loop_items[index + 1];
					}
				}
			}
		}
		// Missing icons only log a warning; display_daily_bonus checks the array again before
		// building any icons.
		if (m_daily_bonus_icons != null) 
		{
			if (m_daily_bonus_icons.Length <= 0)
			{
				Debug.LogWarning("DailyBonusManager: " + "icons array empty");
			}
		}
		else
		{
			Debug.LogWarning("DailyBonusManager: " + "icons array not instantiated");
		}
		// Activated before the label lookups, because GetComponentInChildren by default finds
		// components only on active objects.
		gameObject.SetActiveRecursively(true);
		if (m_current_bonus_position)
		{
			TextMesh text = m_current_bonus_position.GetComponentInChildren<TextMesh>();
			if (text)
			{
				// The current slot shows the streak length followed by Day or Days; the previous
				// and next slots show the day numbers on either side.
				if (m_day_in_a_row == 1)
				{
					text.text = string.Empty + m_day_in_a_row + "\nDay";
				}
				else
				{
					text.text = string.Empty + m_day_in_a_row + "\nDays";
				}
			}
		}
		else
		{
			Debug.LogWarning("Current position not hooked up");
			// Returning here leaves the panel active and skips the bonus, as do the two returns
			// below.
			return;
		}
		if (m_previous_bonus_position)
		{
			TextMesh text = m_previous_bonus_position.GetComponentInChildren<TextMesh>();
			if (text)
				text.text = string.Empty + (m_day_in_a_row - 1);
		}
		else
		{
			Debug.LogWarning("Previous position not hooked up");
			return;
		}

		if (m_next_bonus_position)
		{
			TextMesh text = m_next_bonus_position.GetComponentInChildren<TextMesh>();
			if (text)
				text.text = string.Empty + (m_day_in_a_row + 1);
		}
		else
		{
			Debug.LogWarning("Next position not hooked up");
			return;
		}

		// Hides the panel without unpausing, since nothing has paused the game yet;
		// display_daily_bonus_manager shows the panel later.
		hide_daily_bonus_manager(false);

		if (m_daily_bonus_needs_to_display)
		{
			// The reward is credited here, before the panel is ever shown.
			give_daily_bonus();
		}
	}

	/// <summary>
	/// The saved mark is the midnight after the last counted logon, stored as two ints. Returns
	/// true and outputs the incremented streak only when the difference from that mark is 0 to 36
	/// hours.
	/// </summary>
	private bool process_logon_update(out int days_in_a_row)
	{
		TimeHelper.TimeStruct last_logon = new TimeHelper.TimeStruct();
		TimeHelper.TimeStruct to_midnight = TimeHelper.get_midnight_tomorrow();
		days_in_a_row = 0;
		last_logon.top_half = SaveSystem.GetInt("midnight_top", 0);
		last_logon.bottom_half = SaveSystem.GetInt("midnight_bot", 0);

		// this is the first time that we've checked.  don't process.
		if (last_logon.bottom_half == 0 && last_logon.top_half == 0)
		{
			SaveSystem.SetInt("midnight_top", to_midnight.top_half);
			SaveSystem.SetInt("midnight_bot", to_midnight.bottom_half);
			// reset the days in a row
			SaveSystem.SetInt("days_in_a_row", 0);
			return false;
		}

		// Difference from the saved midnight as measured by TimeHelper, truncated to whole
		// seconds.
		int difference = (int)TimeHelper.get_time_difference_in_seconds(last_logon);
		if ((difference >= 0) && (difference <= MathHelper.hours_to_seconds(24 + BUFFER_HOURS)))
		{
			days_in_a_row = SaveSystem.GetInt("days_in_a_row", 0) + 1;

			SaveSystem.SetInt("midnight_top", to_midnight.top_half);
			SaveSystem.SetInt("midnight_bot", to_midnight.bottom_half);
			SaveSystem.SetInt("days_in_a_row", days_in_a_row);
			return true;
		}
		else if (difference > MathHelper.hours_to_seconds(BUFFER_HOURS))
		{
			// reset the days in a row
			SaveSystem.SetInt("midnight_top", to_midnight.top_half);
			SaveSystem.SetInt("midnight_bot", to_midnight.bottom_half);
			SaveSystem.SetInt("days_in_a_row", 0);
		}
		// Reached after a reset, which catches every difference above 36 hours because those are
		// also above 12. It is also reached when the difference is negative, in which case nothing
		// is saved and the old mark and streak stay as they were.
		return false;
	}

	private DailyBonusItemInfo get_current_daily_bonus_item()
	{
		return m_current_rewarded_item;
	}

	/// <summary>
	/// Reverses display_daily_bonus_manager by unpausing and marking the main UI panel as active
	/// again.
	/// </summary>
	private void unpause_game()
	{
		GamePaplinko paplinko =  GamePaplinko.get_instance_paplinko();
		if (paplinko)
		{
			paplinko.unpause_game();
		}
		GameUIManager ui = GameUIManager.get_instance();
		if (ui)
		{
			ui.set_consider_main_panel_active(true);
		}
	}

	private void pause_game()
	{
		GamePaplinko paplinko =  GamePaplinko.get_instance_paplinko();
		if (paplinko)
		{
			paplinko.pause_game();
		}
	}

	private DailyBonusItemInfo get_previous_daily_bonus_item()
	{
		return m_previous_rewarded_item;
	}	
	
	private DailyBonusItemInfo get_next_daily_bonus_item()
	{
		return m_next_rewarded_item;
	}

	/// <summary>
	/// Records a spawned icon so destroy_icons_in_array can remove it; the array holds three icons,
	/// one per slot.
	/// </summary>
	private void add_icon_to_array(PackedSprite icon)
	{
		m_current_bonus_icons[m_icon_array_index] = icon.gameObject;
		m_icon_array_index++;
	}

	private void destroy_icons_in_array()
	{
		for (int i = 0; i < DAY_ARRAY_SIZE; i++)
		{
			if (m_current_bonus_icons[i] != null)
			{
				Destroy(m_current_bonus_icons[i]);
			}
		}
		m_icon_array_index = 0;
	}

	public void display_daily_bonus()
	{
		// first destroy any icons hanging around
		destroy_icons_in_array();

		if (m_daily_bonus_icons != null)
		{
			if (m_daily_bonus_icons.Length > 0)
			{
				// Builds one icon per filled slot in the order next, previous, current; a type
				// with no icon entry gets index -1, and display_bonus_item then adds nothing.
				gameObject.SetActiveRecursively(true);
				if (m_next_rewarded_item != null && m_next_bonus_position != null)
				{
					int icon_index = get_icon_index_by_type(m_next_rewarded_item.bonus_type);
					display_bonus_item(m_next_bonus_position, icon_index, m_next_rewarded_item.amount_of_bonus);
				}
				if (m_previous_rewarded_item != null && m_previous_bonus_position != null)
				{
					int icon_index = get_icon_index_by_type(m_previous_rewarded_item.bonus_type);
					display_bonus_item(m_previous_bonus_position, icon_index, m_previous_rewarded_item.amount_of_bonus);
				}
				if (m_current_rewarded_item != null && m_current_bonus_position != null)
				{
					int icon_index = get_icon_index_by_type(m_current_rewarded_item.bonus_type);
					display_bonus_item(m_current_bonus_position, icon_index, m_current_rewarded_item.amount_of_bonus);

					// On day one there is no previous reward, so the whole previous slot, label
					// included, is hidden.
					if (m_previous_rewarded_item == null)
						m_previous_bonus_position.SetActiveRecursively(false);
				}
			}	
		}
	}

	public void give_daily_bonus()
	{
		Player player = Player.get_instance();
		if (player)
		{
			// Credits the current reward according to its type and logs two metrics events, the
			// second of which carries the streak day number.
			switch (m_current_rewarded_item.bonus_type)
			{
				case DailyBonusType.CURRENCY:
					player.change_current_bonus_currency(m_current_rewarded_item.amount_of_bonus, false, false, true);
					MetricsManager.log_aggregate_event("Coins::Gain25", "Type", 25, "DailyBonus", m_current_rewarded_item.amount_of_bonus);
					MetricsManager.log_event_with_parameters("DailyBonus::ConsecutiveDay", "DayNumber", string.Empty + m_day_in_a_row, "Type", "Currency " + m_current_rewarded_item.amount_of_bonus);
				break;
				case DailyBonusType.CONSUMABLES:
					player.increment_current_consumable(m_current_rewarded_item.amount_of_bonus, false, true);
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "DailyBonus", m_current_rewarded_item.amount_of_bonus);
					MetricsManager.log_event_with_parameters("DailyBonus::ConsecutiveDay", "DayNumber", string.Empty + m_day_in_a_row, "Type", "Consumables " + m_current_rewarded_item.amount_of_bonus);
				break;
				case DailyBonusType.XP:
					player.gain_xp(m_current_rewarded_item.amount_of_bonus, false);
					MetricsManager.log_aggregate_event("Levels::XPReceived10", "Type", 10, "DailyBonus", m_current_rewarded_item.amount_of_bonus);
					MetricsManager.log_event_with_parameters("DailyBonus::ConsecutiveDay", "DayNumber", string.Empty + m_day_in_a_row, "Type", "XP " + m_current_rewarded_item.amount_of_bonus);
				break;
			}
		}
	}

	private int get_icon_index_by_type(DailyBonusType type)
	{
		// Linear search that returns the first matching entry, or -1 when no entry matches.
		for (int i = 0; i < m_daily_bonus_icons.Length; i++)
		{
			if (m_daily_bonus_icons[i].bonus_type == type)
			{
				return i;
			}
		}
		return -1;
	}

	private void display_bonus_item(GameObject parent, int index, int amount_of_bonus)
	{
		if (index >= 0)
		{
			// Each icon is a fresh clone parented under its slot. It is scaled and placed by the
			// inspector settings, and its child TextMesh shows the amount.
			PackedSprite sprite = (PackedSprite)Instantiate(m_daily_bonus_icons[index].display_sprite);
			add_icon_to_array(sprite);
			sprite.transform.parent = parent.transform;
			Vector3 scale = Vector3.one * m_bonus_icon_scale;
			sprite.transform.localScale = scale;
			sprite.transform.localPosition = m_bonus_icon_local_pos;
			TextMesh mesh = sprite.GetComponentInChildren<TextMesh>();
			if (mesh)
			{
				mesh.text = string.Empty + amount_of_bonus;
			}
		}
	}

	public void display_daily_bonus_manager(GameUIManager game_ui_manager)
	{
		// Shows the panel at most once per earned bonus, because the flag is cleared here; the
		// game stays paused until hide_daily_bonus_manager(true) is called.
		if (m_daily_bonus_needs_to_display == true)
		{
			pause_game();
			display_daily_bonus();
			m_daily_bonus_needs_to_display = false;
			if (game_ui_manager)
			{
				game_ui_manager.set_consider_main_panel_active(false);
			}
		}
	}

	public void hide_daily_bonus_manager()
	{
		// This overload passes true, so it unpauses the game as well as hiding the panel.
		hide_daily_bonus_manager(true);
	}

	public void hide_daily_bonus_manager(bool from_button)
	{
		// only do this if we are called from the button itself.
		if (from_button)
			unpause_game();

		gameObject.SetActiveRecursively(false);
	}
}
