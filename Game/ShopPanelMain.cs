/*
 * Hooks the shop panel into the game's UI manager when it wakes and keeps a static handle to the
 * first instance. Awake parents the panel under GameUIManagerPaplinko, fills in missing
 * panel-change targets and swaps button sounds for SoundManager ones. It then binds the coin, ball
 * and bucks text meshes to the player's counters and finally reports the panel as loaded. Nothing
 * is wired when no UI manager exists at Awake.
 */
using UnityEngine;

public class ShopPanelMain : MonoBehaviour
{
    [SerializeField]
    private EffectsScreen m_effects_screen_instance;
    public EffectsScreen EffectsScreenInstance
    {
        get { return m_effects_screen_instance; }
    }

    [SerializeField]
    private UIScrollList m_shop_scroll_list;
    public UIScrollList ShopScrollList
    {
        get { return m_shop_scroll_list; }
    }

    [SerializeField]
    private GameObject m_shop_panel;
    public GameObject ShopPanel
    {
        get { return m_shop_panel; }
    }

    [SerializeField]
    private TextMesh m_coin_text;
    [SerializeField]
    private TextMesh m_ball_text;
    [SerializeField]
    private TextMesh m_bucks_text;

    //
    //------------------------------------------------------------


    //------------------------------------------------------------
    /* Static private
    */
    //
    private static ShopPanelMain s_instance = null;
    //
    //------------------------------------------------------------

		
    //------------------------------------------------------------
    /* private
    */
    //
    private void Awake()
    {
        // Only the first instance to wake is kept; a later one still wires its own panel, but
        // get_instance keeps returning the first.
        if (s_instance == null)
        {
            s_instance = this;
        }

        //attach to GSM
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager)
        {
            game_ui_manager.AddChild(m_shop_panel);

            UIBtnChangePanel[] ui_btns = m_shop_panel.GetComponentsInChildren<UIBtnChangePanel>();
            for (int i = 0; i < ui_btns.Length; i++)
            {
                // The shop scroll list doesn't require a ChangePanel component, but we have some of them that need it.
                if(ui_btns[i].panelManager == null)
                {
                    // Buttons already pointing at a manager keep it; only empty ones get the UI
                    // manager, cast with as, which yields null if it is not a UIPanelManager.
                    ui_btns[i].panelManager = (game_ui_manager as UIPanelManager);
                }
            }

            // s_instance is set by now, so the guard inside attach_sound_assets passes.
            attach_sound_assets();

            // Shop requires references to the balls and bucks, and we have to hook it up to the player
            Player player = Player.get_instance();
            // The counters are bound only if a Player exists when this Awake runs; otherwise the
            // three texts are left unbound.
            if(player != null)
            {
                // Each text mesh gets two registrations: a hookup tagging it with a TextMeshType,
                // then a delegate reading its value from the player.
                game_ui_manager.add_ui_text_mesh_hookup(
                    m_coin_text,
                    string.Empty,
                    string.Empty,
                    GameUIManager.TextMeshType.CURRENCY_COUNT);

                game_ui_manager.add_ui_text_mesh(
                    m_coin_text,
                    string.Empty,
                    string.Empty,
                    new GameBase.GetIntDelegate(player.get_current_bonus_currency));

                // The ball text follows the player's consumable count.
                game_ui_manager.add_ui_text_mesh_hookup(
                    m_ball_text,
                    string.Empty,
                    string.Empty,
                    GameUIManager.TextMeshType.CONSUMABLE_COUNT);

                game_ui_manager.add_ui_text_mesh(
                    m_ball_text,
                    string.Empty,
                    string.Empty,
                    new GameBase.GetIntDelegate(player.get_current_consumable_count));

                // The bucks text follows the player's premium currency, while the coin text above
                // follows bonus currency.
                game_ui_manager.add_ui_text_mesh_hookup(
                    m_bucks_text,
                    string.Empty,
                    string.Empty,
                    GameUIManager.TextMeshType.PREMIUM_CURRENCY_COUNT);

                game_ui_manager.add_ui_text_mesh(
                    m_bucks_text,
                    string.Empty,
                    string.Empty,
                    new GameBase.GetIntDelegate(player.get_current_premium_currency));
            }

            // Sent last, after the panel is parented, wired, given sounds and bound to the player.
            game_ui_manager.invoke_panel_scene_loaded("Shop_Panel");
        }
    }
    //------------------------------------------------------------


    //------------------------------------------------------------
    /* Static public
    */
    //
    public static ShopPanelMain get_instance()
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
        // Does nothing before any instance has woken, or when SoundManager is absent, in which
        // case the original prefab sounds stay.
        if (s_instance != null)
        {
            UIButton[] buttons = m_shop_panel.GetComponentsInChildren<UIButton>();
            SoundManager sound_manager = SoundManager.get_instance();
            if (sound_manager)
            {
                if (buttons != null)
                {
                    for (int i = 0; i < buttons.Length; ++i)
                    {
                        UIButton btn = buttons[i];
                        if (btn != null && btn.soundOnClick != null)
                        {
                            // Only active children are found, as GetComponentsInChildren is called
                            // without includeInactive; each found sound prefab is replaced by the
                            // source SoundManager returns.
                            btn.soundOnClick = sound_manager.get_audio_source_from_prefab(btn.soundOnClick);
                        }
                    }
                }

                ScrollListArrows[] scroll_arrows = m_shop_panel.GetComponentsInChildren<ScrollListArrows>();
                if (scroll_arrows != null)
                {
                    for (int i = 0; i < scroll_arrows.Length; ++i)
                    {
                        // The arrow buttons on the Shop panel use a different sound.
                        ScrollListArrows btn = scroll_arrows[i];
                        if (btn != null && btn.ButtonSound != null)
                        {
                            btn.ButtonSound = sound_manager.get_audio_source_from_prefab(btn.ButtonSound);
                        }
                    }
                }
            }
        }
    }
    //------------------------------------------------------------
}
