using System;
using UnityEngine;

public class CollectionSetManager : MonoBehaviour
{
    public enum RarityTypes
    {
        COMMON = 0,
        NORMAL,
        RARE,
        VERY_RARE
    }

    [SerializeField]
    private int[] m_chance_to_spawn_prizes = { 40, 20, 20, 20 };

    [SerializeField]
    private int[] m_rank_trade_in_tiers;

    [SerializeField]
    private int[] m_prize_trade_in_value = { 1, 1, 2, 3 };

    [SerializeField]
    private float m_prize_weight_factor = 25f;

    [SerializeField]
    private AchievementSystem.AchievementCallDescription m_prizes_collected_achievements;

    [SerializeField]
    private AchievementSystem.AchievementCallDescription m_prizes_traded_achievements;

    [SerializeField]
    private AchievementSystem.AchievementCallDescription m_prizelines_traded_achievements;

    [SerializeField]
    private AchievementSystem.AchievementCallDescription m_collection_tier_maxed_achievements;

    // One index for each rarity.
    private int[] m_prize_percent_chance;

    private CollectionSet[] m_collection_sets;
    private SpawnerBase m_spawner_ref;
    
    private bool m_has_displayed_prize_line_collected_help = false;
    
    private int m_last_prize_collected_id = 0;
    private int m_times_gone_to_prize_screen = 0;
    private GameBase.NoArgumentDelegate m_prize_collected_delegate;

    private bool m_has_loaded = false;

    public void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one CollectionSetManager in scene");
        }
    }

    public static CollectionSetManager get_instance()
    {
        return s_instance;
    }

    private static CollectionSetManager s_instance  = null;

    /// <summary>
    /// Initializes values of this class, should only be called once.
    /// </summary>
    /// <param name="spawner">a reference to the current spawner used to make prizes</param>
    public void init(SpawnerBase spawner, PuzzleManager puzzle_manager)
    {
        m_spawner_ref = spawner;

        m_collection_sets = gameObject.GetComponentsInChildren<CollectionSet>();
        
        // Sort by identifier so that find_collection_script_with_id can index the array by id
        // directly. GetComponentsInChildren follows hierarchy order, which may not match id order.
        System.Array.Sort(m_collection_sets, (cset1, cset2) => cset1.get_identifier().CompareTo(cset2.get_identifier()));

        for (int i = 0; i < m_collection_sets.Length; i++)
        {
            if (m_collection_sets[i])
            {
                m_collection_sets[i].init(this, puzzle_manager);
                m_collection_sets[i].register_prize_traded_handler(check_prize_traded);
                m_collection_sets[i].register_tier_spent_handler(check_collection_set_traded);
                m_collection_sets[i].register_trade_in_rank_changed_handler(check_collection_tier_advanced);
            }
        }

        // Build running totals from the per-rarity weights. With the defaults {40,20,20,20} this
        // gives {40,60,80,100}, and the last entry is the roll range.
        m_prize_percent_chance = new int[m_chance_to_spawn_prizes.Length];
        for (int i = 0; i < m_chance_to_spawn_prizes.Length; i++)
        {
            m_prize_percent_chance[i] = m_chance_to_spawn_prizes[i];
            if (i > 0)
            {
                m_prize_percent_chance[i] += m_prize_percent_chance[i - 1];
            }
        }
    }

    /// <summary>
    /// Ensures any setup between objects is done.  Should be called AFTER objects have been init()'ed
    /// </summary>
    public void post_init()
    {
        foreach (CollectionSet set in m_collection_sets)
        {
            if (set)
            {
                // Register handler for tier changes.
                set.register_tier_changed_handler(on_prize_line_collected);
            }
        }
    }

    /// <summary>
    /// Handles updating any data based on a prize line being increased.
    /// </summary>
    private void on_prize_line_collected(int set_idx, int new_tier, int tier_delta)
    {
        if (tier_delta > 0)
        {
        }
    }

    /// <summary>
    /// Returns a list containing all prize collection sets.
    /// </summary>
    public CollectionSet[] get_collection_sets()
    {
        return m_collection_sets;
    }

    /// <summary>
    /// Returns a random rarity type based on weights set from inspector.
    /// </summary>
    public RarityTypes compute_rarity_type()
    {
        // The integer Range excludes its upper bound, so the roll falls in [0, total-1]. With the
        // defaults that is 0..99.
        int random_weight = UnityEngine.Random.Range(0, m_prize_percent_chance[m_prize_percent_chance.Length - 1]);

        int rarity_index = 0;
        // The loop stops before VERY_RARE, so any roll that passes every earlier bucket falls
        // through to VERY_RARE. The last running total is never compared.
        for (; rarity_index < (int)RarityTypes.VERY_RARE; rarity_index++)
        {
            // A roll of 39 gives COMMON, 40 gives NORMAL, and 99 gives VERY_RARE under the default
            // weights.
            if (random_weight < m_prize_percent_chance[rarity_index])
            {
                break;
            }
        }

        return (RarityTypes)rarity_index;
    }

    /// <summary>
    /// Creates and returns a randomly generated prize.
    /// </summary>
    /// <returns>a reference to the newly created prize</returns>
    public ItemBase create_random_prize(bool use_limit = true, bool choose_light_items = false)
    {
        // Determine which prize to make
        ItemBase.ItemDescription prize_description = choose_random_prize();

        if (prize_description != null)
        {
            // Only rarity is carried as the item identifier, so the spawner resolves the exact
            // prize from the collection id plus rarity.
            return m_spawner_ref.spawn_item(prize_description.item_type, prize_description.collection_identifier, prize_description.item_identifier, true, true, true);
        }

        return null;
    }

    /// <summary>
    /// Chooses a random prize based on current weights since the last collected prize.
    /// </summary>
    /// <returns>a description of the chosen prize, or null if none was chosen</returns>
    public ItemBase.ItemDescription choose_random_prize()
    {
        // Prizes in the most-collected unlocked set get no bonus. Prizes collected less often get
        // extra weight in proportion to how far they trail that maximum.
        int max_collected = 0;

        // create a list of items not collected mapped to chance.

        // find MAX collected for collection.
        foreach (CollectionSet a_set in m_collection_sets)
        {
            // Locked sets are excluded from the maximum, from weighting and from the roll. All
            // three passes must apply the same filter, or the roll total will not match the
            // chances that are walked.
            if (!a_set.is_collection_locked())
            {
                int num_items = a_set.get_max_ever_collected();
                if (num_items > max_collected)
                {
                    max_collected = num_items;
                }
            }
        }

        // determine amount each one is underminded by
        float resultant_total = 0.0f;
        // Divisor must be at least 1 to avoid dividing by zero.
        float modifier = m_prize_weight_factor / (float)Mathf.Max(1, max_collected);

        foreach (CollectionSet a_set in m_collection_sets)
        {
            if (!a_set.is_collection_locked())
            {
                foreach (Prize a_prize in a_set.get_prizes())
                {
                    int colelcted_count = a_prize.get_total_ever_collected();
                    // Chance is (max - collected) * factor/max + base rarity weight. For example,
                    // with max 4, factor 25, collected 1 and COMMON base 40: 3 * 6.25 + 40 =
                    // 58.75. It can go below the base, or negative, for a prize whose lifetime
                    // count exceeds the set-level maximum.
                    float resultant_chance = ((float)max_collected - (float)colelcted_count) * modifier + m_chance_to_spawn_prizes[(int)a_prize.get_rarity_type()];

                    // The chance is cached on the prize so that the roll pass below reads the same
                    // values that were summed here.
                    a_prize.set_current_chance(resultant_chance);
                    resultant_total += resultant_chance;
                }
            }

        }

        // roll for the item in the list.
        Prize chosen_prize = null;

        // If every set is locked, the total is 0, no prize matches, and null is returned.
        float dart = UnityEngine.Random.Range(0.0f, resultant_total);

        foreach (CollectionSet a_set in m_collection_sets)
        {
            if (!a_set.is_collection_locked())
            {
                foreach (Prize a_prize in a_set.get_prizes())
                {
                    float prize_chacne = a_prize.get_current_chance();
                    // Subtract each prize's chance from the dart until it lands inside one. This
                    // is a linear walk over the cumulative distribution.
                    if (dart < prize_chacne)
                    {
                        chosen_prize = a_prize;
                        break;
                    }
                    dart -= prize_chacne;
                }

                // The inner break only exits the prize loop, so the set loop needs its own break.
                if (chosen_prize)
                {
                    break;
                }

            }

        }

        if (chosen_prize)
        {
            ItemBase.ItemDescription item_description = new ItemBase.ItemDescription();
            item_description.item_type = ItemBase.ItemType.ITEM_PRIZE;
            item_description.collection_identifier = chosen_prize.get_collection_id();
            // The item identifier is the rarity index, not a per-prize index. This assumes each
            // set holds at most one prize per rarity.
            item_description.item_identifier = (int)chosen_prize.get_rarity_type();

            return item_description;
        }
        return null;
    }

    /// <summary>
    /// Creates a prize of specified rarity.
    /// </summary>
    public ItemBase create_random_prize_of_rarity(RarityTypes rarity)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }

        // Both flags are ignored by find_random_collection_set, so this only picks among unlocked
        // sets.
        CollectionSet random_set = find_random_collection_set(false, false);
        if (!random_set)
        {
            // Random set not found.
            return null;
        }

        Prize prize_ref = random_set.find_prize_with_rarity(rarity);

        if (prize_ref)
        {
            return m_spawner_ref.spawn_item(ItemBase.ItemType.ITEM_PRIZE, prize_ref.get_collection_id(), (int)prize_ref.get_rarity_type(), true, true, true);
        }

        Debug.LogError("cannot find prize with rarity: " + rarity);

        return null;
    }

    /// <summary>
    /// Creates a prize of specified name.
    /// </summary>
    public ItemBase create_prize_with_name(string prize_name)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }

        foreach (CollectionSet a_set in m_collection_sets)
        {
            if (!a_set)
            {
                continue;
            }

            foreach (Prize a_prize in a_set.get_prizes())
            {
                if (!a_prize)
                {
                    continue;
                }
                
                if (a_prize.get_name() == prize_name)
                {
                    return m_spawner_ref.spawn_item(ItemBase.ItemType.ITEM_PRIZE, a_prize.get_collection_id(), (int)a_prize.get_rarity_type(), true, true, true);
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Creates a prize of the given rarity within the given collection.
    /// </summary>
    public ItemBase create_prize_with_collection_id_and_prize_rarity(int collection_id, RarityTypes rarity)
    {
        if (!m_spawner_ref)
        {
            Debug.LogError("No spawner reference in CollectionSetManager!");
            return null;
        }

        // The id is only range-checked. The spawner is trusted to find a prize of this rarity in
        // that collection.
        if (MathHelper.within(collection_id, 0, m_collection_sets.Length))
        {
            return m_spawner_ref.spawn_item(ItemBase.ItemType.ITEM_PRIZE, collection_id, (int)rarity, true, true, true);
        }

        return null;
    }

    /// <summary>
    /// Locates a random collection that is not locked.
    /// </summary>
    /// <returns>the random collection, or null if none is available</returns>
    private CollectionSet find_random_collection_set(bool light_only, bool include_locked)
    {
        System.Collections.Generic.List<CollectionSet> tempList = new System.Collections.Generic.List<CollectionSet>();

        // determine the pool of valid choices
        for (int i = 0; i < m_collection_sets.Length; i++)
        {
            // Lock state is refreshed here before reading, while choose_random_prize reads the
            // cached state without refreshing.
            m_collection_sets[i].check_collection_locked();
            if (m_collection_sets[i].is_collection_locked() == false)
            {
                tempList.Add(m_collection_sets[i]);
            }
        }

        // With an empty list, Range(0,0) returns 0. The Count check guards the index.
        int random_index = UnityEngine.Random.Range(0, tempList.Count);
        
        if (tempList.Count > 0 && tempList[random_index] != null)
        {
            return tempList[random_index];
        }

        Debug.LogWarning("Unable to find a random collection");
        return null;
    }

    /// <summary>
    /// Determines the CollectionSet associated with the passed identifier.  
    /// If one is not found, null is returned.
    /// </summary>
    public CollectionSet find_collection_set(int collection_set_id)
    {
        if (!MathHelper.within(collection_set_id, 0, m_collection_sets.Length))
        {
            return null;
        }

        return find_collection_script_with_id(collection_set_id);
    }

    public int find_collection_set_tier(int collection_set_id)
    {
        CollectionSet set = find_collection_set(collection_set_id);

        if (set)
        {
            int current_tier = set.current_tier(); 
            return current_tier;
        }
        else
        {
            return 0;
        }
    }

    public int get_trade_in_rank_cap()
    {
        int rank_cap = 0;
        // The cap is the total number of trade-ins across all ranks.
        for (int i = 0; i < m_rank_trade_in_tiers.Length; i++)
        {
            rank_cap += m_rank_trade_in_tiers[i];
        }

        return rank_cap;
    }

    public int get_number_of_trade_ins_rank(int rank)
    {
        if (MathHelper.within(rank, 0, m_rank_trade_in_tiers.Length))
        {
            return m_rank_trade_in_tiers[rank];
        }
    
       // -1 signals an out-of-range rank to callers.
       return -1;
    }

    public int get_rank_count()
    {
        return m_rank_trade_in_tiers.Length;
    }

    public int get_prize_trade_in_value(RarityTypes rarity)
    {
        // Indexed by rarity with no bounds check, so the inspector array must have an entry for
        // every rarity.
        return m_prize_trade_in_value[(int)rarity];
    }

    public void check_completed_pop_up(int collection_id)
    {
        if (m_collection_sets.Length <= 0)
        {
            Debug.LogError("No collection sets set up");
            return;
        }

        CollectionSet set = find_collection_script_with_id(collection_id);
        if (set)
        {
            set.check_completed_pop_up();
        }
    }

    /// <summary>
    /// Adds collected prizes of the given rarity to the given collection.
    /// </summary>
    public void increment_prize(int collection_id, RarityTypes prize_rarity, int amount, bool wait)
    {
        if (m_collection_sets.Length <= 0)
        {
            Debug.LogError("No collection sets set up");
            return;
        }

        CollectionSet collection_set = find_collection_script_with_id(collection_id);
        if (collection_set)
        {
            m_last_prize_collected_id = collection_id;
            // The delegate fires and the achievement is checked after the set has updated, so
            // listeners see the new counts.
            collection_set.increment_prize_collected(prize_rarity, amount, wait);
            
            if (m_prize_collected_delegate != null)
            {
                m_prize_collected_delegate();
            }

            if (collection_set.is_complete_set())
            {
                MetricsManager.log_event_with_parameters("Prize::PrizelineComplete", "PrizelineName", collection_set.get_display_name(), "Level", ""+Player.get_instance().get_current_level());
            }
        }
        else
        {
            Debug.LogWarning("increment_prize() collection type not found " + collection_id);
        }

        // This runs even when the collection id was not found, so the collected achievement can
        // advance without any prize being recorded.
        AchievementSystem.check_achievement(amount, m_prizes_collected_achievements);
    }

    /// <summary>
    /// Checks an indicated collection_id for completion, and adds a star event for a help tip.
    /// The completed prize line tip is only shown once.  A tip is also shown while no prizes have been collected.
    /// </summary>
    public void check_star_event(int collection_id)
    {
        if (m_collection_sets.Length <= 0)
        {
            Debug.LogError("No collection sets set up");
            return;
        }
        // If a collection line just became complete.  Provide this tip.

        CollectionSet collection_set = find_collection_script_with_id(collection_id);
        if (collection_set &&
            collection_set.is_complete_set() &&
            !m_has_displayed_prize_line_collected_help)
        {
            GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if ((ui_manager != null) && ui_manager.helptips_enabled())
            {
                ui_manager.add_star_event(StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP);
                MetricsManager.log_event("HelperStar::ContextButtonPoint");

                m_has_displayed_prize_line_collected_help = true;
            }
        }

        // If the player hasn't collected any prizes yet.  Provide this tip.
        if (m_prizes_collected_achievements.get_current_amount() == 0)
        {
            GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if ((ui_manager != null) && ui_manager.helptips_enabled())
            {
                ui_manager.add_star_event(StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP);
                MetricsManager.log_event("HelperStar::ContextButtonPoint");
            }
        }
    }

    /// <summary>
    /// Register a handler for prize changes. 
    /// </summary>
    public void register_prize_changed_delegate(GameBase.NoArgumentDelegate prize_collected_delegate)
    {
        m_prize_collected_delegate += prize_collected_delegate;
    }

    public void unregister_prize_changed_delegate(GameBase.NoArgumentDelegate prize_collected_delegate)
    {
        m_prize_collected_delegate -= prize_collected_delegate;
    }


    /// <summary>
    /// Save / Load data fields
    /// </summary>
    public void save_instance_data(int scene_number)
    {
        // Set data is only written after a load, so default values never overwrite saved progress.
        // Achievement counters and the screen count are saved regardless.
        if (m_has_loaded)
        {
            foreach (CollectionSet collection_set in m_collection_sets)
            {
                if (collection_set)
                {
                    collection_set.save_instance_data(scene_number);
                }
            }
        }

        m_prizes_collected_achievements.save_instance_data("CSM::przs_coll");
        m_prizelines_traded_achievements.save_instance_data("CSM::prln_trd");
        m_prizes_traded_achievements.save_instance_data("CSM::przs_trd");
        m_collection_tier_maxed_achievements.save_instance_data("CSM::prln_mxd");
        
        SaveSystem.SetInt("CSM::tms_opnd", m_times_gone_to_prize_screen);
    }

    public void load_instance_data(int scene_number)
    {
        foreach (CollectionSet collection_set in m_collection_sets)
        {
            if (collection_set)
            {
                collection_set.load_instance_data(scene_number);
            }
        }

        m_prizes_collected_achievements.load_instance_data("CSM::przs_coll", 0);
        m_prizelines_traded_achievements.load_instance_data("CSM::prln_trd", 0);
        m_prizes_traded_achievements.load_instance_data("CSM::przs_trd", 0);
        m_collection_tier_maxed_achievements.load_instance_data("CSM::prln_mxd", 0);

        // The current in-memory count is the fallback when no saved value exists.
        m_times_gone_to_prize_screen = SaveSystem.GetInt("CSM::tms_opnd", m_times_gone_to_prize_screen);

        // This unlocks saving of set data in save_instance_data.
        m_has_loaded = true;
    }

    /// <summary>
    /// Locates a collection_set script based on a provided index represented on the list in the scene
    /// Does not care about ID and fails if the index is out of bounds.
    /// </summary>
    /// <param name="collection_index">The collection set index.</param>
    /// <returns></returns>
    public CollectionSet find_collection_script(int collection_index)
    {
        if (!MathHelper.within(collection_index, 0, m_collection_sets.Length))
        {
            Debug.LogWarning("collection_set_index is out of bounds.");
            return null;
        }

        return m_collection_sets[collection_index];
    }

    /// <summary>
    /// Locates a collection_set based on an id.  We will assume that the collection
    /// objects are stored in order of their ID from 0 - collections.Length
    /// </summary>
    /// <param name="collection_id">The collection id.</param>
    /// <returns></returns>
    public CollectionSet find_collection_script_with_id(int collection_id)
    {
        if (MathHelper.within(collection_id, 0, m_collection_sets.Length))
        {
            // This relies on the id-sorted order set in init. Gaps or duplicates in ids would
            // return the wrong set.
            return m_collection_sets[collection_id];
        }
        return null;
    }

    /// <summary>
    /// Returns the collection set id that defined the most recent prize type collected.
    /// </summary>
    public int get_last_collection_set_id()
    {
        return m_last_prize_collected_id;
    }

    private void check_collection_set_traded(int rank)
    {
        AchievementSystem.check_achievement(1, m_prizelines_traded_achievements);
    }

    private void check_prize_traded(int number_traded_in)
    {
        AchievementSystem.check_achievement(number_traded_in, m_prizes_traded_achievements);
    }

    private void check_collection_tier_advanced(int rank, int level_within_rank, int max_levels_in_rank)
    {
        // The tier-maxed achievement fires only when entering the first level of the last rank.
        // Later level changes within that rank do not count again.
        if (rank == m_rank_trade_in_tiers.Length - 1 &&
            level_within_rank == 0)
        {
            // Player reached the last rank.
            AchievementSystem.check_achievement(1, m_collection_tier_maxed_achievements);
        }
    }

    public void increment_times_gone_to_prize_screen()
    {
        ++m_times_gone_to_prize_screen;
    }

    public int get_times_gone_to_prize_screen()
    {
        return m_times_gone_to_prize_screen;
    }
}
