/*
 * Tracks one collectible puzzle whose pieces are scene GameObjects. Pieces are drawn one at a time
 * at random from a list of spawnable indices, spawned as an item, then redeemed: the piece is
 * painted with the puzzle material and marked in a bit array. When no spawnable indices remain,
 * redeeming grants the completion bonus, raises the completion rank up to the bonus's tier count,
 * saves progress under a scene-and-id key prefix and raises an event to registered handlers. init
 * must run first because it creates the spawnable list. load_instance_data builds the bit array
 * that redeeming, resetting and set_puzzle_materials rely on.
 */
using System.Runtime.CompilerServices;
 using System.Collections;
 using System.Collections.Generic;
 using UnityEngine;
 
 public class Puzzle : MonoBehaviour
 {
     [SerializeField]
     private int m_puzzle_id = -1;
     [SerializeField]
     private string m_puzzle_name = "DEFAULT PUZZLE NAME";
     [SerializeField]
     private int m_story_number;
     [SerializeField]
     private Material m_puzzle_material;
     [SerializeField]
     private BonusItem m_puzzle_completion_bonus;
     /// <summary>
     /// Only this puzzle's id is read, to find the matching live instance in set_puzzle_for_lock.
     /// </summary>
     [SerializeField]
     private Puzzle m_puzzle_to_check_for_lock;

    /// <summary>
    /// Stays null if no instance matched, and then check_puzzle_locked leaves the lock state as it
    /// was.
    /// </summary>
    private Puzzle m_puzzle_to_check_for_lock_instantiated;
     [SerializeField]
     private PackedSprite m_puzzle_scene_icon;
     [SerializeField]
     private PackedSprite m_puzzle_title_icon;
     [SerializeField]
     private PackedSprite m_puzzle_menu_icon;
     [SerializeField]
     private string m_puzzle_scene_number_text;
     [SerializeField]
     private PackedSprite m_unlock_reward_sprite;
     [SerializeField]
     private bool m_final_puzzle_in_story;
     
     private GameObject[] m_puzzle_piece_list;
     /// <summary>
     /// Holds indices that are neither collected nor the current choice. Drawing a piece removes
     /// its index.
     /// </summary>
     private List<int> m_spawnable_indices;
     private BitArray m_pieces_collected;
     /// <summary>
     /// A value of -1 means no piece is chosen; otherwise it indexes m_puzzle_piece_list.
     /// </summary>
     private int m_current_piece = -1;
     private int m_times_completed;
     /// <summary>
     /// Starts at 0 before the first completion and rises by one per completion, capped at the
     /// bonus tier count.
     /// </summary>
     private int m_completion_rank;
     private int m_number_collected;
     private float m_completion_ratio;
     
     private bool m_puzzle_locked;
     private bool m_puzzle_view_active;
     
     public void init(GameObject[] puzzle_piece_list)
     {
         m_puzzle_piece_list = puzzle_piece_list;
         // Only the capacity is set here. The list stays empty until load_instance_data or
         // reset_puzzle fills it.
         m_spawnable_indices = new List<int>(puzzle_piece_list.Length);
         BonusManagerPaplinko bonus_manager = BonusManagerPaplinko.get_instance_paplinko();
         if (bonus_manager != null) {
             // Swaps the serialized prefab reference for whatever the manager returns for it.
             m_puzzle_completion_bonus = bonus_manager.get_bonus_from_prefab(m_puzzle_completion_bonus);
         }
     }
     
     public int get_puzzle_id()
     {
         return m_puzzle_id;
     }
 
     public int get_story_number()
     {
         return m_story_number;
     }
     
     public void set_puzzle_for_lock(Puzzle[] instantiated_puzzles)
     {
         if (m_puzzle_to_check_for_lock)
         {
             foreach (Puzzle puzz in instantiated_puzzles)
             {
                 // Matching by id lets the serialized reference differ from the live instance.
                 if (puzz.get_puzzle_id() == m_puzzle_to_check_for_lock.get_puzzle_id())
                 {
                     m_puzzle_to_check_for_lock_instantiated = puzz;
                     break;
                 }
             }
         }
     }
     
     public void calculate_current_puzzle_piece()
     {
         // A new piece is drawn only when none is chosen, so repeated calls keep the same piece
         // until redeem clears it.
         if (m_current_piece < 0)
         {
             int chosen_index = Random.Range(0, m_spawnable_indices.Count);
             m_current_piece = m_spawnable_indices[chosen_index];
             // Removing the drawn index keeps it from being drawn again until reset_puzzle or
             // load_instance_data refills the list.
             m_spawnable_indices.RemoveAt(chosen_index);
         }
     }
     
     public ItemBase spawn_puzzle_piece(SpawnerBase spawner_base)
     {
         if (spawner_base && has_puzzle_chosen_piece())
             return spawner_base.spawn_item(ItemBase.ItemType.ITEM_PUZZLE, 0, true, true, true);
         return null;
     }
     
     public bool has_puzzle_chosen_piece()
     {
         return m_current_piece >= 0;
     }
 
     public int get_times_completed_puzzle()
     {
         return m_times_completed;
     }
 
     public string get_name()
     {
         return m_puzzle_name;
     }

     public bool is_viewing_puzzle()
     {
         return m_puzzle_view_active;
     }

     public bool is_puzzle_locked()
    {
        return m_puzzle_locked;
    }

     public BonusItem get_completion_bonus()
     {
         return m_puzzle_completion_bonus;
     }

     public int current_trade_in_level()
     {
         return m_completion_rank;
     }
 
     public float get_completion_ratio()
     {
         return m_completion_ratio;
     }
     
     public void set_puzzle_locked(bool locked)
     {
         m_puzzle_locked = locked;
     }
     
     public void check_puzzle_locked()
     {
        if (m_puzzle_to_check_for_lock_instantiated != null)
         {
             if (m_puzzle_to_check_for_lock_instantiated.get_times_completed_puzzle() > 0)
             {
                 m_puzzle_locked = false;
             }
             else
             {
                 m_puzzle_locked = true;
             }
         }
     }

     public PackedSprite get_reward_icon()
     {
         // Trade-in icons are zero-based while the rank counts completions, so rank 1 uses icon 0.
         if (m_completion_rank <= 0)
             return m_unlock_reward_sprite; // first completion uses the unlock sprite
         return (PackedSprite)m_puzzle_completion_bonus.get_trade_in_icon_prefab(m_completion_rank - 1);
     }

     public PackedSprite get_scene_icon()
     {
         return m_puzzle_scene_icon;
     }

     public PackedSprite get_title_icon()
     {
         return m_puzzle_title_icon;
     }

     public PackedSprite get_menu_icon()
     {
         return m_puzzle_menu_icon;
     }

     public string get_scene_number_text()
     {
         return m_puzzle_scene_number_text;
     }
 
     public void redeem_current_puzzle_piece()
     {
         if (has_puzzle_chosen_piece())
         {
             m_puzzle_piece_list[m_current_piece].renderer.sharedMaterial = m_puzzle_material;
             m_pieces_collected[m_current_piece] = true;
             m_current_piece = -1;
             // The pre-increment counts this piece, e.g. with 10 pieces and 3 already collected
             // the ratio becomes 4/10 = 0.4.
             m_completion_ratio = (float)(++m_number_collected) / (float)m_puzzle_piece_list.Length;
         }
 
         // The chosen index left the list when it was drawn, so this is true when the last piece
         // is redeemed. It is also checked when no piece was chosen.
         if (m_spawnable_indices.Count == 0)
         {
             // The bonus uses the rank from before give_puzzle_completion_bonus raises it.
             give_puzzle_completion_bonus();
             ++m_times_completed;
             int scene_num= GameBase.get_scene_number_static();
             // Uses the same key format as save and load, e.g. scene 2 and id 5 give "S2Pzl5:".
             // Only the bits and the completion count are written here.
             string prefix = "S" + scene_num + "Pzl" + m_puzzle_id + ":";
             SaveSystem.SetBitArray(prefix, m_pieces_collected);
             SaveSystem.SetInt(prefix + "times_completed", m_times_completed);
             
             // The event is null when no handler is registered.
             if (m_times_completed_changed != null)
                 m_times_completed_changed(m_times_completed, m_final_puzzle_in_story); // local event
         }
     }
     
     private event GameBase.IntValueChangedWithBoolDelegate m_times_completed_changed;

     private void give_puzzle_completion_bonus()
     {
         if (m_puzzle_completion_bonus)
         {
             // On the first completion the rank is 0, so no bonus or popup is shown and only the
             // rank rises to 1.
             if (m_completion_rank > 0) // normal bonus
             {
                 m_puzzle_completion_bonus.activate_bonus(m_completion_rank - 1);
                 GameUIManager ui_manager = GameUIManager.get_instance();
                 if (ui_manager)
                 {
                     // Because the rank is above 0 here, get_reward_icon returns the trade-in icon
                     // for tier rank-1.
                     GameObject popup = (GameObject)Instantiate(get_reward_icon().gameObject);
                     popup.transform.localScale = Vector3.one;
                     BonusItem bi = get_completion_bonus();
                     int val = current_trade_in_level()-1;
                     if (val <0)
                         val = 0;
                     PackedSprite ps = popup.GetComponent<PackedSprite>();
                     if (ps != null)
                     {
                         foreach (Transform child in ps.transform)
                         {
                             TextMesh tm = child.gameObject.GetComponent<TextMesh>();
                             // Child text is overwritten only when the tier's value string is
                             // non-empty.
                             if (tm && bi.get_trade_in_value_string(val) != string.Empty)
                             {
                                 tm.text = bi.get_trade_in_value_string(val);
                             }
                         }
                         UnityHelper.set_renderer_recursively(ps.transform, true);
                     }
                     ui_manager.make_object_into_popup(popup, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                         PopUpDescriptions.DestinationLocations.CENTER, null, null, true, false);
                 }
             }
             // With 3 tiers the rank runs 0, 1, 2, 3, then stays at 3.
             m_completion_rank = Mathf.Min(m_completion_rank + 1, m_puzzle_completion_bonus.get_num_trade_in_tiers());
         }
     }

     public void reset_puzzle(Material empty_material)
     {
         m_pieces_collected.SetAll(false);
         for (int i = 0; i < m_puzzle_piece_list.Length; i++)
         {
             // Every piece gets the empty material and becomes spawnable again, whatever it held
             // before.
             m_puzzle_piece_list[i].renderer.sharedMaterial = empty_material;
             m_spawnable_indices.Add(i);
         }
         m_number_collected = 0;
         m_completion_ratio = 0.0f;
     }
     
     public void view_puzzle()
     {
         // This shows the finished picture without touching collection state. set_puzzle_materials
         // restores the real view.
         m_puzzle_view_active = true;
         for (int i = 0; i < m_puzzle_piece_list.Length; i++)
         {
             m_puzzle_piece_list[i].renderer.sharedMaterial = m_puzzle_material;
         }
     }
     
     public void set_puzzle_materials(Material empty_material)
     {
         m_puzzle_view_active = false;
         for (int i = 0; i < m_puzzle_piece_list.Length; i++)
         {
             // Collected pieces show the puzzle material and the rest show the empty one.
             if (m_pieces_collected[i])
                 m_puzzle_piece_list[i].renderer.sharedMaterial = m_puzzle_material;
             else
                 m_puzzle_piece_list[i].renderer.sharedMaterial = empty_material;
         }
     }
     
     public void register_times_completed_changed_handler(GameBase.IntValueChangedWithBoolDelegate cb)
     {
         m_times_completed_changed += cb;
     }
     
     public void unregister_times_completed_changed_handler(GameBase.IntValueChangedWithBoolDelegate cb)
     {
         m_times_completed_changed -= cb;
     }
     
     public void save_instance_data(int scene)
     {
         // Writes the same key prefix that load_instance_data reads for a given scene.
         string prefix = "S" + scene + "Pzl" + m_puzzle_id + ":";
         SaveSystem.SetBitArray(prefix, m_pieces_collected);
         SaveSystem.SetInt(prefix + "cur_piece", m_current_piece);
         SaveSystem.SetInt(prefix + "times_completed", m_times_completed);
         SaveSystem.SetInt(prefix + "rank", m_completion_rank);
     }
     
     public void load_instance_data(int scene)
     {
         string prefix = "S" + scene + "Pzl" + m_puzzle_id + ":";
         // The bit array is sized to the piece count.
         m_pieces_collected = SaveSystem.GetBitArray(prefix, m_puzzle_piece_list.Length);
         // The current field values serve as defaults when no saved value exists.
         m_current_piece = SaveSystem.GetInt(prefix + "cur_piece", m_current_piece);
         m_times_completed = SaveSystem.GetInt(prefix + "times_completed", m_times_completed);
         m_completion_rank = SaveSystem.GetInt(prefix + "rank", m_completion_rank);
         
         for (int i = 0; i < m_puzzle_piece_list.Length; i++)
         {
             // This rebuilds the collected count and spawnable list from the saved bits. The saved
             // current piece is left out so it is not drawn twice.
             if (m_pieces_collected[i])
                 ++m_number_collected;
             else if (m_current_piece != i)
                 m_spawnable_indices.Add(i);
         }
         // For example, 10 pieces with 4 bits set give a ratio of 0.4.
         m_completion_ratio = (float)m_number_collected/(float)m_puzzle_piece_list.Length;
     }
 }
