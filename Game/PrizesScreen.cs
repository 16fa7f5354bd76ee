/*
 * Builds the scrolling prize screen: pages of three PrizesScreenComponent slots, one slot per
 * collection set, added to a UIScrollList. init can splice extra sets into the list, initialises
 * both trade-in screens, builds the pages and registers open_prize_screen with GameUIManager for
 * the prize panel. open_prize_screen shows a help tip on the first visit, close_open_pop_ups
 * dismisses any open trade-in screen, and update passes frame updates to every slot. init must run
 * before update, because the slot array is created there.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class PrizesScreen : MonoBehaviour
{
    [SerializeField] UIListItemContainer m_page_prefab;
    [SerializeField] PrizesScreenComponent m_prize_component_prefab;
    [SerializeField] UIScrollList m_prize_screen_scroll_list;
    /// <summary>
    /// Gap between slots. Slot j sits at y = spacing × (1 − j), so with 6.2 the slots are at 6.2, 0
    /// and −6.2.
    /// </summary>
    [SerializeField] float m_component_spacing = 6.2f;
    [SerializeField] CollectionSet[] m_collection_sets;
    [SerializeField] CollectionSet[] m_amazon_collection_sets;
    [SerializeField] int m_amazon_items_start_index;
    [SerializeField] PrizeTradeInScreen m_prize_trade_in_screen;
    [SerializeField] PrizelineTradeInScreen m_prizeline_trade_in_screen;
    [SerializeField] PrizeLineTradeInLockedScreen m_prizeline_trade_in_locked_screen;
    [SerializeField] HelpPopUp m_prize_screen_tip_prefab;

    PrizesScreenComponent[] m_prize_components;
    HelpTipManager m_help_tip_manager;


    public void init(GameUIManager game_ui_manager, HelpTipManager help_tip_mgr)
    {
        if (Platforms.isAmazon())
        {
            // Inserts the extra sets at m_amazon_items_start_index. With 5 sets, a start index of
            // 2 and 2 extras, the result is 7 sets, with the extras at positions 2 and 3. Each
            // extra set is then added to the spawner and unlocked.
            List<CollectionSet> collection_list = new List<CollectionSet>(m_collection_sets);
            collection_list.InsertRange(m_amazon_items_start_index, m_amazon_collection_sets);
            m_collection_sets = collection_list.ToArray();
            for (int i = 0; i < m_amazon_collection_sets.Length; ++i)
            {
                m_amazon_collection_sets[i].add_prizes_to_spawner();
                m_amazon_collection_sets[i].unlock_collection_set();
            }
        }

        if(m_prize_trade_in_screen)
        {
            m_prize_trade_in_screen.init();
        }

        if (m_prizeline_trade_in_screen)
        {
            m_prizeline_trade_in_screen.init();
        }

        if(help_tip_mgr)
        {
            m_help_tip_manager = help_tip_mgr;
        }

        // Activates the screen before the pages are built and added to the list.
        gameObject.SetActiveRecursively(true);

        if (m_prize_screen_scroll_list != null)
        {
            List<UIListItemContainer> page_list = new List<UIListItemContainer>();
            // Rounds up to whole pages. For example, 7 sets gives ceil(2.33) = 3 pages and 9
            // slots, with the last two empty.
            int num_pages = Mathf.CeilToInt(m_collection_sets.Length / 3.0f);

            // Store the prize components in an array so we can update all of them at once.
            m_prize_components = new PrizesScreenComponent[num_pages * 3];
            for(int i = 0; i < num_pages; i++)
            {
                UIListItemContainer new_page = (UIListItemContainer)GameObject.Instantiate(m_page_prefab);
                for(int j = 0; j < 3; ++j)
                {
                    PrizesScreenComponent new_prize_component = (PrizesScreenComponent)GameObject.Instantiate(m_prize_component_prefab);
                    new_prize_component.transform.parent = new_page.transform;
                    new_prize_component.transform.localPosition = new Vector3(0.0f, m_component_spacing, 0.0f) - Vector3.up * j * m_component_spacing;

                    // i × 3 + j is the flat slot index. Slots past the last set are still created,
                    // but get a null set.
                    if (i * 3 + j < m_collection_sets.Length)
                    {
                        new_prize_component.init(m_prize_trade_in_screen, m_prizeline_trade_in_screen, m_prizeline_trade_in_locked_screen, m_collection_sets[i * 3 + j]);
                        m_collection_sets[i * 3 + j].set_parent_scroll_list(m_prize_screen_scroll_list);
                        // Each set records the list and the page that holds it.
                        m_collection_sets[i * 3 + j].set_page_number(i);
                    }
                    else
                    {
                        new_prize_component.init(m_prize_trade_in_screen, m_prizeline_trade_in_screen, m_prizeline_trade_in_locked_screen, null);
                    }

                    // Store reference to the component
                    m_prize_components[i * 3 + j] = new_prize_component;
                }
                page_list.Add(new_page);
            }

            for(int i = 0; i < page_list.Count; ++i)
            {
                m_prize_screen_scroll_list.AddItem(page_list[i]);
            }
        }

        if(game_ui_manager)
        {
            // open_prize_screen runs when the UI changes to PANEL_PRIZE.
            game_ui_manager.register_panel_change_delegate(open_prize_screen, GameUIManager.PanelChange.PANEL_PRIZE);
        }
    }

    public void open_prize_screen()
    {
        CollectionSetManager cs_manager = CollectionSetManager.get_instance();
        // The visit counter is read and incremented only while help tips are enabled. The tip
        // appears only while the count is still zero.
        if(cs_manager && m_help_tip_manager && m_help_tip_manager.helptips_enabled())
        {
            if(cs_manager.get_times_gone_to_prize_screen() == 0 && m_prize_screen_tip_prefab)
            {
                HelpPopUp tip = (HelpPopUp)GameObject.Instantiate(m_prize_screen_tip_prefab);
                tip.init();
            }
            cs_manager.increment_times_gone_to_prize_screen();
        }
    }

    public bool close_open_pop_ups()
    {
        bool result = false;
        // Each popup is checked on its own, so one call can dismiss all three. The result is true
        // if any popup was open.
        if(m_prizeline_trade_in_screen.gameObject.active)
        {
            m_prizeline_trade_in_screen.dismiss_screen();
            result = true;
        }

        if(m_prize_trade_in_screen.gameObject.active)
        {
            m_prize_trade_in_screen.dismiss_screen();
            result = true;
        }

        if (m_prizeline_trade_in_locked_screen.gameObject.active)
        {
            m_prizeline_trade_in_locked_screen.dismiss_screen();
            result = true;
        }
        return result;
    }

    public void update()
    {
        // Runs only while the screen is active, and reaches every slot, including empty ones.
        if (gameObject.active)
        {
            // Let each prize component update anything it needs to.
            foreach (PrizesScreenComponent psc in m_prize_components)
            {
                psc.update();
            }
        }
    }
}
