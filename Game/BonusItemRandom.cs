/*
 * When collected, this mystery box opens and reveals one bonus chosen by weighted chance.
 * activate_bonus_logic copies every configured bonus under a new spinner object, picks the final
 * index, and hooks panel-change delegates that hide or show the box and spinner. It then starts
 * cycle_through_bonuses, which floats and grows the spinner while switching between bonuses,
 * settles on the chosen one and hands it to the UI as a popup. The popup callback starts
 * clean_up_coroutine. That coroutine unhooks the delegates, waits for the main panel, resolves the
 * chosen bonus, and destroys the box, the unchosen copies and the spinner.
 */
using System.Collections;
using UnityEngine;

public class BonusItemRandom : BonusItem
{
    /// <summary>
    /// Pairs a bonus prefab with an integer weight. The weights are summed and used relative to
    /// each other, so they need not total 100.
    /// </summary>
    [System.Serializable]
    private class BonusWithChance
    {
        [SerializeField]
        public ItemPaplinko m_bonus = null;
        [SerializeField]
        public int m_percent_chance = 0;
    }

    /// <summary>
    /// Seconds between switches of the shown bonus; switching runs during both the float phase and
    /// the display phase.
    /// </summary>
    [SerializeField]
    private float m_cycle_interval = 0.1f;
    /// <summary>
    /// Seconds the spinner takes to rise and grow from its initial pose to its final pose; both
    /// spinner speeds are divided by it.
    /// </summary>
    [SerializeField]
    private float m_float_duration = 2;
    /// <summary>
    /// Seconds of further switching after the float ends, before the final bonus is locked in.
    /// </summary>
    [SerializeField]
    private float m_cycle_display_time = 0.5f;
    [SerializeField]    
    private float m_final_display_time = 0.5f;
    
    [SerializeField]
    private float m_delay_before_float = 0;

    [SerializeField]
    private float m_idle_animation_interval = 10f;

    /// <summary>
    /// The spinner starts at zero scale, so the bonuses grow from nothing during the float.
    /// </summary>
    private Vector3 m_initial_spinner_scale = Vector3.zero;
    private Vector3 m_initial_spinner_offset = new Vector3(0, 1.5f, 0);
    private Vector3 m_final_spinner_scale = new Vector3(0.75f, 0.75f, 0.75f);
    private Vector3 m_final_spinner_offset = new Vector3(0, 2, 0);
    private float m_spinner_speed = 1;
    private float m_spinner_scale_speed = 1;

    /// <summary>
    /// Applied when the box opens. The offset is added to the box's position, not assigned.
    /// </summary>
    private Vector3 m_box_open_scale = new Vector3(1.5f, 1.1f, 1);
    private Vector3 m_box_open_offset = new Vector3(-0.24f, 0.1f, 0);
    
    [SerializeField]
    private BonusWithChance[] m_possible_bonuses = null;

    [SerializeField]
    private ParticleSystem m_open_particles = null;
    
    /// <summary>
    /// Per-activation copies in the same slot order as m_possible_bonuses, so an index means the
    /// same bonus in both arrays and in the bonus manager calls.
    /// </summary>
    private BonusWithChance[] m_bonus_instances = null;

    private int m_final_index = 0; // the index of the bonus item that will be revealed
    private int m_current_index = 0; // the index of the bonus item that is currently displayed

    private PackedSprite m_sprite = null;
    private GameObject m_spinner = null;

    /// <summary>
    /// Shared by all boxes. init sets it from the saved first-time flag, and the first activation
    /// clears it, so only that box gets the ball-spill override.
    /// </summary>
    private static bool m_is_first_bonus = false;

    /// <summary>
    /// Accumulates float time. Once it passes m_float_duration, the cycling loop moves from moving
    /// the spinner to counting display time.
    /// </summary>
    private float m_float_timer = 0;
    /// <summary>
    /// Set when the box opens; this ends idle_animation_coroutine at its next wake-up.
    /// </summary>
    private bool m_is_box_open = false;

    public override void init(BonusManagerBase bonus_mgr)
    {
        m_sprite = GetComponent<PackedSprite>();
        if (m_sprite == null)
        {
            Debug.LogWarning("BonusItemRandom has no PackedSprite component");
            return;
        }

        // Defaults to 1 when nothing is saved, so the first box initialised in a save takes this
        // path.
        int is_first_random = SaveSystem.GetInt("BonusItemRandom::is_first", 1);
        if (is_first_random == 1)
        {
            m_is_first_bonus = true;
            if (transform.parent)
            {
                string name = transform.parent.gameObject.name;
                // The parent's name from its seventh character onward must parse as an integer
                // bucket number, or int.Parse throws. That number minus one is cast to a
                // destination.
                int bucket_num = int.Parse(name.Substring(6));

                StarManager.Destinations destination = (StarManager.Destinations)(bucket_num - 1);
                // Destinations at either end are moved one step inward: BUCKET5 becomes BUCKET4
                // and BUCKET1 becomes BUCKET2.
                if (destination == StarManager.Destinations.BUCKET5)
                    destination = StarManager.Destinations.BUCKET4;
                else if (destination == StarManager.Destinations.BUCKET1)
                    destination = StarManager.Destinations.BUCKET2;

                GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
                if (ui_mgr)
                    ui_mgr.display_help_message(HelpTipManager.HelpItemTypes.BONUS_APPEARED, destination, true);
            }
            // Written even when there is no parent and no tip was shown, so the first-time path
            // runs once per save.
            SaveSystem.SetInt("BonusItemRandom::is_first", 0);
        }
        StartCoroutine(idle_animation_coroutine());
    }

    protected override void activate_bonus_logic()
    {
        // The spinner is a sibling of the box under the same parent, so the scale change applied
        // to the box on opening does not scale the bonus copies.
        m_spinner = new GameObject();
        m_spinner.transform.parent = transform.parent;
        m_spinner.transform.localPosition = Vector3.zero;
        
        if (m_possible_bonuses.Length > 0)
        {
            m_bonus_instances = new BonusWithChance[m_possible_bonuses.Length];

            for (int i = 0; i < m_bonus_instances.Length; ++i)
            {
                // Null entries leave a null slot, which the weight sum, cycling and clean-up below
                // skip.
                if (m_possible_bonuses[i] != null && m_possible_bonuses[i].m_bonus != null)
                {
                    m_bonus_instances[i] = new BonusWithChance();
                    m_bonus_instances[i].m_bonus = (ItemPaplinko)Instantiate(m_possible_bonuses[i].m_bonus);
                    m_bonus_instances[i].m_bonus.transform.parent = m_spinner.transform;
                    // The spinner sits at the parent's origin, so giving each copy the box's local
                    // position places it over the box.
                    m_bonus_instances[i].m_bonus.transform.localPosition = transform.localPosition;
                    m_bonus_instances[i].m_percent_chance = m_possible_bonuses[i].m_percent_chance;
                    // Leaves m_final_index on the first non-null slot. That fallback stands if the
                    // weighted pick below matches nothing.
                    if (m_bonus_instances[m_final_index] == null)
                        m_final_index = i;
                }
            }

            // Hides every renderer under the box, then turns the box's own renderer back on.
            UnityHelper.set_renderer_recursively(transform, false);
            renderer.enabled = true;

            transform.localScale = m_box_open_scale;
            transform.localPosition += m_box_open_offset;
            m_sprite.PlayAnim(1);
            m_sprite.renderer.enabled = true;
            m_is_box_open = true;

            m_spinner.transform.localPosition += m_initial_spinner_offset;
            m_spinner.transform.localScale = m_initial_spinner_scale;

            // Weighted pick: integer Random.Range returns a value in [0, sum), and each slot owns
            // a span as wide as its weight. With weights 20, 30 and 50 the sum is 100. A roll of
            // 35 misses slot 0 (0 to 19), so the running total becomes 20, and it falls in slot 1
            // (20 to 49), so index 1 is chosen.
            int summed_chances = 0;
            for (int i = 0; i < m_bonus_instances.Length; ++i)
            {
                if (m_bonus_instances[i] != null)
                    summed_chances += m_bonus_instances[i].m_percent_chance;
            }
            // If every weight is 0, Range(0, 0) returns 0, no span matches, and the fallback index
            // from the copy loop stands.
            int random_value = UnityEngine.Random.Range(0, summed_chances);
            int running_total = 0;
            for (int i = 0; i < m_bonus_instances.Length; ++i)
            {
                if (m_bonus_instances[i] == null)
                    continue;
                if (random_value >= running_total && random_value < running_total + m_bonus_instances[i].m_percent_chance)
                {
                    m_final_index = i;
                    break;
                }
                else
                {
                    running_total += m_bonus_instances[i].m_percent_chance;
                }
            }

            // the first one out HAS to be a ball spill
            if (m_is_first_bonus)
            {
                // check if we've got a ball spill, if so it has to be this one
                for (int i = 0; i < m_bonus_instances.Length; ++i)
                {
                    // Overrides the weighted pick with the first slot whose bonus has a
                    // BonusItemBallSpill component. If no slot has one, the weighted pick stays.
                    if (m_bonus_instances[i] != null && m_bonus_instances[i].m_bonus.GetComponent<BonusItemBallSpill>())
                    {
                        m_final_index = i;
                        break;
                    }
                }

                // Cleared even when no ball spill was found, so the override is tried only once.
                m_is_first_bonus = false;
            }

            GameUIManagerPaplinko ui_man = GameUIManagerPaplinko.get_instance_paplinko();
            if (ui_man)
            {
                // The box and spinner are hidden while any of these other panels is shown, and
                // they reappear on returning to the main panel. clean_up_coroutine removes these
                // same registrations.
                ui_man.register_panel_change_delegate(enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
                ui_man.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
            }

            SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_BONUS_BOX_COLLECTED);

            StartCoroutine(cycle_through_bonuses());
        }
        else
        {
            // With no configured bonuses, the box is removed through the spawner instead of
            // opening.
            ItemBase base_bonus = gameObject.GetComponent<ItemBase>();
            SpawnerBase spawner = SpawnerBase.get_instance();
            if (base_bonus && spawner)
                spawner.destroy_object(base_bonus, true);
        }
    }

    private IEnumerator cycle_through_bonuses()
    {
        yield return new WaitForSeconds(m_delay_before_float);
        
        if (m_open_particles)
        {
            UnityHelper.set_renderer_recursively(m_open_particles.gameObject.transform, true);
            m_open_particles.Play(true);
        }

        // Sets both speeds so the spinner covers its full offset and scale change in
        // m_float_duration. With the defaults this is (2 - 1.5) / 2 = 0.25 units per second upward
        // and (0.75 - 0) / 2 = 0.375 scale per second.
        m_spinner_speed = (m_final_spinner_offset.y - m_initial_spinner_offset.y) / m_float_duration;
        m_spinner_scale_speed = (m_final_spinner_scale.x - m_initial_spinner_scale.x) / m_float_duration;

        float cycle_timer = 0;
        float cycle_display_timer = 0;
        // Two phases: while m_float_timer is within m_float_duration the spinner moves and grows,
        // and afterwards cycle_display_timer counts up to m_cycle_display_time. Switching runs in
        // both, so the defaults give about 2.5 seconds of switching, one switch per 0.1 seconds.
        while (cycle_display_timer <= m_cycle_display_time)
        {
            cycle_timer += Time.deltaTime;
            if (cycle_timer >= m_cycle_interval)
            {
                change_active();
                // Resetting to 0 rather than subtracting the interval drops leftover frame time,
                // so switches can come slightly later than the interval.
                cycle_timer = 0;
            }

            if (m_float_timer <= m_float_duration)
            {
                m_spinner.transform.localPosition += (new Vector3(0, m_spinner_speed, 0) * Time.deltaTime);
                m_spinner.transform.localScale += (Vector3.one * m_spinner_scale_speed * Time.deltaTime);
                m_float_timer += Time.deltaTime;
            }
            else
            {
                cycle_display_timer += Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }

        // Locks in the result: hides whatever the cycle left showing and shows the slot at
        // m_final_index.
        if (m_bonus_instances[m_current_index] != null)
            m_bonus_instances[m_current_index].m_bonus.gameObject.SetActiveRecursively(false);
        m_current_index = m_final_index;
        m_bonus_instances[m_current_index].m_bonus.gameObject.SetActiveRecursively(true);

        // Logs the prefab's name from m_possible_bonuses rather than the copy's, using the shared
        // slot index.
        if (m_possible_bonuses[m_current_index].m_bonus != null)
        {
            MetricsManager.log_event_with_parameters("Bonus::BoxCollected", "BonusEffect", m_possible_bonuses[m_current_index].m_bonus.name);
        }

        // Snaps to the exact end pose, because per-frame steps can stop short of it or overshoot
        // it.
        m_spinner.transform.localPosition = m_final_spinner_offset;
        m_spinner.transform.localScale = m_final_spinner_scale;

        yield return new WaitForSeconds(m_final_display_time);

        m_sprite.renderer.enabled = false;

        if (m_open_particles)
        {
            m_open_particles.Stop();
        }

        BonusManagerPaplinko bonus_manager = BonusManagerPaplinko.get_instance_paplinko();
        if (bonus_manager != null)
        {
            // The first time the bonus manager sees this slot index, it records it and the popup
            // uses the long-wait centre destination; later reveals use the plain centre. Both use
            // popup_destroyed as the callback that starts clean-up.
            if (!bonus_manager.has_activated_random_bonus(m_current_index))
            {
                bonus_manager.set_random_bonus_active(m_current_index);

                GameUIManagerPaplinko.get_instance_paplinko().make_object_into_popup(m_bonus_instances[m_current_index].m_bonus.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                    PopUpDescriptions.DestinationLocations.CENTER_LONG_WAIT, popup_destroyed, null);
            }
            else
            {
                GameUIManagerPaplinko.get_instance_paplinko().make_object_into_popup(m_bonus_instances[m_current_index].m_bonus.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                    PopUpDescriptions.DestinationLocations.CENTER, popup_destroyed, null);
            }
        }
    }

    /// <summary>
    /// Panel-change callbacks. Each covers both the box and the spinner, because the bonus copies
    /// live under the spinner, not under the box.
    /// </summary>
    private void disable_all_renderers()
    {
        UnityHelper.set_renderer_recursively(transform, false);
        UnityHelper.set_renderer_recursively(m_spinner.transform, false);
    }

    private void enable_all_renderers()
    {
        UnityHelper.set_renderer_recursively(transform, true);
        UnityHelper.set_renderer_recursively(m_spinner.transform, true);
    }

    /// <summary>
    /// Hides the shown slot, then steps forward with wrap-around until it reaches a non-null slot,
    /// trying at most once per slot. With slots [A, null, B] and index 0, it skips index 1 and
    /// lands on 2; the next call wraps to 0.
    /// </summary>
    private void change_active()
    {
        if (m_bonus_instances[m_current_index] != null)
            m_bonus_instances[m_current_index].m_bonus.gameObject.SetActiveRecursively(false);

        for (int tries = 0; tries < m_bonus_instances.Length; ++tries)
        {
            if (++m_current_index >= m_bonus_instances.Length)
            {
                m_current_index = 0;
            }
            if (m_bonus_instances[m_current_index] != null)
                break;
        }
        
        if (m_bonus_instances[m_current_index] != null)
            m_bonus_instances[m_current_index].m_bonus.gameObject.SetActiveRecursively(true);
    }

    /// <summary>
    /// Returns false in every case; its only work is starting clean-up.
    /// </summary>
    private bool popup_destroyed(GameObject popup)
    {
        clean_up();

        return false;
    }

    private void clean_up()
    {
        StartCoroutine(clean_up_coroutine());
    }

    public IEnumerator clean_up_coroutine()
    {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager)
        {
            game_ui_manager.unregister_panel_change_delegate(enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);

            // Everything after this loop waits until the main panel is current and active.
            while (!game_ui_manager.is_main_panel_current_and_active())
            {
                yield return new WaitForEndOfFrame();
            }
        }


        if (m_bonus_instances[m_current_index].m_bonus)
        {
            // Destruction behavior is set to DO_NOTHING around resolve_object, so resolving does
            // not apply the bonus's own rule. The saved behavior then decides: the bonus is
            // destroyed here only when that behavior was DESTROY_ON_COLLECTION and the bonus has
            // no destination.
            ItemBase.DestroyBehavior destroy_behavior = m_bonus_instances[m_current_index].m_bonus.get_destruction_behavior();
            m_bonus_instances[m_current_index].m_bonus.set_destruction_behavior(ItemBase.DestroyBehavior.DO_NOTHING);
            m_bonus_instances[m_current_index].m_bonus.resolve_object(false);
            if (!m_bonus_instances[m_current_index].m_bonus.has_destination() && destroy_behavior == ItemBase.DestroyBehavior.DESTROY_ON_COLLECTION)
                Destroy(m_bonus_instances[m_current_index].m_bonus.gameObject);
        }

        // Moving the chosen bonus to the box's parent keeps it out of the spinner, which is
        // destroyed below along with its children.
        if (m_bonus_instances[m_current_index].m_bonus.gameObject != null)
            m_bonus_instances[m_current_index].m_bonus.gameObject.transform.parent = transform.parent;

        // Destroys every unchosen copy and skips null slots.
        for (int i = 0; i < m_bonus_instances.Length; ++i)
        {
            if (i != m_current_index && m_bonus_instances[i] != null)
                Destroy(m_bonus_instances[i].m_bonus.gameObject);
        }

        ItemBase item = gameObject.GetComponent<ItemBase>();
        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
        // Removes the box and also clears its bucket, unlike the empty-configuration path, which
        // calls destroy_object.
        if (item && spawner)
            spawner.destroy_object_and_clear_bucket(item, true);

        if (m_spinner != null)
            Destroy(m_spinner);
    }

    /// <summary>
    /// Replays animation 0 every m_idle_animation_interval seconds until the box opens.
    /// </summary>
    public IEnumerator idle_animation_coroutine()
    {
        while (m_is_box_open == false)
        {
            m_sprite.PlayAnim(0);
            yield return new WaitForSeconds(m_idle_animation_interval);
        }
    }
}
