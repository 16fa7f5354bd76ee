/*
 * Builds a paged puzzle-story menu: `init` creates one page per three stories, with three menu
 * components stacked on each, and adds the pages to a scroll list. It registers with the puzzle
 * manager so that every progress change refreshes each component's progress and then its
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleMenuScreen : MonoBehaviour
{
    [SerializeField] private UIListItemContainer m_page_prefab = null;
    [SerializeField] private PuzzleMenuUIComponent m_menu_component_prefab = null;
    [SerializeField] private float m_component_spacing = 6.5f;
    [SerializeField] private UIScrollList m_puzzle_menu_scroll_list = null;
    /// <summary>
    /// Rebuilt by `init` only when a scroll list is assigned; otherwise the inspector array is the
    /// one refreshed.
    /// </summary>
    [SerializeField] private PuzzleMenuUIComponent[] m_menu_components = null;

    PuzzleManager m_puzzle_manager = null;

    public void init(PuzzleManager puzzle_manager, PuzzleUIManager puzzle_ui_manager)
    {
        m_puzzle_manager = puzzle_manager;
        m_puzzle_manager.register_delegate_puzzle_progress_changed(puzzle_progress_changed);

        if (m_puzzle_menu_scroll_list != null)
        {
            List<UIListItemContainer> pages = new List<UIListItemContainer>();

            int puzzle_story_count = m_puzzle_manager.get_puzzle_story_count();
            // Seven stories, for example, give 3 pages and 9 components.
            int page_count = Mathf.CeilToInt((float)puzzle_story_count / 3.0f);
            m_menu_components = new PuzzleMenuUIComponent[page_count * 3];

            for (int loop_A = 0; loop_A < page_count; ++loop_A)
            {
                UIListItemContainer page = (UIListItemContainer)GameObject.Instantiate(m_page_prefab);

                for (int loop_B = 0; loop_B < 3; ++loop_B)
                {
                    PuzzleMenuUIComponent menu_component = (PuzzleMenuUIComponent)GameObject.Instantiate(m_menu_component_prefab);
                    menu_component.transform.parent = page.transform;
                    // Components sit at y = spacing, 0 and -spacing, e.g. 6.5, 0 and -6.5.
                    menu_component.transform.localPosition = new Vector3(0.0f, m_component_spacing, 0.0f) - (Vector3.up * (float)loop_B * m_component_spacing);
                    // Stories are numbered from 1, and the last page requests numbers up to
                    // `page_count` × 3 even when fewer stories exist.
                    menu_component.init(m_puzzle_manager.get_puzzles_in_story((loop_A * 3) + loop_B + 1), m_puzzle_manager, this);

                    m_menu_components[(loop_A * 3) + loop_B] = menu_component;
                }

                pages.Add(page);
            }

            for (int loop_A = 0; loop_A < pages.Count; ++loop_A)
            {
                m_puzzle_menu_scroll_list.AddItem(pages[loop_A]);
            }
        }
    }

    /// <summary>
    /// Progress is updated on every component before any selection is updated.
    /// </summary>
    public void puzzle_progress_changed()
    {
        for (int loop_A = 0; loop_A < m_menu_components.Length; ++loop_A)
        {
            m_menu_components[loop_A].update_progress();
        }
        update_selection();
    }

    public void update_selection()
    {
        for (int loop_A = 0; loop_A < m_menu_components.Length; ++loop_A)
        {
            m_menu_components[loop_A].update_puzzle_selection();
        }
    }
}
