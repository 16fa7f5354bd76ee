/*
 * Drives an options panel. init sets each switch's starting state from the sound manager and the
 * help tip manager, and wires each switch back to a toggle method on this script by name. It also
 * subscribes to login and logout events. open_options_menu shows the panel, pauses the game and
 * picks which login button to show; close_options_menu clears the pop-up flags and unpauses. Each
 * toggle changes the setting first, then reads it back for the switch state and a metrics event.
 * The help tip manager stored by init is shared with toggle_help_on_off, so init must run before
 * the help switch is used.
 */
using UnityEngine;

public class OptionsScreen : MonoBehaviour
{
    [SerializeField] UIStateToggleBtn   m_gc_local_alert_switch = null;
    [SerializeField] UIStateToggleBtn   m_music_switch = null;
    [SerializeField] UIStateToggleBtn   m_sound_switch = null;
    [SerializeField] UIStateToggleBtn   m_notifcations_switch = null;
    [SerializeField] UIStateToggleBtn   m_help_switch = null;
    [SerializeField] TextMesh           m_version_text = null;
    [SerializeField] UIButton   m_facebook_login_button = null;
    [SerializeField] UIButton   m_facebook_logout_button = null;

    /// <summary>
    /// Set only from init, and only when a non-null manager is passed, so a later init with null
    /// keeps the earlier manager.
    /// </summary>
    HelpTipManager m_help_tip_manager = null;

    public void init(GameBase game, HelpTipManager help_tip_manager) {

        if(help_tip_manager) {
            m_help_tip_manager = help_tip_manager;
        }

        SoundManager socialManager = SoundManager.get_instance() as SoundManager;
        if(socialManager && m_sound_switch) {
            if(socialManager.is_sound_on()) {
                m_sound_switch.SetToggleState("On");
            }
            else {
                // defaultState 1 is set alongside the "Off" state in both switches when the option
                // starts off.
                m_sound_switch.defaultState = 1;
                m_sound_switch.SetToggleState("Off");
            }

            // The switch finds this method by its string name on this script, so renaming
            // toggle_sound_on_off breaks the link with no compile error.
            m_sound_switch.methodToInvoke = "toggle_sound_on_off";
            m_sound_switch.scriptWithMethodToInvoke = this;
        }

        if (m_notifcations_switch) {
            m_notifcations_switch.methodToInvoke = "toggle_notifications_on_off";
            m_notifcations_switch.scriptWithMethodToInvoke = this;
        }

        if(m_help_switch) {
            // Read without a null check, so help_tip_manager must be given whenever the help
            // switch is assigned.
            if(m_help_tip_manager.helptips_enabled()) {
                m_help_switch.SetToggleState("On");
            }
            else {
                m_help_switch.defaultState = 1;
                m_help_switch.SetToggleState("Off");
            }

            m_help_switch.methodToInvoke = "toggle_help_on_off";
            m_help_switch.scriptWithMethodToInvoke = this;
        }

        if(m_version_text == null)
        {
            Debug.LogWarning("m_version_text is null");
        }
        else
        {
            m_version_text.text = "v1.0.410";
        }

        // Login events call hide_facebook_login_button, which passes true and so shows the logout
        // button; logout events do the reverse.
        GCFacebook.add_login_event(hide_facebook_login_button);
        GCFacebook.add_logout_event(show_facebook_login_button);
    }

    public void toggle_gc_local_alerts() {
    }

    public void toggle_notifications_on_off() {
        NotificationsManager.toggle_notifications();
        // This flips the renderer's visibility; the switch's look follows this flip rather than a
        // value read back from NotificationsManager.
        m_notifcations_switch.renderer.enabled = !m_notifcations_switch.renderer.enabled;
        // The logged value is the negation of the renderer state just set.
        MetricsManager.log_event_with_parameters("Options::Notifications","Activated","" + !m_notifcations_switch.renderer.enabled);
    }

    public void toggle_sound_on_off() {
        SoundManager sounds = SoundManager.get_instance() as SoundManager;
        if(sounds) {
            // The toggle comes first and is_sound_on is read afterwards, so the switch and the
            // metric both show the new state. For example, sound on before the click gives "Off"
            // and logs "False".
            sounds.toggle_sound();

            if(sounds.is_sound_on()) {
                m_sound_switch.SetToggleState("On");
            }
            else {
                m_sound_switch.SetToggleState("Off");
            }
            MetricsManager.log_event_with_parameters("Options::Sounds","Activated","" +sounds.is_sound_on());
        }
    }

    public void toggle_help_on_off() {
        if(m_help_tip_manager) {
            // Writes the inverse of the current value, then reads it again so the switch matches
            // what the manager reports.
            m_help_tip_manager.set_help_tips_enabled(!m_help_tip_manager.helptips_enabled());

            if(m_help_tip_manager.helptips_enabled()) {
                m_help_switch.SetToggleState("On");
            }
            else {
                m_help_switch.SetToggleState("Off");
            }
        }       
        // Logged outside the null check, so this also needs a help tip manager.
        MetricsManager.log_event_with_parameters("Options::HelperStar","Activated","" + m_help_tip_manager.helptips_enabled());
    }

    public void toggle_music_on_off() {
        SoundManager sounds = SoundManager.get_instance() as SoundManager;

        if(sounds) {
            // Only the music setting changes here; no switch state is set and no metric is logged.
            sounds.toggle_music();
        }
    }

    public void open_options_menu() {
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko() as GameUIManagerPaplinko;
        if(ui_mgr) {
            // When another pop-up is already open this returns before anything else runs, so the
            // panel stays hidden and the game keeps running.
            if(ui_mgr.is_pop_up_open())
            {
                return;
            }
            // Marking a pop-up as open makes later open calls return early until
            // close_options_menu clears the flag.
            ui_mgr.dismiss_pop_up_menu();
            ui_mgr.set_consider_main_panel_active(false);
            ui_mgr.set_pop_up_open(true);
        }

        // The panel is activated even when no UI manager exists; only an already open pop-up stops
        // it.
        gameObject.SetActiveRecursively(true);

        GameBase game_base = GameBase.get_instance();
        if(game_base) {
            game_base.pause_game();
        }

        // The logout button is shown only with a valid session and some network reach; otherwise
        // the login button shows.
        toggle_facebook_login_button(GCFacebook.is_session_valid() && (Application.internetReachability != NetworkReachability.NotReachable));
    }

    public void close_options_menu() {
        gameObject.SetActiveRecursively(false);
        
        GameUIManager ui_mgr = GameUIManager.get_instance();

        if(ui_mgr) {
            ui_mgr.set_consider_main_panel_active(true);
            // Clearing the pop-up flag here is what lets open_options_menu run again.
            ui_mgr.set_pop_up_open(false);
        }

        GameBase game_base = GameBase.get_instance();

        if(game_base) {
            game_base.unpause_game();
        }
    }

    public void facebook_login() {
        GameUIManager ui_mgr = GameUIManager.get_instance();
        // Login runs only when a UI manager exists and display_no_internet_connection_message
        // returns false. A missing manager or a true result skips both the metric and the login
        // call.
        if (ui_mgr != null && !ui_mgr.display_no_internet_connection_message())
        {
            PluginManager plugin_mgr = PluginManager.get_instance();
            if (plugin_mgr)
            {
                MetricsManager.log_event_with_parameters("Social::FacebookLogin", "Source", "Options");
                plugin_mgr.facebook_login();
            }
        }
    }

    public void show_facebook_login_button()
    {
        // Passing false shows the login button and hides the logout button.
        toggle_facebook_login_button(false);
    }

    public void hide_facebook_login_button()
    {
        toggle_facebook_login_button(true);
    }
    
    /// <summary>
    /// logged_in true hides login and shows logout; both buttons must be assigned.
    /// </summary>
    public void toggle_facebook_login_button(bool logged_in)
    {
        m_facebook_login_button.Hide(logged_in);
        m_facebook_logout_button.Hide(!logged_in);
    }
};
