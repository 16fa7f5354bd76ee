using UnityEngine;

/// <summary>
/// Bonus that provides a reward that can be any combination of currency and consumable.
/// Set this bonus to default layer or it wont be visible in the bonus box.
/// </summary>
public class BonusItemWithGenericReward : BonusItem
{
	public enum RewardTypes
	{
		REWARD_NONE = -1,
		REWARD_CURRENCY,
		REWARD_CONSUMABLE,
		REWARD_EXPERIENCE,
		REWARD_SHOP_ITEM_UNLOCK,
		REWARD_MAX_ENERGY,
		REWARD_MAX_CONSUMABLE,
		REWARD_PUZZLE,
		REWARD_SIZE
	} // RewardTypes

	/// <summary>
	/// One entry per trade-in tier. The tier index passed to the methods below indexes into this
	/// array.
	/// </summary>
	[SerializeField] private BonusRewardTier[] m_reward_tiers;

	private RewardTypes[] m_reward_types;
	private int[] m_number_of_reward;

	// Use this for initialization
	public override void init(BonusManagerBase bonus_mgr)
	{
		base.init(bonus_mgr);
		set_up_bonus_icons();
	}


	/// <summary>
	/// Uses the reward tier information to determine what icons this prefab should show for each tier on the trade in base
	/// </summary>
	public void set_up_bonus_icons()
	{
		if(m_reward_tiers == null)
		{
			Debug.LogWarning("attempting to setup reward types on bonus with no reward tiers");
			return;
		}

		// These arrays run parallel to the reward tiers and are only built in this method, so the
		// icon and value lookups depend on init having run first.
		m_reward_types = new RewardTypes[m_reward_tiers.Length];
		m_number_of_reward = new int[m_reward_tiers.Length];

		for(int i = 0; i < m_reward_types.Length; ++i)
		{
			BonusRewardTier tier = m_reward_tiers[i];

			if(tier == null)
			{
				Debug.LogWarning("got null reward tier at level " + i + " for bonus " + get_name());

				m_reward_types[i] = RewardTypes.REWARD_NONE;
				continue;
			}

			// Only the first positive field in this order decides the icon type and number. For
			// example, a tier with both coins and balls shows as currency.
			if(tier.m_currency_amount > 0)
			{
				m_number_of_reward[i] = tier.m_currency_amount;
				m_reward_types[i] = RewardTypes.REWARD_CURRENCY;
			}
			else if(tier.m_consumable_amount > 0)
			{
				m_number_of_reward[i] = tier.m_consumable_amount;
				m_reward_types[i] = RewardTypes.REWARD_CONSUMABLE;
			}
			else if(tier.m_xp_amount > 0)
			{
				m_number_of_reward[i] = (int)tier.m_xp_amount;
				m_reward_types[i] = RewardTypes.REWARD_EXPERIENCE;
			}
			else if(tier.m_max_consumable_amount > 0)
			{
				m_number_of_reward[i] = tier.m_max_consumable_amount;
				m_reward_types[i] = RewardTypes.REWARD_MAX_CONSUMABLE;
			}
			else if(tier.m_reward_puzzle_piece)
			{
				// don't need a number for puzzle pieces
				m_reward_types[i] = RewardTypes.REWARD_PUZZLE;
			}
			else if(tier.m_unlocks_shop_item)
			{
				// don't need a number or currency for an unlock
				m_reward_types[i] = RewardTypes.REWARD_SHOP_ITEM_UNLOCK;
			}
			else
			{
				Debug.LogWarning("could not determine reward type at level " + i + " for bonus " + get_name());

				m_reward_types[i] = RewardTypes.REWARD_NONE;
			}
		}
	}


	/// <summary>
	/// Determines what message to display in the peggle ui after receving a bonus, only applies to prizeline bonus tiers
	/// </summary>
	public void display_bonus_message(int trade_in_tier)
	{
		// only display a message if we're on prize line
		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) && get_bonus_type() == BonusManagerBase.BonusTypes.BONUS_PRIZE_LINE)
		{
			int currency = m_reward_tiers[trade_in_tier].m_currency_amount;

			if(currency > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_CURRENCY);
			}

			if(m_reward_tiers[trade_in_tier].m_consumable_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_CONSUMABLES);
			}

			if(m_reward_tiers[trade_in_tier].m_xp_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_XP);
			}

			if(m_reward_tiers[trade_in_tier].m_premium_currency_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PREMIUM_CURRENCY_GAINED);
			}
		}
	}


	/// <summary>
	/// Calls the activate bonus method that has a trade_in_tier parameter
	/// with the tier of 0, which is the fixed value for this type of bonus
	/// </summary>
	protected override void activate_bonus_logic()
	{
		// Tier 0 is the fixed tier used for a direct activation.
		activate_bonus(0);
	}


	/// <summary>
	/// Adds the appropriate values from this particular reward to the player
	/// Allows for any combination of currency and consumable.
	/// </summary>
	public override bool activate_bonus(int trade_in_tier)
	{
		return activate_bonus(trade_in_tier, true);
	}


	/// <summary>
	/// Adds the appropriate values from this particular reward to the player
	/// Allows for any combination of currency and consumable.
	/// </summary>
	public bool activate_bonus(int trade_in_tier, bool update_display)
	{
		Player player = Player.get_instance();

		// The tier index is not range checked here, so callers must pass a valid tier.
		BonusRewardTier reward = m_reward_tiers[trade_in_tier];

		if(reward.m_currency_amount > 0)
		{
			player.change_current_bonus_currency(reward.m_currency_amount, reward.m_affected_by_double_bonus, false, update_display);
			MetricsManager.log_aggregate_event("Coins::Gain25", "Type", 25, "PrizelineTrade", reward.m_currency_amount);
		}

		if(reward.m_consumable_amount > 0)
		{
			player.increment_current_consumable(reward.m_consumable_amount, false, update_display);
			// The metrics category is taken from the object name, so renaming the prefab changes
			// what is logged.
			if(gameObject.name.Contains("Trade"))
			{
				MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "Trade", reward.m_consumable_amount);
			}
			else
			{
				if(gameObject.name.Contains("Extra Balls 01"))
				{
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "RewardBall1", reward.m_consumable_amount);
				}
				else if(gameObject.name.Contains("Extra Balls 02"))
				{
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "RewardBall2", reward.m_consumable_amount);
				}
				else
				{
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "RewardBall3", reward.m_consumable_amount);
				}

				// The collect sound plays only for consumable rewards that are not trades.
				SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_BONUS_COLLECTED);
			}
		}

		if(reward.m_xp_amount > 0)
		{
			player.gain_xp(reward.m_xp_amount, reward.m_affected_by_double_bonus);
			if(gameObject.name.Contains("Trade"))
			{
				MetricsManager.log_aggregate_event("Levels::XPReceived10", "Type", 10, "PrizelineTrade", (int)reward.m_xp_amount);
			}
			else
			{
				MetricsManager.log_aggregate_event("Levels::XPReceived10", "Type", 10, "BonusBox", (int)reward.m_xp_amount);
			}
		}

		if(reward.m_premium_currency_amount > 0)
		{
			player.change_current_premium_currency(reward.m_premium_currency_amount, update_display);
		}

		if(reward.m_max_consumable_amount > 0)
		{
			player.increment_max_consumable_limit(reward.m_max_consumable_amount);
			MetricsManager.log_event_with_parameters("PaplinkoBall::RegenLimitIncreased", "RegenLimit", "" + player.get_max_consumable_limit(), "Type", "PrizelineTrade");
		}

		// The puzzle piece is redeemed only when a puzzle manager exists. Without one it is
		// silently skipped.
		if(reward.m_reward_puzzle_piece && PuzzleManager.get_instance())
		{
			PuzzleManager.get_instance().redeem_current_puzzle_piece();
		}

		if(reward.m_spawn_item_type != ItemBase.ItemType.ITEM_NONE)
		{
			SpawnerBase spawn_mgr = SpawnerBase.get_instance();
			if(spawn_mgr)
			{
				spawn_mgr.spawn_random_item_of_type(reward.m_spawn_item_type, true, false, false);
			}
		}

		// Always returns true, whether or not anything was granted.
		return true;
	}


	/// <summary>
	/// Gets the amount of tiers found in this bonus item
	/// </summary>
	public override int get_num_trade_in_tiers()
	{
		if(m_reward_tiers == null)
		{
			return 0;
		}

		return m_reward_tiers.Length;
	}


	public override string get_trade_in_value_string(int trade_in_level)
	{
		// Bonuses whose name contains "BallLimit" never show a number.
		if(gameObject.name.Contains("BallLimit"))
		{
			return string.Empty;
		}

		// This needs the arrays built by set_up_bonus_icons and a tier in range. A zero count
		// shows as empty text.
		if(m_number_of_reward[trade_in_level] > 0)
		{
			return m_number_of_reward[trade_in_level].ToString();
		}

		return string.Empty;
	}


	public override string get_custom_description(int tier)
	{

		if(MathHelper.within(tier, 0, m_custom_description.Length))
		{
			return m_custom_description[tier];
		}
		else
		{
			return string.Empty.ToString();
		}

	}

	/// <summary>
	/// Gets the trade in text for the particular tier name provided (assumes that the name always corresponds to the tier index)
	/// </summary>
	public override string get_trade_in_text(int trade_in_tier)
	{
		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length))
		{
			// Shows the largest of the amounts as text. Puzzle, unlock and spawn-only tiers show
			// "0".
			return Mathf.Max(m_reward_tiers[trade_in_tier].m_currency_amount, m_reward_tiers[trade_in_tier].m_consumable_amount, m_reward_tiers[trade_in_tier].m_xp_amount, m_reward_tiers[trade_in_tier].m_premium_currency_amount, m_reward_tiers[trade_in_tier].m_max_consumable_amount).ToString();
		}

		return null;
	}

	public override SpriteBase get_trade_in_icon_prefab(int trade_in_tier)
	{
		// Falls back to the base icon when the tier is out of range or the icons were never set
		// up.
		if(m_reward_types != null && MathHelper.within(trade_in_tier, 0, m_reward_types.Length))
		{
			if(m_bonus_manager)
			{
				return m_bonus_manager.get_trade_in_icon_for_reward_type(m_reward_types[trade_in_tier]);
			}
			else
			{
				Debug.LogWarning("bonus manager not setup in bonus item " + get_name());
			}
		}

		return base.get_trade_in_icon_prefab(trade_in_tier);
	}

	[System.Serializable]
	private class BonusRewardTier
	{
		[SerializeField] public int m_currency_amount;
		[SerializeField] public int m_premium_currency_amount;
		[SerializeField] public int m_consumable_amount;
		[SerializeField] public int m_max_consumable_amount;
		[SerializeField] public float m_xp_amount;
		[SerializeField] public ItemBase.ItemType m_spawn_item_type;
		[SerializeField] public bool m_affected_by_double_bonus;
		[SerializeField] public bool m_reward_puzzle_piece;
		[SerializeField] public bool m_unlocks_shop_item;
	}
} // BonusItemWithGenericReward
