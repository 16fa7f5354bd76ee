/*
 * Hooks the achievements panel into the game's UI manager when it wakes and keeps a static handle
 * to the latest instance. Awake parents the panel under GameUIManagerPaplinko and points its
 * panel-change buttons at the manager's UIPanelManager. It then swaps the click sounds for ones
 * from SoundManager, and only after that reports the panel as loaded. All of this is skipped when
 * no UI manager exists yet.
 */
using UnityEngine;

public class AchievementPanelMain : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_achievements_title;
    public TextMesh Achievements_Title
    {
        get { return m_achievements_title; }
    }

    [SerializeField]
    private UIScrollList m_achievements_scroll_list;
    public UIScrollList Achievements_Scroll_List
    {
        get { return m_achievements_scroll_list; }
    }

    [SerializeField]
    private GameObject m_achievements_panel;
    public GameObject Achievements_Panel
    {
        get { return m_achievements_panel; }
    }


    //------------------------------------------------------------
    /* Static private
    */
    //
    private static AchievementPanelMain s_instance = null;
    //------------------------------------------------------------

		
    //------------------------------------------------------------
    /* private */
    //
    void Awake()
    {
        // Assigned unconditionally, so if several instances wake, the last one is what
        // get_instance returns; it stays null until the first Awake.
        s_instance = this;

        //attach to GSM
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager)
        {
            game_ui_manager.AddChild(m_achievements_panel);

            UIBtnChangePanel[] ui_btns = m_achievements_panel.GetComponentsInChildren<UIBtnChangePanel>();
            for (int i = 0; i < ui_btns.Length; i++)
            {
                // Every button is overwritten, even one already wired; the lookup uses
                // GetComponent, so it yields null when the manager carries no UIPanelManager.
                ui_btns[i].panelManager = game_ui_manager.GetComponent(typeof(UIPanelManager)) as UIPanelManager;
            }

            attach_sound_assets();

            // Runs last so the panel is already parented, wired and given its sounds when the load
            // is reported.
            game_ui_manager.invoke_panel_scene_loaded("Achievement_Panel");
        }
    }

    //

    //------------------------------------------------------------


    //------------------------------------------------------------
    /* public static
    */
    //
    public static AchievementPanelMain get_instance()
    {
        return s_instance;
    }
    //------------------------------------------------------------


    //------------------------------------------------------------
    /* public
    */
    //
    public void attach_sound_assets()
    {
        // Guards on the static handle, so calling this before any Awake does nothing;
        // GetComponentsInChildren without arguments skips inactive children, whose sounds are left
        // as they are.
        if (s_instance != null)
        {
            UIButton[] buttons = Achievements_Panel.GetComponentsInChildren<UIButton>();
            if (buttons != null)
            {
                for (int i = 0; i < buttons.Length; ++i)
                {
                    UIButton btn = buttons[i];
                    if (btn != null && btn.soundOnClick != null)
                    {
                        // Each prefab reference is replaced by whatever SoundManager returns for
                        // it.
                        btn.soundOnClick = SoundManager.get_instance().get_audio_source_from_prefab(btn.soundOnClick);
                    }
                }
            }

            ScrollListArrows[] scroll_arrows = Achievements_Panel.GetComponentsInChildren<ScrollListArrows>();
            if (scroll_arrows != null)
            {
                for (int i = 0; i < scroll_arrows.Length; ++i)
                {
                    // The arrow buttons on the Achievement's panel use a different sound.
                    ScrollListArrows btn = scroll_arrows[i];
                    if (btn != null && btn.ButtonSound != null)
                    {
                        btn.ButtonSound = SoundManager.get_instance().get_audio_source_from_prefab(btn.ButtonSound);
                    }
                }
            }
        }
    }
    //------------------------------------------------------------
}
