/*
 * A popup that resets the current or displayed puzzle, or switches back to the previously selected
 * uncompleted one. Its icons and scene number can be replaced before it is shown. show_popup and
 * dismiss_popup flip the active flag, the PuzzleUIManager pop-up state and the popup's whole
 * hierarchy together. Each action goes through the PuzzleManager singleton and then always
 * dismisses the popup.
 */
using UnityEngine;

public class PuzzleResetPopup : MonoBehaviour
{
    [SerializeField] private PackedSprite m_scene_icon;
    [SerializeField] private TextMesh m_scene_number_text;
    [SerializeField] private PackedSprite m_reward_icon;

    private PuzzleMenuScreen m_puzzle_menu_screen;
    private PuzzleUIManager m_puzzle_ui_manager;

    private bool m_screen_active = false;

    /// <summary>
    /// Must be called before either reset method, because both use the two references without null
    /// checks.
    /// </summary>
    public void init(PuzzleMenuScreen puzzle_menu_screen, PuzzleUIManager puzzle_ui_manager)
    {
        m_puzzle_menu_screen = puzzle_menu_screen;
        m_puzzle_ui_manager = puzzle_ui_manager;
    }

    public void show_popup()
    {
        if (m_puzzle_ui_manager != null)
        {
            m_puzzle_ui_manager.set_display_pop_up_screen(true);
        }

        m_screen_active = true;
        // SetActiveRecursively turns the whole child hierarchy on or off, including any icons
        // swapped in.
        gameObject.SetActiveRecursively(true);
    }

    public void dismiss_popup()
    {
        if (m_puzzle_ui_manager != null)
        {
            m_puzzle_ui_manager.set_display_pop_up_screen(false);
        }

        m_screen_active = false;
        gameObject.SetActiveRecursively(false);
    }

    public bool is_screen_active()
    {
        return m_screen_active;
    }

    public void set_scene_icon(PackedSprite icon, string scene_number_text)
    {
        if (icon != null)
        {
            // The clone takes the placeholder's parent, position and scale, and the placeholder is
            // destroyed. Later calls then use the clone as the anchor, so repeated swaps stay in
            // the same place. A non-null icon requires m_scene_icon to be set.
            PackedSprite new_icon = (PackedSprite)GameObject.Instantiate(icon);
			UnityHelper.set_renderer_recursively(new_icon.transform, true);

            new_icon.transform.parent = m_scene_icon.transform.parent;
            new_icon.transform.localPosition = m_scene_icon.transform.localPosition;
            new_icon.transform.localScale = m_scene_icon.transform.localScale;

            GameObject.Destroy(m_scene_icon.gameObject);
            m_scene_icon = new_icon;
        }

        if (m_scene_number_text != null)
        {
            // The text is updated even when icon is null.
            m_scene_number_text.text = scene_number_text;
        }
    }

    public void set_reward_icon(PackedSprite icon)
    {
        if (icon != null && m_reward_icon != null)
        {
            PackedSprite new_icon = (PackedSprite)GameObject.Instantiate(icon);
			UnityHelper.set_renderer_recursively(new_icon.transform, true);
        
			new_icon.transform.parent = m_reward_icon.transform.parent;
            new_icon.transform.localPosition = m_reward_icon.transform.localPosition;
	        new_icon.transform.localScale = m_reward_icon.transform.localScale;
			
            GameObject.Destroy(m_reward_icon.gameObject);
            m_reward_icon = new_icon;
        }
    }

    public void reset_current_puzzle()
    {
        PuzzleManager puzzle_manager = PuzzleManager.get_instance();
        if (puzzle_manager != null)
        {
            puzzle_manager.reset_current_puzzle();
            // The puzzle is reset first, then the menu's progress and the puzzle UI are refreshed.
            // If there is no PuzzleManager, the popup is only dismissed.
            m_puzzle_menu_screen.puzzle_progress_changed();
            m_puzzle_ui_manager.display_puzzle_changed();
        }

        dismiss_popup();
    }

    public void reset_display_puzzle()
    {
        PuzzleManager puzzle_manager = PuzzleManager.get_instance();
        if (puzzle_manager != null)
        {
            puzzle_manager.reset_display_puzzle();
            m_puzzle_menu_screen.puzzle_progress_changed();
            m_puzzle_ui_manager.display_puzzle_changed();
        }

        dismiss_popup();
    }

    public void set_previous_selected_puzzle()
    {
        PuzzleManager puzzle_manager = PuzzleManager.get_instance();
        if (puzzle_manager != null)
        {
            puzzle_manager.switch_to_previously_selected_uncompleted_puzzle();
        }

        // The selection refresh runs even when no PuzzleManager exists.
        if(m_puzzle_menu_screen != null)
        {
            m_puzzle_menu_screen.update_selection();
        }

        dismiss_popup();
    }
}
