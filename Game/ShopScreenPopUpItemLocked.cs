/*
 * Pop-up that explains why a shop item is locked. The display_item_locked overloads fill in
 * default values and then reach one method. That method activates the whole tree, turns off the
 * icons that do not match the lock type, sets the level or name text, and copies the title and
 * description strings for that lock type. dismiss_screen clears the shop screen's pop-up flag and
 * hides the tree.
 */
using UnityEngine;
using System;

public class ShopScreenPopUpItemLocked : MonoBehaviour
{
    #region Editor Fields
    [SerializeField]
    private GameObject m_prizeline_icon;
    
    [SerializeField]
    private GameObject m_puzzle_piece_icon;

    [SerializeField]
    private GameObject m_level_locked_icon;

    [SerializeField]
    private GameObject m_paplinko_bucks_locked_icon;

    [SerializeField]
    private TextMesh m_title_text_mesh;
    
    [SerializeField]
    private TextMesh m_upper_description_mesh;

    [SerializeField]
    private TextMesh m_lower_description_mesh;

    [SerializeField]
    private TextMesh m_level_locked_text_mesh;

    [SerializeField]
    private TextMesh m_required_level_text_mesh;

    [SerializeField]
    private UIButton m_buy_paplino_bucks_button;
    
    [SerializeField]
    private ItemLockedStrings m_prizeline_locked_strings;
    
    [SerializeField]
    private ItemLockedStrings m_level_locked_strings;

    [SerializeField]
    private ItemLockedStrings m_puzzle_locked_strings;

    [SerializeField]
    private ItemLockedStrings m_paplinko_bucks_locked_strings;
    
    [SerializeField]
    private ItemLockedStrings m_power_locked_strings;
    #endregion

    /// <summary>
    /// Title and description text set in the editor for one lock type; the defaults are
    /// placeholders.
    /// </summary>
    [Serializable]
    private class ItemLockedStrings
    {
        public string m_title = "title";
        public string m_upper_description = "upper description";
        public string m_lower_description = "lower description";
    }

    private ShopScreen m_shop_screen;

    public void init(ShopScreen shop_screen)
    {
        m_shop_screen = shop_screen;
        this.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// A missing level defaults to 0 and a missing name to an empty string.
    /// </summary>
    public void display_item_locked(ShopScreen.LockType lock_type)
    {
        display_item_locked(lock_type, 0);
    }

    public void display_item_locked(ShopScreen.LockType lock_type, int required_level)
    {
        display_item_locked(lock_type, required_level, string.Empty);
    }

    public void display_item_locked(ShopScreen.LockType lock_type, string required_name)
    {
        display_item_locked(lock_type, 0, required_name);
    }

    public void display_item_locked(ShopScreen.LockType lock_type, int required_level, string required_name)
    {
        // If the pop-up is already showing, the call does nothing, so the first request's text
        // stays on screen.
        if (this.gameObject.active == false)
        {
            if (m_shop_screen)
            {
                m_shop_screen.set_display_pop_up_screen(true);
            }

            // Recursive activation turns on every icon and the buy button, so the branches below
            // switch off each one that does not match lock_type.
            this.gameObject.SetActiveRecursively(true);

            // This stays null when lock_type matches none of the checks below, and then the title
            // and description keep their previous text.
            ItemLockedStrings item_locked_strings = null;
            if (lock_type == ShopScreen.LockType.Level_Locked)
            {
                item_locked_strings = m_level_locked_strings;
                
                if (m_level_locked_text_mesh)
                {
                    Player player = Player.get_instance();
                    if(player)
                    {
                        m_level_locked_text_mesh.text = player.get_current_level().ToString();
                    }
                }
                // Level_Locked shows the player's level and the required level, e.g. "3" and "5".
                if (m_required_level_text_mesh)
                {
                    m_required_level_text_mesh.text = required_level.ToString();
                }
            }
            else
            {
                if (m_level_locked_icon)
                {
                    m_level_locked_icon.SetActiveRecursively(false);
                }
                if (m_required_level_text_mesh)
                {
                    // The required-level text is cleared here; the name-based lock types below
                    // then overwrite it. For Puzzle_Locked with the name "X", the text becomes ""
                    // and then "X". The level, prizeline and bucks icons are hidden, and the buy
                    // button is hidden as well.
                    m_required_level_text_mesh.text = string.Empty;
                }
            }

            if (lock_type == ShopScreen.LockType.Prizeline_Locked)
            {
                item_locked_strings = m_prizeline_locked_strings;

                if (m_required_level_text_mesh)
                {
                    m_required_level_text_mesh.text = required_name;
                }
            }
            else
            {
                if (m_prizeline_icon)
                {
                    m_prizeline_icon.SetActiveRecursively(false);
                }
            }



            if (lock_type == ShopScreen.LockType.Puzzle_Locked)
            {
                item_locked_strings = m_puzzle_locked_strings;

                if (m_required_level_text_mesh)
                {
                    m_required_level_text_mesh.text = required_name;
                }
            }
            else
            {
                if (m_puzzle_piece_icon)
                {
                    m_puzzle_piece_icon.SetActiveRecursively(false);
                }
            }




            if (lock_type == ShopScreen.LockType.Paplinko_Buck_Locked)
            {
                item_locked_strings = m_paplinko_bucks_locked_strings;

                if (m_required_level_text_mesh)
                {
                    m_required_level_text_mesh.text = required_name;
                }
            }
            else
            {
                if (m_paplinko_bucks_locked_icon)
                {
                    m_paplinko_bucks_locked_icon.SetActiveRecursively(false);
                }
                // The buy button stays visible only for Paplinko_Buck_Locked.
                if (m_buy_paplino_bucks_button)
                {
                    m_buy_paplino_bucks_button.gameObject.SetActiveRecursively(false);
                }
            }


        
            // Power_Locked reuses the bucks icon and turns it back on after the branch above hid
            // it, but the buy button stays hidden. Its strings and name text are only applied when
            // the bucks icon is assigned.
            if (m_paplinko_bucks_locked_icon && lock_type == ShopScreen.LockType.Power_Locked)
            {
                m_paplinko_bucks_locked_icon.SetActiveRecursively(true);
                item_locked_strings = m_power_locked_strings;

                if (m_required_level_text_mesh)
                {
                    m_required_level_text_mesh.text = required_name;
                }
            }


            if (item_locked_strings != null)
            {
                if (m_title_text_mesh)
                {
                    m_title_text_mesh.text = item_locked_strings.m_title;
                }
                if (m_upper_description_mesh)
                {
                    m_upper_description_mesh.text = item_locked_strings.m_upper_description;
                }
                if (m_lower_description_mesh)
                {
                    m_lower_description_mesh.text = item_locked_strings.m_lower_description;
                }
            }
        }
    }

    /// <summary>
    /// This can be called whether or not the pop-up is showing; the object is only hidden when
    /// active.
    /// </summary>
    public virtual void dismiss_screen()
    {
        if (m_shop_screen)
        {
            m_shop_screen.set_display_pop_up_screen(false);
        }

        if (this.gameObject.active == true)
        {
            this.gameObject.SetActiveRecursively(false);
        }
    }
}
