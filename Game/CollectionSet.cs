/*
 * Tracks one prize line: the prizes found among this object's children, how many complete sets
 * ("tiers") the player holds, and the trade-in progress that turns those sets into bonuses and
 * ranks. init must run first, because it fills m_prizes, which nearly every other method walks.
 * Collecting prizes changes their counts, refresh_tier recomputes the tier from them, and
 * trade_in_tier spends one tier to activate the associated bonus and advance the level and rank.
 * Save and load write these values under per-scene keys, and load rebuilds the cached tier and
 * rank from them. Registered handlers are told of each change.
 */
using UnityEngine;
using System.Collections;

public class CollectionSet : MonoBehaviour, IEnumerable
{
	[SerializeField] private string m_name = "Default Collection Set name"; // you should absolutely change the default name for all prizelines
	[SerializeField] private int m_identifier = -1;
	[SerializeField] private BonusItem m_associated_bonus;
	[SerializeField] private string[] m_trade_in_rank_names; // should be the same for all collection sets
	public bool m_enable_rank_texture = true;

	[SerializeField] private Puzzle m_puzzle_to_check_for_lock;
	[SerializeField] private bool m_locked_by_default;
	
	/// <summary>
	/// Holds -1 until get_trade_in_rank_cap first reads the cap from the manager, after which that
	/// value is reused.
	/// </summary>
	private int m_trade_in_rank_cap = -1;
	private Puzzle m_puzzle_to_check_for_lock_instance;
	
	private Prize[] m_prizes = null;	
	private SpriteBase m_trade_in_icon_prefab;
	private SpriteBase m_trade_in_icon_copy;
	/// <summary>
	/// Last tier computed by refresh_tier; current_tier returns this stored value and does not
	/// recompute it.
	/// </summary>
	private int m_cached_tier;
	private int m_trade_in_bonus_level;
	private int m_num_times_traded_in = 0;
	/// <summary>
	/// The rank index, the progress within that rank, and the trade-ins that rank needs, all as set
	/// by setup_tier_rank_and_get_index and moved forward by trade_in_tier.
	/// </summary>
	private int m_current_rank_index = 0;
	private int m_current_rank_level = 0;
	private int m_current_rank_max = 0;
	private bool m_collection_locked = true;

	private UIScrollList m_parent_scroll_list = null;
	private int m_page_number = 0;
	/// <summary>
	/// Keeps the completion popup from showing again until refresh_tier sees the set become
	/// incomplete.
	/// </summary>
	private bool m_set_complete_popped_up = false;

	private GameObject m_active_popup = null;

	private event GameBase.Int3ValueChangedDelegate m_tier_value_changed;
	private event GameBase.IntValueChangedDelegate m_tier_spent;
	private event GameBase.IntValueChangedDelegate m_trade_in_level_changed;
	private event GameBase.Int3ValueChangedDelegate m_trade_in_rank_changed;
	private event GameBase.IntValueChangedDelegate m_prize_traded_delegate;

	public void init(CollectionSetManager collection_set_mgr, PuzzleManager puzzle_manager)
	{
		// Prizes are taken from the hierarchy here, so adding or removing child Prize objects
		// changes the set's size and its tier.
		m_prizes = this.gameObject.GetComponentsInChildren<Prize>();
		m_collection_locked = m_locked_by_default;
		for (int i = 0; i < m_prizes.Length; ++i)
		{
			if (m_prizes[i])
			{
				m_prizes[i].init(this);
			}
		}
		if (collection_set_mgr && m_trade_in_rank_names.Length != collection_set_mgr.get_rank_count())
		{
			Debug.LogError(this.name+": Trade in rank names do not equal number of trade in ranks in Collection Set Manager");
		}
		// A fresh set starts with zero trade-ins; load_instance_data later rebuilds this from the
		// saved count.
		m_current_rank_index = setup_tier_rank_and_get_index(0, out m_current_rank_level, out m_current_rank_max);
		if (m_puzzle_to_check_for_lock!=null && puzzle_manager != null)
		{
			// Uses the puzzle manager's own instance with the same id, so completion counts come
			// from the live puzzle rather than the serialized reference.
			m_puzzle_to_check_for_lock_instance = puzzle_manager.get_puzzle(m_puzzle_to_check_for_lock.get_puzzle_id());
		}
	}

	public SpriteBase get_trade_in_icon_copy(int trade_in_level)
	{
		if (!m_associated_bonus)
		{ return null; }

		// The copy is cached by prefab reference, so asking for a level that maps to the same
		// prefab returns the existing copy without instantiating.
		if (m_trade_in_icon_prefab == m_associated_bonus.get_trade_in_icon_prefab(trade_in_level))
		{
			// cached, return it
			return m_trade_in_icon_copy;
		}
		m_trade_in_icon_prefab = m_associated_bonus.get_trade_in_icon_prefab(trade_in_level);
		if (m_trade_in_icon_prefab == null)
		{ return null; }
		m_trade_in_icon_copy = Object.Instantiate(m_trade_in_icon_prefab) as SpriteBase;
		UnityHelper.set_renderer_recursively(m_trade_in_icon_copy.transform, true);
		foreach(Transform child in m_trade_in_icon_copy.transform)
		{
			TextMesh txtmsh = child.gameObject.GetComponent<TextMesh>();
			// The prefab's text is replaced only when the bonus supplies a non-empty value string
			// for this level.
			if(txtmsh && m_associated_bonus.get_trade_in_value_string(trade_in_level)!= string.Empty)
			{
				txtmsh.text = m_associated_bonus.get_trade_in_value_string(trade_in_level);
			}
		}
		return m_trade_in_icon_copy;
	}
	public SpriteBase get_trade_in_icon_copy()
	{
		return get_trade_in_icon_copy(current_trade_in_level());
	}
	
	/// <summary>
	/// Walks the ranks and subtracts each rank's required trade-ins until the remainder fits. For
	/// example, if ranks need 3, 5 and 10 and total_trade_ins is 6, rank 0 leaves 3, and 3 &lt; 5
	/// gives index 1, level 3, max 5. A total beyond every rank returns the last index with level
	/// equal to max, and without a manager or rank names the result is -1 for all three values.
	/// </summary>
	public int setup_tier_rank_and_get_index(int total_trade_ins, out int rank_level, out int rank_max)
	{
		if (m_trade_in_rank_names == null)
		{
			rank_level = -1;
			rank_max = -1;
			return -1;
		}
		int max_trade_in = 1;	//Initialized to 1 to prevent the compiler warning, should always be set to a new value.
		CollectionSetManager setMgr = CollectionSetManager.get_instance();
		if (setMgr)
		{
			for (int i = 0; i < m_trade_in_rank_names.Length; ++i)
			{
				max_trade_in = setMgr.get_number_of_trade_ins_rank(i);
				if (total_trade_ins < max_trade_in)
				{
					rank_level = total_trade_ins;
					rank_max = max_trade_in;
					return i;
				}
				total_trade_ins -= max_trade_in;
			}
			if (m_trade_in_rank_names.Length > 0)
			{
				max_trade_in = setMgr.get_number_of_trade_ins_rank(m_trade_in_rank_names.Length - 1);
				rank_level = max_trade_in;
				rank_max = max_trade_in;
				return m_trade_in_rank_names.Length - 1;
			}
		}
		// if we reached this point it broke somewhere
		rank_level = -1;
		rank_max = -1;
		return -1;
	}

	public int get_trade_in_rank_cap()
	{
		if (m_trade_in_rank_cap == -1)
		{
			CollectionSetManager setMgr = CollectionSetManager.get_instance();
			if (setMgr)
			{
				m_trade_in_rank_cap = setMgr.get_trade_in_rank_cap();
			}
		}
		return m_trade_in_rank_cap;
	}
	
	private bool can_advance_rank(int rank_index)
	{
		return 
			m_trade_in_rank_names != null &&
			MathHelper.within(rank_index, 0, m_trade_in_rank_names.Length - 1);
	}
	
	/// <summary>
	/// On success, rank_index is moved forward and rank_max becomes the new rank's requirement. On
	/// failure, the index is left as it was and rank_max is that rank's requirement, or -1 when
	/// there is no manager.
	/// </summary>
	public bool try_advancing_rank(ref int rank_index, out int rank_max)
	{
		CollectionSetManager setMgr = CollectionSetManager.get_instance();
		if (setMgr)
		{
			if (can_advance_rank(rank_index))
			{
				rank_index++;
				rank_max = setMgr.get_number_of_trade_ins_rank(rank_index);
				return true;
			}
			rank_max = setMgr.get_number_of_trade_ins_rank(rank_index);
		}
		else
			rank_max = -1;
		return false;
	}

	/// <summary>
	/// Counts the prizes that have at least one collected and treats four or more as a full set.
	/// </summary>
	public bool is_complete_set()
	{
		int num_collected = 0;
		for (int i = 0; i < m_prizes.Length; ++i)
		{
			num_collected += (m_prizes[i].get_num_collected() > 0) ? 1 : 0;
		}
		return (num_collected >= 4); // we have at least 1 of all four prizes
	}

	public void check_completed_pop_up()
	{
		if (is_complete_set() == true && m_set_complete_popped_up == false)
		{
			if (GameUIManagerPaplinko.get_instance_paplinko() != null)
			{
				//get sprite button of type UIActionBtn
				//and change its method to bringin Prize Panel
				GameObject popup = GameUIManagerPaplinko.get_instance_paplinko().popup_event(PopUpManager.PopUpEvent.Prize_Line_Complete);
				
				m_active_popup = popup;
				UIActionBtn popup_button = null;
				// Only direct children are searched, and the first whose name contains "Button" is
				// used.
				foreach (Transform child in popup.transform)
				{
					if (child.name.Contains("Button"))
					{
						popup_button = child.gameObject.GetComponent<UIActionBtn>();
						break;
					}
				}
				
				if (popup_button != null)
				{
					popup_button.scriptWithMethodToInvoke = this;
					// The button calls this method by its name string, so renaming
					// prizeline_complete_popup_button_action stops the popup button from working.
					popup_button.methodToInvoke = "prizeline_complete_popup_button_action";
				}
			}
			m_set_complete_popped_up = true;
		}
	}

	public void prizeline_complete_popup_button_action()
	{
		GameUIManagerPaplinko gameui = GameUIManagerPaplinko.get_instance_paplinko();
		if (gameui != null)
		{
			gameui.destroy_active_popup(m_active_popup);
			gameui.BringIn("PrizesPanel");

			//scroll the Prizes panel to this collection set's page
			if (m_parent_scroll_list != null)
			{
				// m_page_number and m_parent_scroll_list must be set through their setters for
				// this scroll to happen.
				m_parent_scroll_list.ScrollToItem(m_page_number,0);
			}
		}
	}

	public string get_rank_name(int rank_index)
	{
		return (m_trade_in_rank_names != null && MathHelper.within(rank_index,0,m_trade_in_rank_names.Length)) ?
				m_trade_in_rank_names[rank_index] : null;
	}

	public string get_display_name()
	{
		return m_name;
	}
	
 	public string get_internal_name()
	{
		// Produces "CS" followed by the identifier, for example "CS7"; this prefix is part of
		// every save key.
		return "CS" + m_identifier;
	}

	public int get_identifier()
	{
		return m_identifier;
	}

	public BonusItem get_associated_bonus()
	{
		return m_associated_bonus;
	}
	
	public BonusManagerBase.BonusTypes get_associated_bonus_type()
	{
		if (m_associated_bonus == null)
		{
			Debug.LogError("Bonus Type for Collection Type was not set properly.");
		}
		return m_associated_bonus.get_bonus_type();
	}

	public Prize[] get_prizes()
	{
		return m_prizes;
	}

	public bool get_has_traded_once()
	{
		return (m_num_times_traded_in > 0);
	}

	public Puzzle get_lock_puzzle()
	{
		return m_puzzle_to_check_for_lock_instance;
	}

	public void register_tier_changed_handler(GameBase.Int3ValueChangedDelegate cb)
	{
		m_tier_value_changed += cb;
	}
	public void unregister_tier_changed_handler(GameBase.Int3ValueChangedDelegate cb)
	{
		m_tier_value_changed -= cb;
	}
	
	public void register_trade_in_level_changed_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_trade_in_level_changed += cb;
	}

	public void register_trade_in_rank_changed_handler(GameBase.Int3ValueChangedDelegate cb)
	{
		m_trade_in_rank_changed += cb;
	}

	public void register_tier_spent_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_tier_spent += cb;
	}
	public void unregister_tier_spent_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_tier_spent -= cb;
	}


	public void register_prize_traded_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_prize_traded_delegate += cb;
	}
	public void unregister_prize_traded_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_prize_traded_delegate -= cb;
	}

	public int current_tier()
	{
		return m_cached_tier;
	}

	public int current_trade_in_level()
	{
		return m_trade_in_bonus_level;
	}
	
	/// <summary>
	/// Returns the highest lifetime collected count of any single prize, or 0 when there are no
	/// prizes.
	/// </summary>
	public int get_max_ever_collected()
	{
		int max_ever_collected = 0;
		foreach (Prize prize in m_prizes)
		{
			if (prize.get_total_ever_collected() > max_ever_collected)
			{
				max_ever_collected = prize.get_total_ever_collected();
			}
		}
		return max_ever_collected;
	}

	/// <summary>
	/// Sends handlers the set id, the new tier and the change, so a change from 1 to 3 sends diff
	/// 2; nothing is sent when the tier is unchanged.
	/// </summary>
	public void refresh_tier(bool wait)
	{
		int tier = calc_current_tier();
		if (m_cached_tier != tier)
		{
			int diff = tier - m_cached_tier;
			m_cached_tier = tier;
			if (m_tier_value_changed != null)
			{
				m_tier_value_changed(m_identifier, tier, diff);
			}
		}

		if (is_complete_set() == false)
		{
			//collection set not complete, so we can allow the pop up to re appear.
			m_set_complete_popped_up = false;
		}
	}
	
	IEnumerator wait_to_check_popup()
	{
		yield return new WaitForSeconds(5f);
		check_completed_pop_up();
	}
	
	/// <summary>
	/// The tier is the smallest collected count over all present prizes, since each full set needs
	/// one of every prize; counts 2, 5, 1, 3 give tier 1. The 999999 start value stays only when
	/// every entry is null, and then the tier is 0.
	/// </summary>
	private int calc_current_tier()
	{
		if (m_prizes.Length <= 0)
		{
			Debug.LogError("No prizes in collection set");
			return 0;
		}
		
		int lowest_cnt = 999999;
		foreach (Prize prize in m_prizes)
		{
			if (!prize)
			{ continue; }
			
			int prize_cnt = prize.get_num_collected();
			if (prize_cnt < lowest_cnt)
			{
				lowest_cnt = prize_cnt;
			}
		}
		if (lowest_cnt == 999999)
		{ return 0; }
		return lowest_cnt;
	}

	public void increment_prize_collected(CollectionSetManager.RarityTypes prize_rarity, int amount, bool wait)
	{
		bool prize_found = false;
		foreach (Prize prize in m_prizes)
		{
			if (!prize)
			{ continue; }

			// Only the first prize with the requested rarity receives the amount.
			if (prize.get_rarity_type() == prize_rarity)
			{
				prize.increment_num_collected(amount, wait);
				prize_found = true;
				break;
			}
		}
		if (!prize_found)
		{
			Debug.LogWarning("increment_prize_collected Prize not found: " + m_name + "::" + prize_rarity);
		}
	}
	
	/// <summary>
	/// The manager picks the rarity; the result is null when no manager exists or no prize in this
	/// set has that rarity.
	/// </summary>
	public Prize find_random_prize()
	{
		CollectionSetManager collectSetMgr = CollectionSetManager.get_instance();
		if (collectSetMgr)
		{
			CollectionSetManager.RarityTypes rarity = collectSetMgr.compute_rarity_type();
			foreach (Prize prize in m_prizes)
			{
				if (!prize)
				{ continue; }
				
				if (prize.get_rarity_type() == rarity)
				{
					return prize;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The cheat flag skips only the tier check here; decrement_tier still does nothing at tier 0,
	/// so a cheated trade-in with no tier activates the bonus and advances level and rank without
	/// removing prizes.
	/// </summary>
	public void trade_in_tier(bool cheat_trade_in_tier)
	{
		if (!cheat_trade_in_tier && current_tier() <= 0)
		{
			return;
		}
		decrement_tier();
		if (m_associated_bonus)
		{
			// The bonus is activated at the level held before this trade-in, and the level is
			// raised afterwards.
			m_associated_bonus.activate_bonus(m_trade_in_bonus_level);
		}

		if (m_tier_spent != null)
		{
			m_tier_spent(current_tier());
		}
		
		// The level grows by one and is capped at the bonus's highest tier index; with 4 tiers,
		// level 3 stays 3. Handlers are told only when the level actually changes.
		int newLevel = Mathf.Min(m_trade_in_bonus_level+1, get_max_trade_in_level() - 1);
		if (m_trade_in_bonus_level != newLevel && m_trade_in_level_changed != null)
		{
			m_trade_in_level_changed(newLevel);
		}
		m_trade_in_bonus_level = newLevel;

		// Rank progress grows by one up to the rank's requirement; reaching it tries to move to
		// the next rank, and on success progress restarts at 0 and the new rank is reported and
		// logged.
		int rankLevel = Mathf.Min(m_current_rank_level + 1, m_current_rank_max);
		if (rankLevel == m_current_rank_max && try_advancing_rank(ref m_current_rank_index, out m_current_rank_max))
		{
			rankLevel = 0;
			if (m_trade_in_rank_changed != null)
			{
				m_current_rank_level = rankLevel;
				m_trade_in_rank_changed(m_current_rank_index, rankLevel, m_current_rank_max);
				MetricsManager.log_event_with_parameters("Prize::PrizelineRankIncrease",
				                                         "PrizelineName", get_display_name(),
				                                         "RankNumber", string.Empty + m_current_rank_index,
														 "Level", string.Empty + Player.get_instance().get_current_level()
														);
			}
		}
		if (rankLevel != m_current_rank_level && m_trade_in_rank_changed != null)
		{
			m_current_rank_level = rankLevel;
			m_trade_in_rank_changed(m_current_rank_index, rankLevel, m_current_rank_max);
		}
		else
		{
			m_current_rank_level = rankLevel;
		}
		
		// The total is counted even when the level and rank are already capped; saving limits it
		// to the rank cap.
		m_num_times_traded_in++;
	}
	
	/// <summary>
	/// Only the first prize of the given rarity is checked; a later prize of the same rarity is
	/// never looked at.
	/// </summary>
	public bool have_collected_any_of_prize(CollectionSetManager.RarityTypes rarity)
	{
		foreach (Prize prize in m_prizes)
		{
			if (prize.get_rarity_type() == rarity)
			{
				if (prize.get_num_collected() > 0)
				{
					return true;
				}
				else
				{
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the first prize of the given rarity. If it holds fewer than number_of_prizes, nothing
	/// changes and false is returned. Otherwise those prizes are removed and the player gains value
	/// times count in bonus currency; for example, a value of 10 traded three times gives 30.
	/// </summary>
	public bool trade_in_prize(CollectionSetManager.RarityTypes rarity, int number_of_prizes)
	{
		Player player = Player.get_instance();
		CollectionSetManager csm = CollectionSetManager.get_instance();
		if (player && csm)
		{
			foreach (Prize prize in m_prizes)
			{
				if (prize.get_rarity_type() == rarity)
				{
					if(prize.get_num_collected() < number_of_prizes)
					{
						//can not traded prizes if they are less
						break;
					}
					
					int prizeValue = csm.get_prize_trade_in_value(rarity);
					prize.decrement_num_collected(number_of_prizes);
					player.change_current_bonus_currency(prizeValue * number_of_prizes, false, false, true);

					MetricsManager.log_aggregate_event("Coins::Gain25", "Type", 25, "PrizeTrade", prizeValue*number_of_prizes);
					
					if (m_prize_traded_delegate != null)
					{
						m_prize_traded_delegate(number_of_prizes);
					}
					
					return true;
				}
			}
		}
		return false;
	}

	public string get_trade_in_rank_display_string()
	{
		// Adds progress as a whole percentage, so level 3 of max 5 gives the rank name followed by
		// " (60%)". When max is not positive only the name is returned.
		if (m_current_rank_max > 0)
		{
			return get_rank_name(m_current_rank_index) + string.Format(" ({0:0%})", 
			                              (m_current_rank_level / (float)m_current_rank_max));
		}
		return get_rank_name(m_current_rank_index);
	}

	public int get_trade_in_rank_level()
	{
		return m_current_rank_index;
	}

	public int get_max_trade_in_level()
	{
		if (m_associated_bonus)
		{
			return m_associated_bonus.get_num_trade_in_tiers();
		}
		else
		{
			Debug.LogWarning("no associated bonus to get tier from for collection set " + m_name);
		}
		return 0;
	}

	public bool is_collection_locked()
	{
		return m_collection_locked;
	}

	public void unlock_collection_set()
	{
		m_collection_locked = false;
	}

	/// <summary>
	/// Without a lock puzzle instance the lock state is left as it is, which is the default from
	/// init or whatever unlock_collection_set set.
	/// </summary>
	public void check_collection_locked()
	{
		if (m_puzzle_to_check_for_lock_instance != null)
		{
			if (m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() > 0)
			{
				m_collection_locked = false;
			}
			else
			{
				m_collection_locked = true;
			}
		}
	}

	public void add_prizes_to_spawner()
	{
		SpawnerPaplinko sp = SpawnerPaplinko.get_instance_paplinko();
		if (sp)
		{
			// The spawner receives one item per prize, in the same order as m_prizes.
			ItemBase[] itemBases = new ItemBase[m_prizes.Length];
			for (int i = 0; i < itemBases.Length; ++i)
			{
				itemBases[i] = m_prizes[i].get_item();
			}
			sp.add_item_to_spawnable_items_array(ItemBase.ItemType.ITEM_PRIZE, itemBases);
		}
	}
	
	/// <summary>
	/// Removes one of every present prize, which lowers the minimum count and so the tier by one,
	/// but only when the cached tier is above zero.
	/// </summary>
	private void decrement_tier()
	{
		if (current_tier() <= 0)
		{ return; }
		
		foreach (Prize prize in m_prizes)
		{
			if (!prize)
			{ continue; }
			
			prize.decrement_num_collected(1);
		}
	}
	
	/// <summary>
	/// Steps through rarity values 0 to 3 in order and returns the set's prize for each, or null
	/// when the set has no prize of that rarity.
	/// </summary>
	private class RarityEnumerator : IEnumerator
	{
		private CollectionSet m_set_instance;
		/// <summary>
		/// Starts one step before the first rarity because MoveNext increments before Current is
		/// read.
		/// </summary>
		private CollectionSetManager.RarityTypes m_current_rarity = (CollectionSetManager.RarityTypes)(-1);

		public RarityEnumerator(CollectionSet set_instance)
		{
			m_set_instance = set_instance;
		}

		public bool MoveNext()
		{
			m_current_rarity++;
			return (int)m_current_rarity <= 3;
		}
		
		public void Reset()
		{
			m_current_rarity = (CollectionSetManager.RarityTypes)(-1);
		}
		
		public object Current
		{
			get
			{
				return m_set_instance.find_prize_with_rarity(m_current_rarity);
			}
		}
		
	}
	/// <summary>
	/// Shared by every call to GetEnumerator, which resets it, so two loops over the same set at
	/// once share one position.
	/// </summary>
	private RarityEnumerator rarity_enumerator_instance = null;

	public Prize find_prize_with_rarity(CollectionSetManager.RarityTypes rarity_type)
	{
		foreach (Prize prize in m_prizes)
		{
			if (!prize)
			{ continue; }
			
			if (prize.get_rarity_type() == rarity_type)
			{
				return prize;
			}
		}
		return null;
	}
	
	public void save_instance_data(int scene_number)
	{
		for (int i = 0; i < m_prizes.Length; ++i)
		{
			if (m_prizes[i])
			{
				m_prizes[i].save_instance_data(scene_number);
			}
		}

		// Keys take the form "s", then the scene number, then "::", the internal name, "::" and
		// the field name, so each scene and set keeps its own values.
		SaveSystem.SetInt("s"+scene_number+"::"+get_internal_name()+"::m_trade_level", m_trade_in_bonus_level);
		// The trade-in count is limited to the rank cap when saved and again when loaded.
		SaveSystem.SetInt("s"+scene_number+"::"+get_internal_name()+"::m_times_traded", Mathf.Min(m_num_times_traded_in, get_trade_in_rank_cap()));
		SaveSystem.SetInt("s"+scene_number+"::"+get_internal_name()+"::m_set_complete_popped_up", m_set_complete_popped_up ? 1 : 0);
	}

	public void load_instance_data(int scene_number)
	{
		for (int i = 0; i < m_prizes.Length; ++i)
		{
			if (m_prizes[i])
			{
				// Prizes are loaded first so that refresh_tier below computes the tier from the
				// loaded counts.
				m_prizes[i].load_instance_data(scene_number);
			}
		}

		// Each stored value falls back to the current one when its key is missing, except the
		// popup flag, which falls back to false.
		m_trade_in_bonus_level = SaveSystem.GetInt("s"+scene_number+"::"+get_internal_name()+"::m_trade_level", m_trade_in_bonus_level);
		m_num_times_traded_in = Mathf.Min(SaveSystem.GetInt("s"+scene_number+"::"+get_internal_name()+"::m_times_traded", m_num_times_traded_in), get_trade_in_rank_cap());
		m_set_complete_popped_up = SaveSystem.GetInt("s"+scene_number+"::"+get_internal_name()+"::m_set_complete_popped_up", 0) == 0 ? false : true;

		refresh_tier(false);
		
		// The rank index, progress and requirement are not saved; they are rebuilt here from the
		// loaded trade-in count.
		m_current_rank_index = setup_tier_rank_and_get_index(m_num_times_traded_in, out m_current_rank_level, out m_current_rank_max);
	}

	public GameObject get_prize_game_object_by_index(int prize_index)
	{
		Prize result = get_prize_script_by_index(prize_index);
		return (result) ? result.gameObject : null;
	}
	public Prize get_prize_script_by_index(int prize_index)
	{
		// Every out-of-range index logs an error and returns null.
		if (!MathHelper.within(prize_index,0,m_prizes.Length) )
		{
			Debug.LogError("prize_index out of bounds.");
			return null;
		}
		return m_prizes[prize_index];
	}

	public GameObject get_prize_game_object_by_name(string name)
	{
		Prize result = get_prize_script_by_name(name);
		return (result) ? result.gameObject : null;
	}
	public Prize get_prize_script_by_name(string name)
	{
		foreach (Prize prize in m_prizes)
		{
			if (prize.get_name() == name)
			{
				return prize;
			}
		}
		return null;
	}

	public void set_parent_scroll_list(UIScrollList parent_scroll_list)
	{
		m_parent_scroll_list = parent_scroll_list;
	}

	public void set_page_number(int page_number)
	{
		m_page_number = page_number;
	}

    /// <summary>
    /// Enables foreach over the set, giving one entry per rarity from 0 to 3 in order.
    /// </summary>
    public IEnumerator GetEnumerator()
	{
		if (rarity_enumerator_instance == null)
		{
			rarity_enumerator_instance = new RarityEnumerator(this);
		}
		else
		{
			rarity_enumerator_instance.Reset();
		}
		return rarity_enumerator_instance;
    }


}
