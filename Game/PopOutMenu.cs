/*
 * Slides a pop-out menu panel in and out from a button, pausing the game and disabling its input
 * while the menu is open and restoring both when it closes. init wires the button, builds the
 * enable and disable delegate chains from the game, and registers to hide the menu on panel
 * changes, so it must run before the menu is toggled. While the menu is open, Update counts down a
 * timeout only while the main panel is current and active, and closes the menu when it runs out.
 * It also hides the menu as soon as the main panel manager leaves its initial panel.
 */
using UnityEngine;

[RequireComponent (typeof (UIPanelManager))]
public class PopOutMenu : MonoBehaviour {

    [SerializeField] private string m_panel_name = "PopoutMenuPanel";
    [SerializeField] private UIPanelManager m_main_panel_manager = null;
    [SerializeField] private UIButton       m_button = null;
    [SerializeField] private GameObject[]   m_description_help_text_meshes = null;
    [SerializeField] private PackedSprite   m_puzzle_locked = null;
    [SerializeField] private AudioSource    m_open_sound = null;
    [SerializeField] private AudioSource    m_close_sound = null;

    private UIPanelManager  m_menu_manager = null;

    /// <summary>
    /// Seconds the menu stays open. m_temp_wait is reset to this on each open and counts down in
    /// Update.
    /// </summary>
    [SerializeField] private float  m_wait_time = 5.0f;
    private float           m_temp_wait = 0.0f;
    /// <summary>
    /// The help texts are destroyed once the run count exceeds this. With 4, they are gone from the
    /// fifth run on.
    /// </summary>
    [SerializeField] private int    m_times_to_show_descriptions = 4;
    private bool            m_menu_open = false;

    private GameUIManager m_game_ui_mgr = null;

    /// <summary>
    /// Delegate chains built in init. Each stays null without a game, and every call site checks
    /// for null.
    /// </summary>
    private GameBase.NoArgumentDelegate m_enable_game = null;
    private GameBase.NoArgumentDelegate m_disable_game = null;

    /// <summary>
    /// Stops before any wiring if the button or the main panel manager is unassigned.
    /// </summary>
    public void init(GameBase game, GameUIManager game_ui_mgr) {
        if(m_button == null) {
            Debug.LogError("Button not hooked up on Panel Manager");
            return;
        }
        if(m_main_panel_manager == null) {
            Debug.LogError("Main Panel Manager not hooked up on Panel Manager");
            return;
        }

        if(game_ui_mgr) {
            m_game_ui_mgr = game_ui_mgr;
            m_game_ui_mgr.register_panel_change_delegate(hide_popup_menu,GameUIManager.PanelChange.PANEL_ALL_NOT_SUB);
        }
        
        m_button.AddInputDelegate(menu_button_delegate);

        m_menu_manager = gameObject.GetComponent<UIPanelManager>();

        if(game) {   
            // The enable chain restores input, unpauses and marks the main panel active. The
            // disable chain does the reverse.
            m_enable_game += game.enable_game_input;
            m_enable_game += game.unpause_game;
            m_enable_game += set_main_panel_active;
            
            m_disable_game += game.disable_game_input;
            m_disable_game += game.pause_game;
            m_disable_game += set_main_panel_inactive;

            if(game.get_number_of_runs() > m_times_to_show_descriptions) {
                for (int pos = 0; pos < m_description_help_text_meshes.Length; pos++) {
                    Destroy(m_description_help_text_meshes[pos]);
                }
            }
        }
    }

    private void set_main_panel_active() {
        if(m_game_ui_mgr) {
            m_game_ui_mgr.set_consider_main_panel_active(true);
        }
    }

    private void set_main_panel_inactive() {
        if(m_game_ui_mgr) {
            m_game_ui_mgr.set_consider_main_panel_active(false);
        }
    }

    void menu_button_delegate(ref POINTER_INFO ptr)
    {
        // Only the release toggles the menu, and it does so without the extra click sound.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            toggle_menu(false);
        }
    }

    public void toggle_menu(bool play_sound) {

        if(play_sound && m_button && m_button.soundOnClick) {
            m_button.soundOnClick.Play();
        }

        if (false == m_menu_open) {
            bring_in_menu();
        }
        else {
            dismiss_menu();
        }
    }

    /// <summary>
    /// Closes the menu without the close sound or the enable chain. The main panel is marked active
    /// only if no popup is open.
    /// </summary>
    public void return_from_pause() {
        if (m_menu_open) {
            m_menu_manager.Dismiss();
            m_menu_open = false;
            if(m_game_ui_mgr && !m_game_ui_mgr.is_pop_up_open()) {
                m_game_ui_mgr.set_consider_main_panel_active(true);
            }
        }
    }

    public bool is_menu_open() {
        return m_menu_open;
    }

    public void bring_in_menu() {
        if(m_game_ui_mgr && m_game_ui_mgr.is_pop_up_open()) {
            //If a pop up is open we don't want to mess interrupt the current flow of actions
            return;
        }
        if (m_open_sound != null)
        {
            m_open_sound.Play();
        }

        PaplinkoManager     paplinko_mgr = PaplinkoManager.get_instance();
        if(paplinko_mgr) {
            paplinko_mgr.return_ball();
        }
        
        m_menu_manager.BringIn(m_panel_name);
        m_menu_open = true;
        // Each open restarts the timeout.
        m_temp_wait = m_wait_time;
        check_puzzle_unlocked();

        if (m_disable_game != null) {
            m_disable_game();
        }
    }

    public void dismiss_menu() {
        if (m_close_sound != null)
        {
            m_close_sound.Play();
        }

        m_menu_manager.Dismiss();
        m_menu_open = false;

        if (m_enable_game != null) {
            m_enable_game();
        }
    }

    private void check_puzzle_unlocked() {
        // Hides the lock sprite once a puzzle piece has been redeemed. After the sprite is hidden,
        // this check is skipped.
        if(m_puzzle_locked && m_puzzle_locked.renderer.enabled) {
            PuzzleManager puzzle_manager = PuzzleManager.get_instance();
            if(puzzle_manager && puzzle_manager.has_puzzle_piece_been_redeemed()) {
                m_puzzle_locked.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Registered for every non-sub panel change. It deactivates the children, closes the menu
    /// immediately, and runs the enable chain even if the menu was already closed.
    /// </summary>
    void hide_popup_menu() {
        foreach (Transform child in transform) {
            child.gameObject.SetActiveRecursively(false);
        }

        m_menu_open = false;
        m_menu_manager.DismissImmediate();
        if (m_enable_game != null) {
            m_enable_game();
        }
    }

    void unhide_popup_menu() {
        gameObject.SetActiveRecursively(true);
    }

    void Update() {
        if (m_menu_open && m_menu_manager) {
            // With m_wait_time 5, the value reaches zero after five seconds of main-panel time,
            // and the menu closes on the next frame, once the value goes negative.
            if (m_temp_wait >= 0.0f) {
                if(m_game_ui_mgr.is_main_panel_current_and_active()) {
                    m_temp_wait -= Time.deltaTime;
                }
            }
            else {
                m_menu_manager.Dismiss();
                m_menu_open = false;

                if (m_enable_game != null) {
                    m_enable_game();
                }
            }

          // Leaving the main manager's initial panel hides the menu at once, and that also runs
          // the enable chain.
          if (m_main_panel_manager.CurrentPanel != m_main_panel_manager.initialPanel)
          {
            hide_popup_menu();
            m_temp_wait = 0.0f;
          }
        }
    }

    /// <summary>
    /// Clears the open state without running the enable chain, so pause and input are left as they
    /// were.
    /// </summary>
    void OnDisable() {
        if( m_menu_open ) {
            m_menu_open = false;
            m_temp_wait = 0.0f;
        }
    }
}
