using UnityEngine;
using System.Collections;

/// <summary>
/// Help screen with paged topics; page buttons map to scroll list pages and carry "new" icons that
/// are remembered per scene.
/// </summary>
public class HelpScreen : MonoBehaviour
{
    [SerializeField] ScrollListArrows m_scroll_list_arrow_script;
    [SerializeField] UIButton[] m_page_buttons;
    [SerializeField] UIButton m_menu_button;
    [SerializeField] float m_time_for_switch;

    // Additional page buttons include stuff like invalid user name, which belong to no scroll list but 
    // still need to have the target page specified.
    [System.Serializable]
    class PageButtonDescription
    {
        public UIButton go_to_page_button;
        public int page_number = 1;
    }
    [SerializeField]PageButtonDescription[] m_additional_page_buttons;

    // Tracking new prefabs from buttons.
    GameObject[] m_new_icons;


    // Locking mechanism to make sure player can't click another button while moving.
    bool m_waiting_lock = false;


    // Initialisation Function
    public void init( GameUIManager game_ui_manager )
    {
        // Set pointer recievers.
        for ( int i = 0; i < m_page_buttons.Length; ++i )
        {
            if ( m_page_buttons[i] )
            {
                // SetInputDelegate replaces any delegate already on the button, unlike the menu
                // button which adds one.
                m_page_buttons[i].SetInputDelegate( change_to_page );
            }
        }
        if ( m_menu_button )
        {
            m_menu_button.AddInputDelegate( change_to_menu );
        }

        // register message logic
        if ( game_ui_manager )
        {
            game_ui_manager.register_panel_change_delegate( change_to_menu_logic, GameUIManager.PanelChange.PANEL_HELP );
        }

        // Additional page buttons.
        foreach ( PageButtonDescription button in m_additional_page_buttons )
        {
            if ( button.go_to_page_button )
            {
                button.go_to_page_button.SetInputDelegate( change_to_page_additional );
            }
        }
    }

    /// <summary>
    /// Returns to page 0 and hides the menu button, since page 0 is the menu itself.
    /// </summary>
    void change_to_menu_logic()
    {
        if ( m_scroll_list_arrow_script )
        {
            if ( m_menu_button )
            {
                m_menu_button.gameObject.SetActiveRecursively( false );
            }
            StartCoroutine( wait_to_switch_page( 0 ) );
        }
    }


    void change_to_page( ref POINTER_INFO ptr )
    {
        if ( ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) && ( m_scroll_list_arrow_script ) )
        {
            for ( int i = 0; i < m_page_buttons.Length; ++i )
            {
                // Page buttons are offset by one because page 0 is the menu, so button i opens
                // page i + 1.
                if ( (UIButton)ptr.targetObj == m_page_buttons[i] )
                {
                    // Enable screen nav buttons.
                    if ( m_menu_button )
                    {
                        m_menu_button.gameObject.SetActiveRecursively( true );
                    }

                    // Remove the new tag.

                    if ( ( i.within( 0, m_page_buttons.Length ) ) && ( m_new_icons[i] ) )
                    {
                        m_new_icons[i].transform.set_renderer_recursively( false );
                        // Clearing the entry is what marks the page as read when saved.
                        m_new_icons[i] = null;
                    }

                    // Record the amount of times each page is accessed.
                    // NOTE: its now i + 1 due to adding one for the start screen and one for sample move graph.
                    MetricsManager.log_event_with_parameters( "UI::HelpPageRead", "PageName", m_page_buttons[i].name );


                    StartCoroutine( wait_to_switch_page( i + 1 ) );
                    break;
                }
            }
        }
    }


    void change_to_page_additional( ref POINTER_INFO ptr )
    {
        if ( ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ) && ( m_scroll_list_arrow_script ) )
        {
            foreach ( PageButtonDescription page_to_go_to in m_additional_page_buttons )
            {
                if ( page_to_go_to.go_to_page_button == (UIButton)ptr.targetObj )
                {

                    // Enable screen nav buttons.
                    if ( m_menu_button )
                    {
                        // Always revert back to one page
                        if ( page_to_go_to.page_number == 0 )
                        {
                            m_menu_button.gameObject.SetActiveRecursively( false );
                        }
                        // scroll on
                        else
                        {
                            m_menu_button.gameObject.SetActiveRecursively( true );
                        }
                    }

                    // Remove the new tag.
                    if ( ( (page_to_go_to.page_number - 1).within( 0, m_page_buttons.Length ) )
                        && ( m_new_icons[page_to_go_to.page_number - 1] ) )
                    {
                        m_new_icons[page_to_go_to.page_number - 1].transform.set_renderer_recursively( false );
                        m_new_icons[page_to_go_to.page_number - 1] = null;
                    }


                    // Record the amount of times each page is accessed.
                    MetricsManager.log_event_with_parameters( "UI::HelpPageRead", "PageName", page_to_go_to.go_to_page_button.name );

                    StartCoroutine( wait_to_switch_page( page_to_go_to.page_number ) );
                    break;
                }
            }
        }
    }


    void change_to_menu( ref POINTER_INFO ptr )
    {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            change_to_menu_logic();
        }
    }

    IEnumerator wait_to_switch_page( int page_number )
    {

        // A tap while a switch is pending is dropped rather than queued.
        if ( !m_waiting_lock )
        {
            m_waiting_lock = true;
            // The lock is held for one frame so a second tap in the same frame cannot start
            // another scroll.
            yield return new WaitForEndOfFrame();

            m_scroll_list_arrow_script.go_to_page_number( page_number, m_time_for_switch );
            m_waiting_lock = false;
        }
    }


    public void save_instance_data( int scene )
    {
        // Go through the nav buttons to check for new messages to store.
        for ( int i = 0; i < m_page_buttons.Length; ++i )
        {
            if ( m_page_buttons[i] )
            {
                // Get the verbose name.
                string name = m_page_buttons[i].name.Substring( 3 );
                // Stored as 1 once the icon is cleared, 0 while it is still shown; the key is per
                // scene and per button name.
                SaveSystem.SetInt( "s" + scene + "::HS::" + name + "_new", ( m_new_icons[i] != null ) ? 0 : 1 );
            }
        }
    }


    public void load_instance_data( int scene )
    {
        // Get all the potential new messages
        m_new_icons = new GameObject [m_page_buttons.Length];
        for ( int i = 0; i < m_page_buttons.Length; ++i )
        {
            if ( m_page_buttons[i] )
            {
                // Only the first direct child whose name contains "new" in any case is taken as
                // the icon.
                foreach ( Transform t in m_page_buttons[i].transform )
                {
                    // Anything with new in the name.
                    if ( t.name.ToLower().Contains( "new" ) )
                    {
                        m_new_icons[i] = t.gameObject;
                        break;
                    }
                }
            }
        }

        // Go through the nav buttons to check for new messages to destroy.
        for ( int i = 0; i < m_page_buttons.Length; ++i )
        {
            if ( m_page_buttons[i] )
            {
                // Get the verbose name.
                string name = m_page_buttons[i].name.Substring( 3 );
                // A missing key defaults to 0, so on first run every icon stays visible.
                if ( ( SaveSystem.GetInt( "s" + scene + "::HS::" + name + "_new", 0 ) != 0 ) && ( m_new_icons[i] ) )
                {
                    // Get rid of the object.
                    m_new_icons[i].transform.set_renderer_recursively( false );
                    m_new_icons[i] = null;
                }
            }
        }
    }
}
