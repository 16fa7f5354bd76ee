/*
 * Builds a hidden debug menu. Start wires this object's UIActionBtn to toggle_menu and fills
 * m_scroll_list with one item per label, each set to invoke, by name on this component, the cheat
 * method given by its matching string. The cheats call into game singletons such as Player,
 * PuzzleManager, the spawner and CollectionSetManager to grant resources, progress, bonuses and
 * items. Starting the menu also records in SaveSystem that it was used, even if no cheat is ever
 * chosen.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatMenu : MonoBehaviour
{
    #region Variables
        #region Exposed
    //sets up reflection in inspector
    [SerializeField]
    private UIScrollList m_scroll_list;
    [SerializeField]
    private UIListItem m_list_item_prefab;
    [SerializeField]
    private Transform m_spawn_threshold;
    [SerializeField]
    BonusItemBallSpill m_ball_spill_prefab;
    [SerializeField]
    BonusItemStopper m_stopper_prefab;
    [SerializeField]
    private BonusItemPointBoost m_point_boost_prefab;
    [SerializeField]
    BonusItemPegExplosion m_peg_explosion_prefab;
        #endregion
    #endregion

    #region Unity
 	// Use this for initialization
	public void Start ()
    {
        // Clicks on this object's UIActionBtn call toggle_menu, which is looked up by name on this
        // component.
        UIActionBtn btn = GetComponent<UIActionBtn>();
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "toggle_menu";
        // Keys are the visible labels and values are method names on this class. Add throws on a
        // repeated label, and renaming a cheat method means changing its string here too.
        System.Collections.Generic.Dictionary<string, string> contents = new System.Collections.Generic.Dictionary<string, string>();
        contents.Add("Min Consumables", "min_consumables");
        contents.Add("Max Consumables", "max_consumables");
        contents.Add("100 Consumables", "one_hundred_consumables");
        contents.Add("Add 1000 Coins", "add_coins");
        contents.Add("Add 5 Paplinko Bucks", "add_paplinko_bucks");
        contents.Add("Level Up", "level_up");
        contents.Add("Enable Bucket Spawn", "enable_bucket_spawn");
        contents.Add("Add Puzzle Piece", "add_puzzle_piece");
        contents.Add("99% Puzzle", "ninety_nine_percent_puzzle");
        contents.Add("Finish Curr Puzzle", "complete_current_puzzle");
        contents.Add("Ball Spill", "ball_spill");
        contents.Add("Stopper", "stopper");
        contents.Add("Point Boost", "point_boost");
        contents.Add("Peg Explosion", "peg_explosion");
        contents.Add("Collect All", "collect_all");
        contents.Add("Spawn Random Box", "spawn_random_box");
        contents.Add("Spawn Random Prize", "spawn_random_prize");
        contents.Add("Spawn Rare Prize", "spawn_rare_prize");
        contents.Add("Spawn Puzzle Piece", "spawn_puzzle_piece");
        contents.Add("Unlock Everything", "unlock_everything");
        contents.Add("Trade In Prizeline 1", "trade_in_prizeline_1");
        contents.Add("Increase Multiplier", "increase_multiplier");
        contents.Add("Fake Save Corrupt", "fake_save_file_corruption");
        populate_scroll_list(m_scroll_list, contents);
        // Selects the first entry, then hides the whole list hierarchy; it stays hidden until
        // toggle_menu runs.
        m_scroll_list.SetSelectedItem(0);
        m_scroll_list.gameObject.SetActiveRecursively(false);

        SaveSystem.SetBool("cheats::has_used_cheat_menu", true);
    }

    public UIScrollList create_scroll_list(GameObject parent, Vector3 position, int view_x, int view_y)
    {
        // Builds a vertical, top-left aligned list with the given viewable size, placed under
        // parent at a local position.
        GameObject list_go = new GameObject("CheatList");
        UIScrollList scroll_list = list_go.AddComponent<UIScrollList>();
        scroll_list.viewableArea.x = view_x;
        scroll_list.viewableArea.y = view_y;
        scroll_list.orientation = UIScrollList.ORIENTATION.VERTICAL;
        scroll_list.alignment = UIScrollList.ALIGNMENT.LEFT_TOP;
        list_go.transform.parent = parent.transform;
        list_go.transform.localPosition = position;
        return scroll_list;
    }

    public void populate_scroll_list(UIScrollList scroll_list, Dictionary<string, string> function_dictionary)
    {
        foreach (KeyValuePair<string, string> entry in function_dictionary)
        {
            create_scroll_list_item(scroll_list, entry.Key, entry.Value);
        }
    }

    public UIListItem create_scroll_list_item(UIScrollList scroll_list, string text, string method)
    {
        // Each item is created from m_list_item_prefab and, when chosen, calls the method named by
        // method on this component.
        UIListItem new_item = m_scroll_list.CreateItem(m_list_item_prefab.gameObject) as UIListItem;
        new_item.scriptWithMethodToInvoke = this;
        new_item.methodToInvoke = method;
        // Only direct children are searched, and every direct child with a TextMesh gets the same
        // label.
        foreach (Transform child in new_item.gameObject.transform)
        {

            TextMesh child_tm = child.GetComponent<TextMesh>();
            if (child_tm != null)
                child_tm.text = text;
        }

        return new_item;
    }
	
	#endregion
    #region List Control

    public void toggle_menu()
    {
        // Flips the whole list hierarchy based on the root object's current active flag.
        m_scroll_list.gameObject.SetActiveRecursively(!m_scroll_list.gameObject.active);
    }
    #endregion
    #region Cheats
    public void min_consumables()
    {
        if (Player.get_instance() != null)
            Player.get_instance().decrement_current_consumable(Player.get_instance().get_current_consumable_count() - 1);
    }

    public void max_consumables()
    {
        if (Player.get_instance() != null)
            Player.get_instance().increment_current_consumable(9999, true, true);
    }

    public void one_hundred_consumables()
    {
        if (Player.get_instance() != null)
            Player.get_instance().increment_current_consumable(100, false, true);
    }

    public void add_coins()
    {
        if (Player.get_instance() != null)
            Player.get_instance().change_current_bonus_currency(1000, false, false, true);
    }

    public void add_paplinko_bucks()
    {
        if (Player.get_instance() != null)
            Player.get_instance().change_current_premium_currency(5, true);
    }

    public void level_up()
    {
        if (Player.get_instance() != null)
            Player.get_instance().gain_xp(Player.get_instance().get_xp_to_next(), false);
    }

    public void enable_bucket_spawn()
    {
        // These are fixed absolute values, so repeated calls change nothing further.
        m_spawn_threshold.localPosition = new Vector3(0.00f, -12.36f, 0);
        m_spawn_threshold.parent.localPosition = new Vector3(0, 2.46f, 0f);
        m_spawn_threshold.parent.localScale = new Vector3(2f, 1.0127f, 0.777089f);
    }

    public void add_puzzle_piece()
    {
        if (PuzzleManager.get_instance() != null)
        {
            // calculate_current_puzzle_piece picks a piece before redeem_current_puzzle_piece
            // claims it; the loops below repeat this same pair.
            PuzzleManager.get_instance().calculate_current_puzzle_piece();
            PuzzleManager.get_instance().redeem_current_puzzle_piece();
        }
    }

    public void ninety_nine_percent_puzzle()
    {
        if (PuzzleManager.get_instance() != null)
        {
            // The loop count is the missing share of the puzzle times 99, truncated: a completion
            // ratio of 0.25 gives 0.75 × 99 = 74.25, so 74 pieces.
            int iter = (int)((1.0f - PuzzleManager.get_instance().get_completion_ratio()) * 99);
            for (int i = 0; i < iter; ++i)
            {
                PuzzleManager.get_instance().calculate_current_puzzle_piece();
                PuzzleManager.get_instance().redeem_current_puzzle_piece();
            }
        }
    }

    public void complete_current_puzzle()
    {
        if (PuzzleManager.get_instance() != null)
        {
            // Same as above but times 100: a ratio of 0.25 gives 75 pieces, and 0.333 gives 66.7,
            // truncated to 66.
            int iter = (int)((1.0f - PuzzleManager.get_instance().get_completion_ratio()) * 100);
            for (int i = 0; i < iter; ++i)
            {
                PuzzleManager.get_instance().calculate_current_puzzle_piece();
                PuzzleManager.get_instance().redeem_current_puzzle_piece();
            }
        }
    }

    public void ball_spill()
    {
        // The instance is destroyed right after activation. Destroy takes effect at the end of the
        // frame, so activate_bonus runs on a live object.
        BonusItemBallSpill bonus = GameObject.Instantiate(m_ball_spill_prefab) as BonusItemBallSpill;
        bonus.activate_bonus();
        GameObject.Destroy(bonus.gameObject);
    }

    public void stopper()
    {
        BonusItemStopper bonus = GameObject.Instantiate(m_stopper_prefab) as BonusItemStopper;
        bonus.activate_bonus();
        GameObject.Destroy(bonus.gameObject);
    }

    public void point_boost()
    {
        BonusItemPointBoost bonus = GameObject.Instantiate(m_point_boost_prefab) as BonusItemPointBoost;
        // Unlike ball_spill and stopper, this instance stays in the scene after activation.
        bonus.activate_bonus();
    }

    public void peg_explosion()
    {
        BonusItemPegExplosion bonus = GameObject.Instantiate(m_peg_explosion_prefab) as BonusItemPegExplosion;
        bonus.activate_bonus();
    }

    public void collect_all()
    {
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            SpawnerPaplinko.get_instance_paplinko().collect_all_no_miss_penalty();
        }
    }

    public void spawn_random_box()
    {
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            // Random.Range with int bounds excludes the maximum, so the bucket index is 0 to 4.
            int random_collect = UnityEngine.Random.Range(0, 5);
            SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket(random_collect);
            SpawnerPaplinko.get_instance_paplinko().spawn_item(ItemBase.ItemType.ITEM_BONUS, 0, 8, true, true, true);
        }
    }

    public void spawn_random_prize()
    {
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            int random_collect = UnityEngine.Random.Range(0, 5);
            SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket(random_collect);
            if (CollectionSetManager.get_instance() != null)
            {
                // The prize is created only after a bucket collection, and only when
                // CollectionSetManager exists.
                CollectionSetManager.get_instance().create_random_prize(true, false);
            }
        }
    }

    public void spawn_rare_prize()
    {
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            int random_collect = UnityEngine.Random.Range(0, 5);
            SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket(random_collect);
            if (CollectionSetManager.get_instance() != null)
            {
                CollectionSetManager.get_instance().create_random_prize_of_rarity(CollectionSetManager.RarityTypes.VERY_RARE);
            }
        }
    }

    public void spawn_puzzle_piece()
    {
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            int random_collect = UnityEngine.Random.Range(0, 5);
            SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket(random_collect);
            SpawnerPaplinko.get_instance_paplinko().spawn_random_item_of_type(ItemBase.ItemType.ITEM_PUZZLE);
        }
    }

    public void unlock_everything()
    {
        Player player = Player.get_instance();
        if (player != null)
        {
            // Repeats level_up's step until the player reports level 27 or higher.
            while (player.get_current_level() < 27)
            {
                player.gain_xp(Player.get_instance().get_xp_to_next(), false);
            }
        }

        PuzzleManager puzzle_manager = PuzzleManager.get_instance();

        if (puzzle_manager)
        {
            // Six rounds, each finishing the current puzzle with complete_current_puzzle's formula
            // and then moving to the next uncompleted puzzle.
            for (int j = 0; j < 6; ++j)
            {
                int iter = (int)((1.0f - puzzle_manager.get_completion_ratio()) * 100);
                for (int i = 0; i < iter; ++i)
                {
                    puzzle_manager.calculate_current_puzzle_piece();
                    puzzle_manager.redeem_current_puzzle_piece();
                }
                puzzle_manager.set_next_uncompleted_puzzle_as_current();
            }
        }
    }

    private void trade_in_prizeline_1()
    {
        CollectionSetManager cs_manager = CollectionSetManager.get_instance();

        if (cs_manager)
        {
            // Acts on the first collection set that get_collection_sets returns.
            CollectionSet cs = cs_manager.get_collection_sets()[0];
            cs.trade_in_tier(true);
        }
    }

    private void increase_multiplier()
    {
        GamePaplinko game = GamePaplinko.get_instance_paplinko();

        if (game)
        {
            // Adds 1.0 to the score multiplier through the game singleton.
            game.add_to_score_multiplier(1.0f, true);
        }
    }

    private void fake_save_file_corruption()
    {
        // Writes straight to PlayerPrefs instead of going through SaveSystem, setting the
        // GameBase::number_of_runs key to 0.
        PlayerPrefs.SetInt("GameBase::number_of_runs", 0);
    }

    #endregion
}
