/*
 * A popup that shows a puzzle's reward icon, description and completion progress. init stores the
 * PuzzleUIManager and logs an error for each missing reference, but never stops. show_popup and
 * dismiss_popup use that manager without a check, so init must receive a non-null one first.
 */
using UnityEngine;

public class PuzzleRewardPopup : MonoBehaviour
{
    [SerializeField] private TextMesh m_description_text;
    [SerializeField] private PackedSprite m_reward_icon;
    [SerializeField] private UIProgressBar m_progress_bar;
    [SerializeField] private TextMesh m_progress_text;

    private PuzzleUIManager m_puzzle_ui_manager;
    private bool m_screen_active = false;

    public void init(PuzzleUIManager puzzle_ui_manager)
    {
        if (puzzle_ui_manager != null)
        {
            m_puzzle_ui_manager = puzzle_ui_manager;
        }
        else
        {
            Debug.LogError("puzzle_ui_manager is null");
        }

        if (m_description_text == null)
        {
            Debug.LogError("m_description_text is null");
        }

        if (m_reward_icon == null)
        {
            Debug.LogError("m_reward_icon is null");
        }

        if (m_progress_bar == null)
        {
            Debug.LogError("m_progress_bar is null");
        }

        if (m_progress_text == null)
        {
            Debug.LogError("m_progress_text is null");
        }
    }

    public void set_description_text(string text)
    {
        m_description_text.text = text;
    }

    public void set_reward_icon(PackedSprite icon, Puzzle display_puzzle)
    {
        if (icon != null)
        {
            PackedSprite new_icon = (PackedSprite)GameObject.Instantiate(icon);
            new_icon.transform.parent = m_reward_icon.transform.parent;
            new_icon.transform.localPosition = m_reward_icon.transform.localPosition;
            // The clone uses a fixed 0.8 scale, not the placeholder's scale.
            new_icon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			
			if(display_puzzle.get_times_completed_puzzle() > 0)
			{
				BonusItem item = display_puzzle.get_completion_bonus();
				// The trade-in level is one below the puzzle's current level, clamped at 0. For
				// example, level 3 gives 2, and level 0 gives -1, which becomes 0.
				int trade_in_lvl = display_puzzle.current_trade_in_level() - 1;
				if(trade_in_lvl < 0) { trade_in_lvl = 0; }
				
				foreach(Transform child in new_icon.transform)
				{
					TextMesh text_mesh = child.gameObject.GetComponent<TextMesh>();
					
					// Every direct child with a TextMesh gets the trade-in string, but only when
					// that string is not empty. Otherwise the prefab's text is kept.
					if(text_mesh && item.get_trade_in_value_string(trade_in_lvl) != string.Empty)
					{
						text_mesh.text = item.get_trade_in_value_string(trade_in_lvl);
					}
				}
			}
			
            UnityHelper.set_renderer_recursively(new_icon.transform, true);

            GameObject.Destroy(m_reward_icon.gameObject);
            m_reward_icon = new_icon;
        }
        else
        {
            Debug.LogError("icon is null");
        }
    }

    public void set_progress(float progress)
    {
        // Out-of-range values are only warned about and are still applied. For example, 0.7 shows
        // "70%", and 1.2 shows "120%".
        if (progress < 0f || progress > 1f)
        {
            Debug.LogWarning("progress is out of range");
        }

        m_progress_bar.Value = progress;
        m_progress_text.text = (Mathf.FloorToInt(progress * 100f).ToString("00")) + "%";
    }

    public void show_popup()
    {
        m_puzzle_ui_manager.set_display_pop_up_screen(true);
        this.gameObject.SetActiveRecursively(true);
        m_screen_active = true;
    }

    public void dismiss_popup()
    {
        m_puzzle_ui_manager.set_display_pop_up_screen(false);
        this.gameObject.SetActiveRecursively(false);
        m_screen_active = false;
    }

    public bool is_screen_active()
    {
        return m_screen_active;
    }
}
