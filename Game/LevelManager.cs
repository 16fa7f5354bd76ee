/*
 * Holds the level chart for one scene-wide instance: the reward kind, reward amount and xp needed
 * for each level, plus display data for each reward kind. Levels are 1-based.
 * convert_level_to_repeat_index maps any level to a chart entry, and levels past the chart cycle
 * through the tail that starts at m_continuous_repeat_level_index. The bonus getters and
 * activate_level_effect all go through that mapping. They then either match the entry's reward
 * kind against m_level_up_display_hookups or switch on it to pay the player, log metrics and show
 * a message.
 */
using UnityEngine;
using System;

public class LevelManager : MonoBehaviour
{
	public enum LevelUpRewards
	{
		CURRENCY,
		CONSUMABLES,
		MAX_CONSUMABLES,
		PREMIUM_CURRENCY,
		SPAWN_A_PRIZE,
		SPAWN_A_PUZZLE_PIECE,
		UNLOCK_MACHINE_TWO,
		MAX_LEVEL,

		SIZE
	}
	
	//Stores what we get on level up, amount of xp needed
	[System.Serializable]
	private class LevelUpInfo
	{
		public LevelUpRewards level_reward_bonus = LevelUpRewards.CURRENCY;
		public float xp_to_next_level = 1f;
		public int amount_gained_if_applicable = 1;
	}

	[System.Serializable]
	private class LevelUpItemInfo
	{
		public LevelUpRewards level_reward_bonus = LevelUpRewards.CURRENCY;

		public PopUpDescriptions.DestinationLocations destination = PopUpDescriptions.DestinationLocations.NONE;
		public PackedSprite display_sprite;
	}

	//Stores the individual achievement - user msg - plist name components in each instance of the class
	[SerializeField] private AchievementSystem.AchievementCallDescription m_level_up_achievements;
	/// <summary>
	/// One entry per level, at index level - 1; its length sets where the repeating cycle ends.
	/// </summary>
	[SerializeField] private LevelUpInfo[] m_level_up_info = new LevelUpInfo[1];
	/// <summary>
	/// Zero-based chart index where the repeating tail begins. It must be below the chart length,
	/// or the cycle length in convert_level_to_repeat_index is zero or negative.
	/// </summary>
	[SerializeField] private int m_continuous_repeat_level_index = 39;
	/// <summary>
	/// Extra xp per level beyond the chart, added to the last entry's cost.
	/// </summary>
	[SerializeField] private int m_continuous_xp_to_next_increase = 1;

	/// <summary>
	/// Built lazily by register_level_item_unlocks, with one slot per chart entry, indexed by level
	/// - 1.
	/// </summary>
	private UnlockedShopItem.UnlockTypes[] m_level_items_unlock;

	[SerializeField]
	private LevelUpItemInfo[] m_level_up_display_hookups = new LevelUpItemInfo[	(int)LevelUpRewards.SIZE	];

	private static LevelManager s_instance = null;
	public void Awake()
	{
		// A second instance logs an error and leaves the first one registered; get_instance
		// returns null until an Awake has run.
		if(s_instance)
			Debug.LogError("More than one LevelManager in scene");
		else
			s_instance = this;	
	}
	public static LevelManager get_instance()
	{
		return s_instance;
	}
	public void set_current_level(int level)
	{
		// Forwards the level to the level-up achievement description.
		m_level_up_achievements.init(level);
	}

	public void register_level_item_unlocks(int level, UnlockedShopItem.UnlockTypes unlock_type)
	{
		if(m_level_items_unlock == null)
		{
			// Sized from the chart on the first registration and filled with UNLOCK_NONE, so
			// levels that are never registered report no unlock.
			m_level_items_unlock = new UnlockedShopItem.UnlockTypes[m_level_up_info.Length];

			for(int i = 0; i < m_level_items_unlock.Length; i++)
			{
				m_level_items_unlock[i] = UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
			}
		}

		// Levels whose slot fails the range check are ignored; a later call for the same level
		// overwrites the earlier type.
		if(MathHelper.within(level - 1, 0, m_level_items_unlock.Length))
		{
			m_level_items_unlock[level - 1] = unlock_type;
		}
	}

	public UnlockedShopItem.UnlockTypes type_unlocked_at_level(int level)
	{
		// Uses the raw level, not the repeat mapping, and needs register_level_item_unlocks to
		// have run first so that the array exists.
		return m_level_items_unlock[level - 1];
	}

	/// <summary>
	/// Maps a level to an index into m_level_up_info. With 50 entries and repeat index 39 the cycle
	/// is 11: level 55 gives 39 + ((54 - 39) % 11) = 39 + 4 = 43.
	/// </summary>
	public int convert_level_to_repeat_index(int current_level)
	{
		int level_display_cycle_length = m_level_up_info.Length - m_continuous_repeat_level_index;

		if(current_level < 1)
		{
			Debug.LogError("current level, " + current_level + ", is out of bounds");
			return -1;
		}
		else if (current_level > m_level_up_info.Length)
			return m_continuous_repeat_level_index + ((current_level - 1 - m_continuous_repeat_level_index) % level_display_cycle_length);
		else //return current level minus 1 if still within the reward chart
			return current_level - 1; 
	}

	/// <summary>
	/// Beyond the chart the cost grows from the last entry. With 50 entries, a last cost of 100 and
	/// an increase of 1, level 55 costs 100 + (55 - 50) * 1 = 105.
	/// </summary>
	public float get_xp_to_next(int current_level)
	{
		if(current_level < 1)
		{
			Debug.LogError("current level, " + current_level + ", is out of bounds");
			return -1f;
		}
		else if (current_level > m_level_up_info.Length)
			return m_level_up_info[m_level_up_info.Length-1].xp_to_next_level + ((current_level - m_level_up_info.Length) * m_continuous_xp_to_next_increase);
		else
			return m_level_up_info[current_level - 1].xp_to_next_level;
	}

	public PopUpDescriptions.DestinationLocations get_bonus_destination(int current_level)
	{
		foreach(LevelUpItemInfo level in m_level_up_display_hookups)
		{
			if(m_level_up_info[convert_level_to_repeat_index(current_level)].level_reward_bonus == level.level_reward_bonus)
				return level.destination;
		}

		return PopUpDescriptions.DestinationLocations.NONE;
	}

	public int get_bonus_amount(int current_level)
	{
		// MAX_CONSUMABLES reports 0 here, though activate_level_effect still raises the limit by
		// the entry's amount.
		if(m_level_up_info[convert_level_to_repeat_index(current_level)].level_reward_bonus == LevelUpRewards.MAX_CONSUMABLES)
			return 0;

		return m_level_up_info[convert_level_to_repeat_index(current_level)].amount_gained_if_applicable;
	}

	public PackedSprite get_bonus_icon(int level)
	{
		foreach(LevelUpItemInfo level_up in m_level_up_display_hookups)
		{
			if(m_level_up_info[convert_level_to_repeat_index(level)].level_reward_bonus == level_up.level_reward_bonus)
				return level_up.display_sprite;
		}

		return null;
	}

	public void activate_level_effect(Player player_ref, int level)
	{
		// Reward kinds without a case (puzzle piece, machine unlock, max level) change nothing
		// here but still reach the achievement check below.
		switch(m_level_up_info[convert_level_to_repeat_index(level)].level_reward_bonus)
		{
		case LevelUpRewards.CURRENCY:
			// When no player is passed, the player-based rewards are skipped entirely, including
			// their metrics and message.
			if(player_ref)
			{
				player_ref.change_current_bonus_currency(m_level_up_info[convert_level_to_repeat_index(level)].amount_gained_if_applicable, false, true, false);
				MetricsManager.log_aggregate_event(	"Coins::Gain25", 
				                                   	"Type", 25, 
				                                   	"LevelBonus", m_level_up_info[convert_level_to_repeat_index(level)].amount_gained_if_applicable);
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_CURRENCY);
			}
			break;

		case LevelUpRewards.CONSUMABLES:
			if(player_ref)
			{
				player_ref.increment_current_consumable(m_level_up_info[convert_level_to_repeat_index(level)].amount_gained_if_applicable, false, false);
				MetricsManager.log_aggregate_event(	"PaplinkoBall::Gain10", 
				                                   	"Type", 10, 
				                                   	"LevelUp", m_level_up_info[convert_level_to_repeat_index(level)].amount_gained_if_applicable);
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_CONSUMABLES);
			}
			break;

		case LevelUpRewards.MAX_CONSUMABLES:
			if(player_ref)
			{
				player_ref.increment_max_consumable_limit(m_level_up_info[convert_level_to_repeat_index(level)].amount_gained_if_applicable);
				MetricsManager.log_event_with_parameters(	"PaplinkoBall::RegenLimitIncreased", 
				                                                    "RegenLimit", string.Empty + player_ref.get_max_consumable_limit(),
				                                                    "Type", "LevelUp" );

				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_MAX_CONSUMABLE_INCREASE);
			}
			break;

		case LevelUpRewards.PREMIUM_CURRENCY:
			if(player_ref)
			{
				player_ref.change_current_premium_currency(m_level_up_info[convert_level_to_repeat_index(level)].amount_gained_if_applicable, true);
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PREMIUM_CURRENCY_GAINED);
			}
			break;

		case LevelUpRewards.SPAWN_A_PRIZE:
			// The prize reward needs no player, only the collection manager.
			CollectionSetManager collection = CollectionSetManager.get_instance();
			if( collection )
			{
				collection.create_random_prize(false, false);
			}
			break;
		}
		
		
		// level is passed by reference, so whatever value the achievement check leaves in it is
		// what display_store_item_unlocked receives.
		AchievementSystem.check_achievement( ref level, 1, m_level_up_achievements );
		display_store_item_unlocked(level);
	}

	private void display_store_item_unlocked(int level)
	{
	}
}
