/*
 * Keeps a mission panel in step with the mission system. init subscribes to mission start, end,
 * update, resume and paplinko-buck events, and each event refreshes the title, progress circles,
 * per-type completion counts, currency and skip button. When a mission ends, a completion popup is
 * raised whose button opens this screen, unless a paplinko buck was reported earlier; in that case
 * the screen opens at once and the buck icon flies to a target and grows back. The earned and
 * just-ended flags carry state between the ended and started callbacks, so the buck-gained event
 * must arrive before mission_ended for the flight path to run. Opening pauses the game and flags a
 * popup as open in the UI manager, and close_mission_screen undoes both.
 */
using System.Collections.Generic;

using UnityEngine;

public class MissionScreen : MonoBehaviour {

    /// <summary>
    /// Seconds for the buck icon to grow back to its start scale after its flight.
    /// </summary>
    const float ICON_GROW_TIME = 0.25f;
    /// <summary>
    /// Seconds for the buck icon's flight toward the target location.
    /// </summary>
    const float ICON_MOVE_TIME = 1f;

    [SerializeField] TextMesh m_progress_text_mesh = null;
    [SerializeField] CircleMesh m_progress_circle_mesh = null;
    [SerializeField] CircleMesh m_current_try_circle_mesh = null;
    [SerializeField] TextMesh m_mission_description_text_mesh = null;

    [SerializeField] CircleMesh m_progress_button_circle_mesh = null;
    [SerializeField] CircleMesh m_current_try_button_circle_mesh = null;

    [SerializeField] UIButton  m_skip_button = null;

    [SerializeField] GameObject    m_help_button = null;
    [SerializeField] GameObject    m_mission_button = null;

    [SerializeField] TextMesh   m_paplinko_bucks_text_mesh = null;
    [SerializeField] TextMesh   m_mission_point_progress_text_mesh = null;
    [SerializeField] TextMesh   m_total_missions_text_mesh = null;


    [SerializeField] GameObject m_paplinko_buck_icon = null;
    [SerializeField] GameObject m_icon_target_location = null;

    /// <summary>
    /// Pairs a text mesh with the mission type whose completion count it displays. Entries with no
    /// mesh are skipped and do not count toward the total.
    /// </summary>
    [System.Serializable]
    class MissionTextDescription {
        public TextMesh mission_text_mesh = null;
        public MissionSystemBase.MissionTypes mission_type = MissionSystemBase.MissionTypes.Gimmick;
    };

    [SerializeField] MissionTextDescription [] m_times_missions_completed_text_meshes = null;

    MissionSystemBase m_mission_system_ref = null;

    /// <summary>
    /// Local pose of the buck icon, captured in init. It is restored when the screen opens and is
    /// the end scale of the grow animation.
    /// </summary>
    Vector3     m_paplinko_buck_icon_start_position = Vector3.zero;
    Vector3     m_paplinko_buck_icon_start_scale = Vector3.one;

    /// <summary>
    /// Pose of the mission button's animated child, captured in activate_button so
    /// open_mission_screen can put it back after stopping the animation.
    /// </summary>
    Vector3     m_icon_start_position = Vector3.zero;
    Quaternion  m_icon_start_rotation = Quaternion.identity;
    Vector3     m_icon_start_scale = Vector3.one;

    /// <summary>
    /// Set by mission_ended so that the next mission_started delays the number refresh. That call
    /// clears it.
    /// </summary>
    bool        m_mission_just_ended = false;
    /// <summary>
    /// Set by the buck-gained event and read by mission_ended to choose the flight path. The next
    /// mission_started that sees it set only clears it instead of refreshing.
    /// </summary>
    bool        m_paplinko_buck_earned = false;
    /// <summary>
    /// True from the moment mission_ended starts the button animation until the screen is opened.
    /// While it is true, return_from_pause replays the animation.
    /// </summary>
    bool        m_icon_playing = false;

    Animation   m_icon_animation = null;
    /// <summary>
    /// Popup returned by the completion event. open_mission_screen destroys it if it is still
    /// referenced.
    /// </summary>
    GameObject  m_active_popup = null;

    /// <summary>
    /// Must run before any mission events reach this screen. If the mission system is missing, no
    /// callbacks are registered and the display is not filled, but the icon pose, the skip button
    /// and the pause hook are still set up.
    /// </summary>
    public void init() {
        m_mission_system_ref = MissionSystemBase.get_instance();
        if(m_mission_system_ref) {
            m_mission_system_ref.register_mission_started_delegate(mission_started);
            m_mission_system_ref.register_mission_ended_delegate(mission_ended);
            m_mission_system_ref.register_mission_updated_delegate(mission_updated);
            m_mission_system_ref.register_mission_resumed_delegate(mission_resumed);
            m_mission_system_ref.register_mission_gained_paplinko_buck_delegate(mission_paplinko_buck_gained);

            // The help button is swapped for the mission button only once the system is ready. The
            // swap is deferred through the initialized delegate, or done now if the system has
            // already started.
            if(!m_mission_system_ref.is_mission_system_started()) {
                m_mission_system_ref.register_mission_system_initialized_delegate(activate_button);
            }
            else {
                activate_button();
            }

            set_current_description_title();
            update_current_description();
        }

        // Captured before any animation moves the icon, so later resets return it here.
        if(m_paplinko_buck_icon) {
            m_paplinko_buck_icon_start_position = m_paplinko_buck_icon.transform.localPosition;
            m_paplinko_buck_icon_start_scale = m_paplinko_buck_icon.transform.localScale;
        }

        if(m_skip_button) {
            // The button calls back by method name, so this string must match skip_mission
            // exactly.
            m_skip_button.scriptWithMethodToInvoke = this;
            m_skip_button.methodToInvoke = "skip_mission";
        }

        // If game is running there is a chance the mission was completed and paused on normal ending we want to register the return from pause
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko() as GameUIManagerPaplinko;
        if (ui_mgr != null) {
            ui_mgr.register_panel_change_delegate(return_from_pause,GameUIManager.PanelChange.PANEL_MAIN);
        }
    }

    // Name and short description of missions to follow- use this method to differentiate based on current mission
    void set_current_description_title() {
        if(m_mission_system_ref) {
            m_mission_description_text_mesh.text = m_mission_system_ref.get_current_mission_string();
        }
    }

    // This method is where we should update the text from the current progress
    void update_current_description() {
        if(m_mission_system_ref) {
            float current_value, target_value, tray_value;
            // The out order is current, tray, then target.
            m_mission_system_ref.get_current_mission_values(out current_value,out tray_value,out target_value);

            // Mission Progress
            if (!Mathf.Approximately(target_value,0.0f)) {
                // A zero target leaves every progress display unchanged instead of dividing by
                // zero. Example: 7 of 20 gives 0.35, shown as 35%. The text is floored and capped
                // at 100, so 25 of 20 shows 100% while the circles receive the raw 1.25.
                float percentage = current_value / target_value;
                if (m_progress_text_mesh) {
                    m_progress_text_mesh.text = Mathf.Min(Mathf.FloorToInt(percentage * 100.0f),100).ToString() + "%";
                }
                if (m_progress_circle_mesh) {
                    m_progress_circle_mesh.set_percent_complete(percentage);
                }

                if (m_progress_button_circle_mesh) {
                    m_progress_button_circle_mesh.set_percent_complete(percentage);
                }
            }

            // Total Completed
            int total_completed = 0;
            // Each type's count goes to its own mesh and is summed for the total. With two entries
            // showing 3 and 5, the total mesh shows 8.
            foreach (MissionTextDescription mission_text_description in m_times_missions_completed_text_meshes) {
                if (mission_text_description.mission_text_mesh) {
                    int completed = m_mission_system_ref.get_times_mission_type_completed(mission_text_description.mission_type);
                    mission_text_description.mission_text_mesh.text = completed.ToString();
                    total_completed += completed;
                }
            }
            if (m_total_missions_text_mesh) {
                m_total_missions_text_mesh.text = total_completed.ToString();
            }

            // Paplinko bucks
            Player player = Player.get_instance() as Player;
            if(player && m_paplinko_bucks_text_mesh) {
                m_paplinko_bucks_text_mesh.text = player.get_current_premium_currency().ToString();
            }

            // progress to next paplinko buck
            if (m_mission_point_progress_text_mesh) {
                // Shown as points so far over points per buck, for example 40/100.
                m_mission_point_progress_text_mesh.text = m_mission_system_ref.get_current_mission_points().ToString() + "/" + m_mission_system_ref.get_mission_points_to_paplinko_buck().ToString();
            }

            // Show/Hide Skip
            if (m_mission_system_ref.show_skip()) {
                if (m_skip_button.IsHidden()) {
                    m_skip_button.Hide(false);
                    UnityHelper.set_renderer_recursively(m_skip_button.transform,true);
                }
            }
            else {
                if (!m_skip_button.IsHidden()) {
                    m_skip_button.Hide(true);
                    UnityHelper.set_renderer_recursively(m_skip_button.transform,false);
                }
            }
        }
    }

    /// <summary>
    /// Target of the skip button's by-name callback set in init.
    /// </summary>
    void skip_mission() {
        m_mission_system_ref.skip_mission(false);
    }

    void mission_updated() {
        update_current_description();
    }

    /// <summary>
    /// While a buck is marked as earned, this only clears the flag and leaves the display alone.
    /// Otherwise the title is refreshed at once. The numbers are refreshed immediately, or after
    /// the system's between-missions delay if a mission just ended.
    /// </summary>
    void mission_started() {
        if(m_paplinko_buck_earned) {
            m_paplinko_buck_earned = false;
        }
        else {
            set_current_description_title();
            if(m_mission_just_ended) {
                m_mission_just_ended = false;
                // This will delay the update of the missions display to make sure everything has flown into place and the player can see the results of their mission completion
                Invoke("update_current_description",m_mission_system_ref.get_time_between_missions());
            }
            else {
                update_current_description();
            }
        }
    }

    void mission_resumed() {
        set_current_description_title();
        update_current_description();
    }

    /// <summary>
    /// Only the earned flag decides the path here: open the screen with the buck flight, or raise
    /// the completion popup and animate the mission button.
    /// </summary>
    void mission_ended(MissionSystemBase.MissionTypes type) {
        m_mission_just_ended = true;

        if(m_paplinko_buck_earned) {
            open_screen_and_move_paplinko_icon();
        }
        else {
            if(m_icon_animation) {
                // Marks the icon as playing so that return_from_pause can restart it after a
                // pause.
                m_icon_animation.Play();
                m_icon_playing = true;
            }

            GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko() as GameUIManagerPaplinko;
            if(ui_mgr) {
                // The popup's first child whose name contains Button is rewired to open this
                // screen. The loop stops at that child even if it has no UIButton.
                GameObject popup = ui_mgr.popup_event(PopUpManager.PopUpEvent.Mission_Completed,null,mission_pop_up_finished);
                m_active_popup = popup;
                if(popup) {
                    foreach (Transform t in popup.transform) {
                        if(t.name.Contains("Button")) {
                            UIButton popup_button = t.gameObject.GetComponent<UIButton>();
                            if(popup_button) {
                                popup_button.scriptWithMethodToInvoke = this;
                                popup_button.methodToInvoke = "open_mission_screen";

                                if(popup_button.soundOnClick) {
                                    SoundManager sounds = SoundManager.get_instance() as SoundManager;
                                    if(sounds) {
                                        // The click sound is swapped for the AudioSource that the
                                        // SoundManager returns for that prefab.
                                        popup_button.soundOnClick = sounds.get_audio_source_from_prefab(popup_button.soundOnClick);
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only sets the flag. mission_ended must come after this call for the flight path to be taken.
    /// </summary>
    void mission_paplinko_buck_gained() {
        m_paplinko_buck_earned = true;
    }

    /// <summary>
    /// Returns early if the UI manager reports a popup open. Otherwise it drops any completion
    /// popup, claims the popup-open state, moves the screen to the origin, activates it, pauses the
    /// game, returns the ball and resets both icons to their rest poses. Without a UI manager the
    /// screen still opens.
    /// </summary>
    void open_mission_screen() {
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko() as GameUIManagerPaplinko;

        if (ui_mgr) {
            if(ui_mgr.is_pop_up_open()) {
                //If a pop up is open we don't want to mess interrupt the current flow of actions
                return;
            }

            if(m_active_popup != null) {
                ui_mgr.destroy_active_popup(m_active_popup);
            }
            ui_mgr.dismiss_pop_up_menu();
            // These flags tell other UI, such as the pop-out menu, that the main panel is not
            // active and a popup is open. close_mission_screen resets both.
            ui_mgr.set_consider_main_panel_active(false);
            ui_mgr.set_pop_up_open(true);
        }

        // Pairs with close_mission_screen, which deactivates the screen and parks it at (30, -30,
        // 0).
        transform.localPosition = Vector3.zero;
        gameObject.SetActiveRecursively(true);

        GameBase game_base = GameBase.get_instance();

        if(game_base) {
            game_base.pause_game();
        }
        
        PaplinkoManager paplinko_mgr = PaplinkoManager.get_instance();
        if(paplinko_mgr) {
            paplinko_mgr.return_ball();
        }

        // The pose saved in activate_button is put back by hand after stopping. Clearing
        // m_icon_playing keeps a later return from pause from restarting the animation.
        if(m_icon_animation) {
            m_icon_playing = false;
            m_icon_animation.Stop();
            m_icon_animation.transform.localPosition = m_icon_start_position;
            m_icon_animation.transform.localRotation = m_icon_start_rotation;
            m_icon_animation.transform.localScale = m_icon_start_scale;
        }

        if(m_paplinko_buck_icon) {
            m_paplinko_buck_icon.transform.localPosition = m_paplinko_buck_icon_start_position;
            m_paplinko_buck_icon.transform.localScale = m_paplinko_buck_icon_start_scale;
        }

    }

    /// <summary>
    /// Reverses open_mission_screen: it deactivates and parks the screen, unpauses the game, and
    /// hands the main panel and popup state back to the UI manager.
    /// </summary>
    public void close_mission_screen() {
        gameObject.SetActiveRecursively(false);
        transform.localPosition = new Vector3(30.0f,-30.0f,0.0f);

        GameBase game_base = GameBase.get_instance();

        if(game_base) {
            game_base.unpause_game();
        }

        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko() as GameUIManagerPaplinko;

        if (ui_mgr) {
            ui_mgr.set_consider_main_panel_active(true);
            ui_mgr.set_pop_up_open(false);
        }
    }

    /// <summary>
    /// Runs once the mission system is initialized. The mission button takes the help button's
    /// world position, its animated child's pose is saved, and the help button is destroyed. With
    /// no help button nothing happens, so m_icon_animation stays null and every icon-animation step
    /// is skipped.
    /// </summary>
    void activate_button() {
        if(m_help_button) {
            if(m_mission_button) {
                m_mission_button.transform.position = m_help_button.transform.position;
                m_icon_animation = m_mission_button.GetComponentInChildren<Animation>();
                if(m_icon_animation) {
                    m_icon_start_position = m_icon_animation.transform.localPosition;
                    m_icon_start_rotation = m_icon_animation.transform.localRotation;
                    m_icon_start_scale = m_icon_animation.transform.localScale;
                }
            }
            Destroy(m_help_button);
        }
    }

    /// <summary>
    /// Opens the screen first so the icon is reset to its rest pose before the flight reads its
    /// starting position.
    /// </summary>
    void open_screen_and_move_paplinko_icon() {
        open_mission_screen();

        if(m_paplinko_buck_icon) {
            StartCoroutine(move_paplinko_icon(ICON_MOVE_TIME));
        }
    }

    /// <summary>
    /// Moves the icon in world space to the target while scaling it toward the target's local
    /// scale. It then refreshes the currency display and runs mission_started, snaps the icon back
    /// to its rest position and grows it from the target's scale to its own. At 60 frames per
    /// second with ICON_MOVE_TIME 1, t gains about 0.0167 per frame, so the flight takes about 60
    /// frames and the 0.25 s grow about 15.
    /// </summary>
    System.Collections.IEnumerator move_paplinko_icon(float time_for_move) {
        Vector3 start_position = m_paplinko_buck_icon.transform.position;
        float inverse_time_for_move = 1.0f/time_for_move;
        for (float t = 0f; t < 1.0f; ) {
            m_paplinko_buck_icon.transform.position = Vector3.Lerp(start_position,m_icon_target_location.transform.position,t);
            m_paplinko_buck_icon.transform.localScale = Vector3.Lerp(m_paplinko_buck_icon_start_scale,m_icon_target_location.transform.localScale,t);
            yield return new WaitForEndOfFrame ();
            // t advances after the yield, so the first frame draws at t = 0 and the loop exits
            // before drawing at exactly the target.
            t += Time.deltaTime * inverse_time_for_move;
        }

        Player player = Player.get_instance();
        if(player) {
            player.update_premium_currency_display();
        }

        // Called here so the display waits for the flight. If m_paplinko_buck_earned is still set,
        // this call only clears it. Otherwise it refreshes the display after a delay, because
        // mission_ended set m_mission_just_ended.
        mission_started();

        // Grow animation
        float inverse_grow_time = 1.0f / ICON_GROW_TIME;
        m_paplinko_buck_icon.transform.localPosition = m_paplinko_buck_icon_start_position;
        for (float t = 0f; t < 1.0f; ) {
            m_paplinko_buck_icon.transform.localScale = Vector3.Lerp(m_icon_target_location.transform.localScale,m_paplinko_buck_icon_start_scale,t);
            yield return new WaitForEndOfFrame ();
            t += Time.deltaTime * inverse_grow_time;
        }

        // Snaps to the exact start scale because the grow loop ends before t reaches 1.
        m_paplinko_buck_icon.transform.localScale = m_paplinko_buck_icon_start_scale;
    }

    /// <summary>
    /// Callback handed to the completion popup. It always returns true.
    /// </summary>
    bool mission_pop_up_finished(GameObject pop_up) {
        return true;
    }

    /// <summary>
    /// Registered in init for returns to the main panel. It restarts the button animation only if
    /// mission_ended started it and the screen has not been opened since.
    /// </summary>
    public void return_from_pause() {
        if(m_icon_playing) {
            m_icon_animation.Play();
        }
    }
}
