/*
 * Drives one prize-line panel of prize slots, a reward slot and a trade button. `init` either
 * fills every slot with "coming soon" overlays when no collection set is passed, or copies each
 * prize's item icon and the set's reward icon into the panel and adds lock overlays while the set
 * is locked. After that, the owner calls `update`, which refreshes the counts, the rank texts and
 * the trade button's look, and removes the lock overlays once the set unlocks. Taps open one of
 * three trade-in screens, and only while none of them is already active. `m_item_icons`,
 * `m_reward_icon` and `m_trade_button_pressed` are shared between `init`, `update` and the input
 * handlers, so `init` has to run first.
 */
using UnityEngine;

public class PrizesScreenComponent : MonoBehaviour
{
    #region PrizeUIDescription

    /// <summary>
    /// Inspector description of one prize slot: the button the icons are parented under, the count
    /// text and the tab that animates once the prize has been collected.
    /// </summary>
    [System.Serializable]
    private class PrizeUIDescription
    {
        /// <summary>
        /// Cast to int, this is used as the prize index when the slot is tapped, so its numeric
        /// value must match the prize order in the collection set.
        /// </summary>
        public CollectionSetManager.RarityTypes m_prize_rarity;
        public UIButton m_button_parent;
        public PackedSprite m_number_tab;
        public TextMesh m_text_mesh;
        /// <summary>
        /// Filled at runtime by `init` with the icon copy made for this slot, and handed to the
        /// prize trade-in screen on tap; it stays null for slots whose prize has no item.
        /// </summary>
        [System.NonSerialized]
        public ItemBase m_item_icon = null;
    }

    #endregion

    #region TradeButtonDescription

    /// <summary>
    /// Inspector description of the prize-line trade button and the visuals that `update` lights up
    /// or fades out.
    /// </summary>
    [System.Serializable]
    private class TradeButtonDescription
    {
        public UIButton m_trade_button;
        public PackedSprite m_arrow;
        public PackedSprite m_trade_image;
        public TextMesh m_trade_text;
        /// <summary>
        /// Runtime cache of the trade text's starting material, so that `update` can switch between
        /// it and the faded material.
        /// </summary>
        [System.NonSerialized]
        public Material m_original_text_material = null;
    }

    #endregion

    [SerializeField] private CollectionSet m_collection_set = null;
    [SerializeField] private TextMesh m_prizeline_title_text_mesh = null;
    [SerializeField] private TextMesh m_prizeline_rank_text_mesh = null;
    [SerializeField] private TextMesh m_prizeline_number_level_text_mesh = null;
    [SerializeField] private PrizeUIDescription[] m_prize_text_meshes = null;
    [SerializeField] private GameObject m_reward_position = null;
    [SerializeField] private TradeButtonDescription m_trade_button_description = null;
    [SerializeField] private Material m_faded_out_font_material = null;
    [SerializeField] private PackedSprite m_locked_prize_icon = null;
    [SerializeField] private PackedSprite m_coming_soon_icon = null;

    /// <summary>
    /// Local scale applied to slot icons and overlays; the reward overlay uses it times 1.15.
    /// </summary>
    [SerializeField] private float m_prize_scaling = 0.95f;
    /// <summary>
    /// Put in front of each collected count, so a prefix of "x" and a count of 3 display "x3".
    /// </summary>
    [SerializeField] private string m_text_mesh_prefix = string.Empty;

    /// <summary>
    /// One overlay per slot plus one extra last entry that sits on the reward position; `update`
    /// destroys them all and leaves an empty array once the set is unlocked.
    /// </summary>
    private PackedSprite[] m_locked_prize_icons = null;
    private PrizeTradeInScreen m_prize_trade_in_screen = null;
    private PrizelineTradeInScreen m_prizeline_trade_in_screen = null;
    private PrizeLineTradeInLockedScreen m_prizeline_trade_in_locked_screen = null;
    private ItemBase[] m_item_icons = null;
    private SpriteBase m_reward_icon = null;
    /// <summary>
    /// Parent object of the level text, found in `init` and shown or hidden by `update`.
    /// </summary>
    private GameObject m_rank_number_object = null;
    /// <summary>
    /// Set on press and cleared on release or tap by `trade_in_prizeline`, and read by `update` to
    /// hold the trade image static while held.
    /// </summary>
    private bool m_trade_button_pressed = false;

    public void init(PrizeTradeInScreen prize_trade_in_screen, PrizelineTradeInScreen prizeline_trade_in_screen, PrizeLineTradeInLockedScreen prizeline_trade_in_locked_screen, CollectionSet collection_set)
    {
        // With no collection set, the panel is blanked: texts are emptied, buttons are disabled,
        // and every slot plus the reward position gets a "coming soon" overlay instead of an icon.
        if (collection_set == null)
        {
            m_prizeline_title_text_mesh.text = string.Empty;
            m_prizeline_rank_text_mesh.text = string.Empty;
            UnityHelper.set_renderer_recursively(m_prizeline_number_level_text_mesh.transform.parent, false);
            m_prizeline_number_level_text_mesh.text = string.Empty;
            m_trade_button_description.m_trade_text.text = string.Empty;
            m_trade_button_description.m_trade_button.controlIsEnabled = false;

            // One extra entry for the reward position; with 4 slots, indices 0 to 3 sit on the
            // slot buttons and index 4 on the reward position.
            m_locked_prize_icons = new PackedSprite[m_prize_text_meshes.Length + 1];
            for (int loop_A = 0; loop_A < m_prize_text_meshes.Length; ++loop_A)
            {
                m_locked_prize_icons[loop_A] = (PackedSprite)GameObject.Instantiate(m_coming_soon_icon);
                m_locked_prize_icons[loop_A].transform.parent = m_prize_text_meshes[loop_A].m_button_parent.transform;
                m_locked_prize_icons[loop_A].transform.localRotation = Quaternion.identity;
                // Local z of -3 places the overlay at a different depth from item icons (-2) and
                // the reward icon (-1) under the same parents.
                m_locked_prize_icons[loop_A].transform.localPosition = new Vector3(0.0f, 0.0f, -3.0f);
                m_locked_prize_icons[loop_A].transform.localScale = Vector3.one * m_prize_scaling;
                m_locked_prize_icons[loop_A].gameObject.layer = gameObject.layer;

                m_prize_text_meshes[loop_A].m_text_mesh.text = string.Empty;
                m_prize_text_meshes[loop_A].m_button_parent.controlIsEnabled = false;
            }

            m_locked_prize_icons[m_locked_prize_icons.Length - 1] = (PackedSprite)GameObject.Instantiate(m_coming_soon_icon);
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.parent = m_reward_position.transform;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localRotation = Quaternion.identity;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
            // The reward overlay is a little larger than a slot overlay, e.g. 0.95 × 1.15 =
            // 1.0925.
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localScale = (Vector3.one * m_prize_scaling) * 1.15f;
            m_locked_prize_icons[m_locked_prize_icons.Length - 1].gameObject.layer = gameObject.layer;
        }
        else
        {
            m_collection_set = collection_set;
            m_prize_trade_in_screen = prize_trade_in_screen;
            m_prizeline_trade_in_screen = prizeline_trade_in_screen;
            m_prizeline_trade_in_locked_screen = prizeline_trade_in_locked_screen;

            if (m_prizeline_trade_in_screen)
            {
                // From here on, every prize-line trade reported by that screen calls
                // `activate_trade_in_effects` with the traded set's identifier.
                m_prizeline_trade_in_screen.register_prizeline_traded_delegate(activate_trade_in_effects);
            }

            SoundManager sound_manager = SoundManager.get_instance();

            if (m_collection_set)
            {
                if (m_trade_button_description.m_trade_button)
                {
                    m_trade_button_description.m_trade_button.AddInputDelegate(trade_in_prizeline);
                    if (sound_manager)
                    {
                        // Swaps the button's click sound for whatever the sound manager returns
                        // for that prefab; the same is done for each slot button below.
                        m_trade_button_description.m_trade_button.soundOnClick = sound_manager.get_audio_source_from_prefab(m_trade_button_description.m_trade_button.soundOnClick);
                    }
                }

                if (m_trade_button_description.m_trade_text)
                {
                    // Must be captured before `update` first runs, because `update` compares
                    // against this material to decide whether to fade or restore the text.
                    m_trade_button_description.m_original_text_material = m_trade_button_description.m_trade_text.renderer.material;
                }

                if (m_prizeline_title_text_mesh)
                {
                    m_prizeline_title_text_mesh.text = m_collection_set.get_display_name();
                }

                if (m_prizeline_number_level_text_mesh)
                {
                    m_rank_number_object = m_prizeline_number_level_text_mesh.transform.parent.gameObject;
                }

                // One entry per slot; entries stay null where the prize or its item is missing,
                // and the whole array is later passed to the prize-line trade-in screen.
                m_item_icons = new ItemBase[m_prize_text_meshes.Length];
                for (int loop_A = 0; loop_A < m_prize_text_meshes.Length; ++loop_A)
                {
                    m_prize_text_meshes[loop_A].m_button_parent.AddInputDelegate(trade_in_individual_prize);
                    if (sound_manager)
                    {
                        m_prize_text_meshes[loop_A].m_button_parent.soundOnClick = sound_manager.get_audio_source_from_prefab(m_prize_text_meshes[loop_A].m_button_parent.soundOnClick);
                    }

                    // The slot index doubles as the prize index here, while a tap looks the prize
                    // up through `m_prize_rarity`.
                    Prize prize = m_collection_set.get_prize_script_by_index(loop_A);

                    if (prize)
                    {
                        if (prize.get_item())
                        {
                            // A fresh copy of the prize's item is placed under the slot button at
                            // local z -2, using this panel's layer.
                            m_item_icons[loop_A] = (ItemBase)GameObject.Instantiate(prize.get_item());
                            m_item_icons[loop_A].transform.parent = m_prize_text_meshes[loop_A].m_button_parent.transform;
                            m_item_icons[loop_A].transform.localRotation = Quaternion.identity;
                            m_item_icons[loop_A].transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
                            m_item_icons[loop_A].transform.localScale = Vector3.one * m_prize_scaling;
                            m_item_icons[loop_A].gameObject.layer = gameObject.layer;

                            //HACK: removing this will cause a prefab to become nested inside of itself KEEP THIS CODE
                            TrailRenderer trail = m_item_icons[loop_A].gameObject.GetComponent<TrailRenderer>();
                            if (trail)
                            {
                                Destroy(trail);
                            }

                            // Every child of the copy is removed, so only the root object remains
                            // as the slot icon.
                            foreach (Transform child in m_item_icons[loop_A].transform)
                            {
                                Destroy(child.gameObject);
                            }

                            //Give the prize the icon it won't instantiate a new one (it has to be because of these pesky trails)
                            m_prize_text_meshes[loop_A].m_item_icon = m_item_icons[loop_A];

                        }
                    }
                }

                if (m_reward_position)
                {
                    m_reward_icon = m_collection_set.get_trade_in_icon_copy();
                    if (m_reward_icon)
                    {
                        //Preserve the scale before assigning it to the new parent
                        Vector3 icon_scale = m_reward_icon.transform.localScale;
                        // Assigning a parent keeps the world transform and so rewrites
                        // `localScale`; the stored value is written back just after.
                        m_reward_icon.transform.parent = m_reward_position.transform;
                        m_reward_icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
                        m_reward_icon.transform.localScale = icon_scale;
                    }
                }

                // Lock state is refreshed before it is read, the same order `update` uses.
                m_collection_set.check_collection_locked();
                if (m_collection_set.is_collection_locked())
                {
                    // Same overlay layout as the no-collection branch, but built from the lock
                    // icon prefab.
                    m_locked_prize_icons = new PackedSprite[m_prize_text_meshes.Length + 1];
                    for (int loop_A = 0; loop_A < m_prize_text_meshes.Length; ++loop_A)
                    {
                        m_locked_prize_icons[loop_A] = (PackedSprite)GameObject.Instantiate(m_locked_prize_icon);
                        m_locked_prize_icons[loop_A].transform.parent = m_prize_text_meshes[loop_A].m_button_parent.transform;
                        m_locked_prize_icons[loop_A].transform.localRotation = Quaternion.identity;
                        m_locked_prize_icons[loop_A].transform.localPosition = new Vector3(0.0f, 0.0f, -3.0f);
                        m_locked_prize_icons[loop_A].transform.localScale = Vector3.one * m_prize_scaling;
                        m_locked_prize_icons[loop_A].gameObject.layer = gameObject.layer;
                    }

                    m_locked_prize_icons[m_locked_prize_icons.Length - 1] = (PackedSprite)GameObject.Instantiate(m_locked_prize_icon);
                    m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.parent = m_reward_position.transform;
                    m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localRotation = Quaternion.identity;
                    m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
                    m_locked_prize_icons[m_locked_prize_icons.Length - 1].transform.localScale = (Vector3.one * m_prize_scaling) * 1.15f;
                    m_locked_prize_icons[m_locked_prize_icons.Length - 1].gameObject.layer = gameObject.layer;
                }
            }
        }
    }

    /// <summary>
    /// Responds only when the traded set is this panel's own set, pulsing the rank text through the
    /// UI manager with a default data set and 2.0 as the last argument.
    /// </summary>
    public void activate_trade_in_effects(int identifier)
    {
        if (m_collection_set && identifier == m_collection_set.get_identifier())
        {
            GameUIManager ui_manager = GameUIManager.get_instance();
            GameUIManager.PulsatingTextCoroutineDataSet data_set = new GameUIManager.PulsatingTextCoroutineDataSet();

            if (ui_manager && m_prizeline_rank_text_mesh)
            {
                ui_manager.pulsate_text(m_prizeline_rank_text_mesh.transform, data_set, 2.0f);
            }
        }
    }

    /// <summary>
    /// Not Unity's `Update`, so the owner must call it after `init`; every call re-derives the
    /// whole panel from the collection set's current state.
    /// </summary>
    public void update()
    {
        if (m_collection_set)
        {
            if (m_prizeline_rank_text_mesh)
            {
                if (m_collection_set.get_has_traded_once())
                {
                    m_prizeline_rank_text_mesh.text = m_collection_set.get_trade_in_rank_display_string();
                }
                else
                {
                    m_prizeline_rank_text_mesh.text = string.Empty;
                }
            }

            if (m_prizeline_number_level_text_mesh)
            {
                if (m_collection_set.get_has_traded_once())
                {
                    // The stored rank level is zero-based, so level 0 is shown as "1".
                    m_prizeline_number_level_text_mesh.text = (m_collection_set.get_trade_in_rank_level() + 1).ToString();
                }
                else
                {
                    m_prizeline_number_level_text_mesh.text = string.Empty;
                }
            }

            // Activation is switched only when it disagrees with `get_has_traded_once`, so a
            // steady state costs no `SetActiveRecursively` call.
            if (m_rank_number_object && m_rank_number_object.active == false && m_collection_set.get_has_traded_once())
            {
                m_rank_number_object.SetActiveRecursively(true);
            }
            else if (m_rank_number_object && m_rank_number_object.active && m_collection_set.get_has_traded_once() == false)
            {
                m_rank_number_object.SetActiveRecursively(false);
            }

            // Counts slots with at least one prize collected, not total prizes; counts of 2, 0, 1
            // and 3 give 3.
            int fully_collected_count = 0;
            for (int loop_A = 0; loop_A < m_prize_text_meshes.Length; ++loop_A)
            {
                Prize prize = m_collection_set.get_prize_script_by_index(loop_A);

                if (prize && m_prize_text_meshes[loop_A] != null)
                {
                    fully_collected_count += prize.get_num_collected() > 0 ? 1 : 0;

                    if (m_prize_text_meshes[loop_A].m_text_mesh)
                    {
                        m_prize_text_meshes[loop_A].m_text_mesh.text = m_text_mesh_prefix + prize.get_num_collected();
                    }

                    if (m_prize_text_meshes[loop_A].m_number_tab)
                    {
                        // A zero count freezes the tab, and any count above zero plays its first
                        // animation.
                        if (prize.get_num_collected() == 0)
                        {
                            m_prize_text_meshes[loop_A].m_number_tab.RevertToStatic();
                        }
                        else
                        {
                            m_prize_text_meshes[loop_A].m_number_tab.PlayAnim(0);
                        }
                    }
                }
            }

            // The trade button is lit only when exactly four slots have a nonzero count; any other
            // total takes the faded branch.
            if (fully_collected_count == 4)
            {
                if (m_trade_button_description.m_arrow)
                {
                    m_trade_button_description.m_arrow.PlayAnim(0);
                    if (m_trade_button_description.m_arrow.GetComponent<Pulse>() != null)
                    {
                        m_trade_button_description.m_arrow.GetComponent<Pulse>().enable();
                    }
                }

                if (m_trade_button_description.m_trade_image)
                {
                    // While the trade button is held, the image stays static and resumes animating
                    // after release.
                    if (m_trade_button_pressed == false)
                    {
                        m_trade_button_description.m_trade_image.PlayAnim(0);
                    }
                    else
                    {
                        m_trade_button_description.m_trade_image.RevertToStatic();
                    }
                }

                // The original material is only written back when it differs, so repeated calls
                // assign nothing.
                if (m_trade_button_description.m_original_text_material && m_trade_button_description.m_trade_text.renderer.material != m_trade_button_description.m_original_text_material)
                {
                    m_trade_button_description.m_trade_text.renderer.material = m_trade_button_description.m_original_text_material;
                }
            }
            else
            {
                if (m_trade_button_description.m_arrow)
                {
                    m_trade_button_description.m_arrow.RevertToStatic();
                    if (m_trade_button_description.m_arrow.GetComponent<Pulse>() != null)
                    {
                        m_trade_button_description.m_arrow.GetComponent<Pulse>().disable();
                    }
                }

                if (m_trade_button_description.m_trade_image)
                {
                    m_trade_button_description.m_trade_image.RevertToStatic();
                }

                // The faded material is applied only while the text still shows the original one,
                // which also means it is not reassigned on every call.
                if (m_trade_button_description.m_original_text_material && m_faded_out_font_material && m_trade_button_description.m_trade_text.renderer.material == m_trade_button_description.m_original_text_material)
                {
                    m_trade_button_description.m_trade_text.renderer.material = m_faded_out_font_material;
                }
            }

            m_collection_set.check_collection_locked();
            if (m_collection_set.is_collection_locked() == false)
            {
                if (m_locked_prize_icons != null)
                {
                    // Overlays are destroyed once the set is no longer locked; the empty array
                    // that follows makes later calls loop zero times.
                    for (int loop_A = 0; loop_A < m_locked_prize_icons.Length; ++loop_A)
                    {
                        GameObject.Destroy(m_locked_prize_icons[loop_A].gameObject);
                    }

                    m_locked_prize_icons = new PackedSprite[0];
                }
            }
        }
    }

    /// <summary>
    /// On a tap with no trade-in screen open, the handler finds the slot whose button was hit. An
    /// unlocked set opens the prize screen with that slot's prize and icon. Otherwise the locked
    /// screen opens with the set's lock puzzle, which also happens when the set is unlocked but no
    /// prize screen is assigned.
    /// </summary>
    private void trade_in_individual_prize(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (is_screen_open() == false)
            {
                foreach (PrizeUIDescription description in m_prize_text_meshes)
                {
                    if (ptr.targetObj.gameObject == description.m_button_parent.gameObject)
                    {
                        if (m_collection_set.is_collection_locked() == false && m_prize_trade_in_screen)
                        {
                            // The icon copy made in `init` is passed so the screen can use it, or
                            // null when the slot had no item.
                            m_prize_trade_in_screen.show_screen(m_collection_set, m_collection_set.get_prize_script_by_index((int)description.m_prize_rarity), description.m_item_icon != null ? description.m_item_icon.gameObject : null);
                        }
                        else if (m_prizeline_trade_in_locked_screen)
                        {
                            m_prizeline_trade_in_locked_screen.show_screen(m_collection_set.get_lock_puzzle());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Press and release only track the held state that `update` reads; a tap also clears it before
    /// opening the prize-line trade screen, or the locked screen under the same rule as a single
    /// prize.
    /// </summary>
    private void trade_in_prizeline(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            m_trade_button_pressed = true;
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            m_trade_button_pressed = false;
        }

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            m_trade_button_pressed = false;
            if (is_screen_open() == false)
            {
                if (m_collection_set.is_collection_locked() == false && m_prizeline_trade_in_screen)
                {
                    // Hands over the panel's own icon array and reward icon, not new copies.
                    m_prizeline_trade_in_screen.show_screen(m_collection_set, m_item_icons, m_reward_icon);
                }
                else if (m_prizeline_trade_in_locked_screen)
                {
                    m_prizeline_trade_in_locked_screen.show_screen(m_collection_set.get_lock_puzzle());
                }
            }
        }
    }

    /// <summary>
    /// Returns true if any of the three screens is assigned and active; unassigned screens are
    /// skipped.
    /// </summary>
    private bool is_screen_open()
    {
        if (m_prize_trade_in_screen && m_prize_trade_in_screen.is_screen_active())
        {
            return true;
        }

        if (m_prizeline_trade_in_screen && m_prizeline_trade_in_screen.is_screen_active())
        {
            return true;
        }

        if (m_prizeline_trade_in_locked_screen && m_prizeline_trade_in_locked_screen.is_screen_active())
        {
            return true;
        }

        return false;
    }
}
