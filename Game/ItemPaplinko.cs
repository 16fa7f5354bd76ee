/*
 * Runs a Paplinko collectible from spawn to collection. init takes the item's list node and bucket
 * index and can slide the item and a rainbow in from an offset. init_scale then pulses the item's
 * scale and only afterwards makes it redeemable; until then, opening any of seven UI panels
 * removes the temporary start effects. resolve_object grants XP and the type-specific reward. It
 * then either falls back to base removal or turns the item into a UI popup that flies to a
 * destination, and the popup's callbacks update the displays. The bucket index is the only
 * game-specific data saved.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ItemPaplinko : ItemBase
{
    /// <summary>
    /// The number of seconds after init before can_be_collected can return true, measured with
    /// Time.time.
    /// </summary>
    private const float TIME_BEFORE_COLLECTION  = 1.0f;
    /// <summary>
    /// The movement times are smoothing times passed to SmoothDamp, not exact travel durations.
    /// </summary>
    private const float TIME_TO_MOVE_RAINBOW    = 0.35f;
    private const float TIME_TO_MOVE            = 1.3f;
    /// <summary>
    /// Each half of the spawn pulse (grow, then shrink) lasts this long, so the whole pulse takes
    /// about 0.5 s.
    /// </summary>
    private const float HALF_TIME_TO_SCALE      = 0.25f;

    //-----------------------------------------
    [SerializeField]private bool        m_go_to_center_first        = false;

    //-------------------------
    [SerializeField]private bool        m_stop_particle_system_upon_collection = false;
    //-------------------------
    [SerializeField]private GameObject  m_collection_effect         = null;
    [SerializeField]private GameObject  m_delayed_collection_effect = null;
    //-------------------------
    [SerializeField]private bool        m_move_to_bucket_on_spawn   = false;
    [SerializeField]private GameObject  m_start_particle_pop_up     = null;
    [SerializeField]private GameObject  m_prize_time_rainbow        = null;
    //-------------------------
    private GameObject                  m_start_particle_pop_up_instance;
    private GameObject                  m_prize_time_rainbow_instance;
    //-------------------------
    private TrailRenderer               m_rainbow_trail;
    /// <summary>
    /// Set by resolve_object. The move coroutines stop on it, and init_scale skips the pulse if it
    /// is already set.
    /// </summary>
    private bool                        m_item_collected;
    private float                       m_real_time_before_collection;
    //-------------------------
    private GameObject                  m_special_particle_effect_prefab;
    //-------------------------
    
    [SerializeField]private bool        m_does_let_score_display_on_collect = true;
    /// <summary>
    /// The factor applied to the starting scale at the peak of the spawn pulse; on a unit scale the
    /// default peaks near 1.25.
    /// </summary>
    [SerializeField]private float       m_max_scale_for_scale               = 1.25f;

    [SerializeField]private float       m_time_to_delay_collection_effect   = 2.0f;

    /// <summary>
    /// The offset added to the spawn position where the slide-in starts; the item then glides back
    /// to where it was spawned.
    /// </summary>
    [SerializeField]private Vector3     m_start_relative_position   = Vector3.zero;

    [SerializeField]private SoundItem.SoundEnum  m_start_sound      = SoundItem.SoundEnum.SOUND_NONE;

    /// <summary>
    /// NONE makes resolve_object use the base removal instead of a popup flight.
    /// </summary>
    [SerializeField]private PopUpDescriptions.DestinationLocations m_destination = PopUpDescriptions.DestinationLocations.MENU_BUTTON;

    // What the item is called in text shown to the player, e.g. "Coin"; empty when unset.
    [SerializeField]private string      m_item_descriptor           = string.Empty;
    
    //-------------------------

    private int m_paplinko_bucket = -1;

    /// <summary>
    /// Use this instead of the base init for these items: it calls the base init, then blocks
    /// redemption until init_scale finishes.
    /// </summary>
    public void init(LinkedListNode<ItemBase> nref, int paplinko_bucket)
    {
        init(nref);

        m_can_be_redeemed = false;

        m_paplinko_bucket = paplinko_bucket;

        // Stored as an absolute time so can_be_collected compares it directly with Time.time; e.g.
        // init at 10.0 s allows collection after 11.0 s.
        m_real_time_before_collection = Time.time + TIME_BEFORE_COLLECTION;

        // The trail stays hidden during the slide and the pulse; init_scale turns it back on.
        m_rainbow_trail = GetComponentInChildren<TrailRenderer>();
        if(m_rainbow_trail != null)
        {
            m_rainbow_trail.enabled = false;
        }

        //------------------------------
        if(GamePaplinko.has_game_started())
        {
            // The start pop-up is destroyed when init_scale finishes, or earlier if any of these
            // seven panels opens.
            if(m_start_particle_pop_up )
            {
                m_start_particle_pop_up_instance = (GameObject)GameObject.Instantiate(m_start_particle_pop_up);
                
                GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                if(game_ui_manager)
                {
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_HELP);
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_SHOP);
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PRIZE);
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE);
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_OPTIONS);
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
                    game_ui_manager.register_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
                }
            }

            if(m_prize_time_rainbow)
            {
                m_prize_time_rainbow_instance = (GameObject)GameObject.Instantiate(m_prize_time_rainbow);
                // Parenting the rainbow and zeroing its local position puts it at the item's
                // origin. Unparenting keeps that world position, so the rainbow no longer follows
                // the item.
                m_prize_time_rainbow_instance.transform.parent          = transform;
                m_prize_time_rainbow_instance.transform.localPosition   = Vector3.zero;
                m_prize_time_rainbow_instance.transform.parent          = null;
            }

            if(m_start_sound != SoundItem.SoundEnum.SOUND_NONE)
            {
                SoundManager.play_sound_static(m_start_sound);
            }

            // move_to_bucket starts init_scale itself when its slide ends, so returning here keeps
            // the pulse from starting twice.
            if(m_move_to_bucket_on_spawn)
            {
                StartCoroutine(move_rainbow_to_bucket());
                StartCoroutine(move_to_bucket ());
                return;
            }
        }
        // Reached when the game has not started or no slide is configured, so the pulse starts at
        // once.
        StartCoroutine(init_scale());
        //------------------------------
    }

    /// <summary>
    /// While the item slides in, the effect is only stored, and move_rainbow_to_bucket plays it
    /// when the rainbow lands; otherwise it plays now.
    /// </summary>
    public void play_particle_effect_in_bucket(GameObject particle_effect_prefab)
    {
        m_special_particle_effect_prefab = particle_effect_prefab;
        if(!m_move_to_bucket_on_spawn)
        {
            play_special_particle_effect();
        }
    }

    private void play_special_particle_effect()
    {
        if(m_special_particle_effect_prefab)
        {
            // The GameObject of every child particle system is destroyed, so the special effect
            // replaces them instead of playing on top.
            ParticleSystem [] particle_system_list = gameObject.GetComponentsInChildren<ParticleSystem>();
            for(int i = 0; i < particle_system_list.Length; ++i)
            {
                Destroy(particle_system_list[i].gameObject);
            }

            GameObject instance = (GameObject)GameObject.Instantiate(m_special_particle_effect_prefab);

            // The prefab's own position is read before parenting and reused as the local offset
            // under the item.
            Vector3 local_pos = instance.transform.localPosition;
            instance.transform.parent           = transform;
            instance.transform.localPosition    = local_pos;
        }
    }

    private IEnumerator move_rainbow_to_bucket()
    {
        if(m_prize_time_rainbow_instance == null)
            yield break;

        // Subtracting (0, 0, -0.5) adds 0.5 to z. The rainbow has no parent, so its local position
        // is also its world position.
        Vector3 start_destination       = m_prize_time_rainbow_instance.transform.localPosition + m_start_relative_position - new Vector3(0.0f, 0.0f, -0.5f);
        Vector3 final_destination       = m_prize_time_rainbow_instance.transform.localPosition - new Vector3(0.0f, 2.5f, -0.5f);
        Vector3 velocity                = new Vector3(0.0f, -1.0f, 0.0f);
        m_prize_time_rainbow_instance.transform.localPosition = start_destination;

        // The loop ends when the item is collected, or when the downward speed drops below 0.4
        // units per second near the target; the position is then snapped to the target. The
        // starting velocity of -1 lets the first check pass.
        while(!m_item_collected && velocity.y <= -0.4f)
        {
            m_prize_time_rainbow_instance.transform.localPosition = Vector3.SmoothDamp(m_prize_time_rainbow_instance.transform.localPosition, final_destination, ref velocity, TIME_TO_MOVE_RAINBOW);
            yield return new WaitForEndOfFrame();
        }

        m_prize_time_rainbow_instance.transform.localPosition = final_destination;

        if(m_special_particle_effect_prefab)
        {
            play_special_particle_effect();
        }
    }

    private IEnumerator move_to_bucket()
    {
        // The slide starts at the spawn position shifted by the offset, and final_destination is
        // the original spawn position.
        Vector3 start_destination       = transform.localPosition + m_start_relative_position;
        Vector3 final_destination       = transform.localPosition;
        Vector3 velocity                = new Vector3(0.0f, -1.0f, 0.0f);
        transform.localPosition         = start_destination;

        // This uses the same stop rule as the rainbow: collection, or a downward speed slower than
        // 0.4 units per second.
        while(!m_item_collected && velocity.y <= -0.4f)
        {
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, final_destination, ref velocity, TIME_TO_MOVE);
            yield return new WaitForEndOfFrame();
        }
        transform.localPosition = final_destination;

        StartCoroutine(init_scale());
    }

    private IEnumerator init_scale()
    {
        // The first pass lerps from the current scale up to m_max_scale_for_scale times that
        // scale, and the second pass lerps back. With HALF_TIME_TO_SCALE at 0.25, t grows by 4 ×
        // deltaTime per frame, so each pass takes about 0.25 s of scaled game time.
        Vector3     start_scale     = transform.localScale;
        Vector3     end_scale       = m_max_scale_for_scale*start_scale;

        float       inverse_half_time    = (1.0f/HALF_TIME_TO_SCALE);

        if(!m_item_collected)
        {
            for(int j = 0; j < 2; ++j)
            {
                float t = 0.0f;
                while(t < 1.0f)
                {
                    transform.localScale = Vector3.Lerp(start_scale, end_scale, t );
                    yield return new WaitForEndOfFrame();
                    t += inverse_half_time * Time.deltaTime;
                }
                
                // The lerp never runs at t = 1, so the first pass stops just short of the peak.
                // The second pass therefore starts from the actual current scale and heads back to
                // the original.
                end_scale   = start_scale;
                start_scale = transform.localScale;
            }
        }

        // Reached whether or not the pulse ran; from here on, can_be_collected depends only on the
        // one-second delay.
        m_can_be_redeemed = true;
        
        ParticleSystem particle_system = GetComponentInChildren<ParticleSystem>();
        if(particle_system != null)
        {
            particle_system.Play();
        }
        
        if(m_rainbow_trail != null)
        {
            m_rainbow_trail.enabled = true;
        }

        // The spawn effects are finished, so the panel handlers are removed and the temporary
        // pop-up and rainbow instances are destroyed.
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if(game_ui_manager)
        {
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_HELP);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_SHOP);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PRIZE);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_OPTIONS);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
        }

        if(m_start_particle_pop_up_instance != null)
        {
            Destroy(m_start_particle_pop_up_instance);
            m_start_particle_pop_up_instance = null;
        }

        if(m_prize_time_rainbow_instance != null)
        {
            Destroy(m_prize_time_rainbow_instance);
        }
    }

    /// <summary>
    /// Runs when one of the seven panels opens during the spawn sequence. It removes itself from
    /// all seven so it acts once, then destroys the start pop-up; nulling the field stops
    /// init_scale from destroying it again.
    /// </summary>
    private void change_panel_destroy_start_up()
    {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if(game_ui_manager)
        {
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_HELP);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_SHOP);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PRIZE);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_OPTIONS);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
            game_ui_manager.unregister_panel_change_delegate(change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
        }

        if(m_start_particle_pop_up_instance != null)
        {
            Destroy(m_start_particle_pop_up_instance);
            m_start_particle_pop_up_instance = null;
        }
    }

    public override void save_game_specific_data(BinaryWriter writer)
    {
        // The bucket is written as a 16-bit value and load_game_specific_data reads an Int16, so
        // both sides must keep the same width and order.
        writer.Write((short)m_paplinko_bucket);
    }

    public override void load_game_specific_data(BinaryReader reader)
    {
        // Any exception here, such as the stream ending early or a null spawner instance, logs a
        // warning and destroys this item's GameObject.
        try
        {
            m_paplinko_bucket = reader.ReadInt16();
            SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
            // Reparents the item under the spawn parent that the spawner returns for the saved
            // bucket.
            transform.parent = spawner.get_item_spawn_parent(m_paplinko_bucket).transform;
        }
        catch(Exception e)
        {
            Debug.LogWarning(e.ToString());
            Destroy(gameObject);
        }
    }

    public int get_paplinko_bucket()            { return m_paplinko_bucket; }

    public bool get_does_let_score_display_on_collect(){ return m_does_let_score_display_on_collect; }

    /// <summary>
    /// Both conditions are needed: m_can_be_redeemed becomes true only at the end of init_scale,
    /// and the time check enforces the one-second delay from init.
    /// </summary>
    public override bool can_be_collected()     { return m_can_be_redeemed && Time.time > m_real_time_before_collection; }

    /// <summary>
    /// The order is: XP first, then the collected flag that stops the spawn movement, then the
    /// per-type reward, then either base removal or the popup flight.
    /// </summary>
    public override void resolve_object(bool wait)
    {
        Player player = Player.get_instance();
        if(player)
        {
            // The metrics event is logged only for positive XP, but gain_xp is called whenever a
            // player exists.
            if(get_xp_value() > 0)
            {
                MetricsManager.log_aggregate_event("Levels::XPReceived10", "Type", 10, "Collection25", get_xp_value());
            }
            player.gain_xp(get_xp_value(), true);
        }

        m_item_collected = true;

        switch(m_item_type)
        {
        case ItemType.ITEM_CURRENCY:
            if(player)
            {
                // The item identifier is passed to the currency change call and is also built into
                // the metrics event name.
                player.change_current_bonus_currency(m_item_identifier, true, true, false);
                MetricsManager.log_aggregate_event("Coins::Gain25", "Type", 25, "Coins"+m_item_identifier, m_item_identifier);
            }
            break;
            
        case ItemType.ITEM_PRIZE:
            CollectionSetManager collection_manager = CollectionSetManager.get_instance();
            if(collection_manager)
            {
                // For prizes the item identifier is cast to a rarity, and identifier 3 selects the
                // rare-prize sound below.
                collection_manager.increment_prize(m_collection_identifier, (CollectionSetManager.RarityTypes)m_item_identifier, 1, wait);
            }
            if(m_item_identifier == 3)
            {
                SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_RARE_PRIZE_COLLECTED);
            }
            else
            {
                SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_PRIZE_COLLECTED);
            }
            
            // Children with a TrailRenderer are kept, so the trail stays visible while the item
            // flies; reached_destination removes it later.
            foreach(Transform trans in transform)
            {
                if(trans != null && trans.GetComponent<TrailRenderer>() == null)
                {
                    Destroy(trans.gameObject);
                }
            }
            break;
            
        case ItemType.ITEM_BONUS:
            BonusItem item = gameObject.GetComponent<BonusItem>();
            if(item != null)
            {
                // A BonusItemWithGenericReward component takes precedence over the plain
                // activate_bonus call.
                BonusItemWithGenericReward generic_reward = gameObject.GetComponent<BonusItemWithGenericReward>();
                if(generic_reward != null)
                {
                    generic_reward.activate_bonus(0, false);
                }
                else
                {
                    item.activate_bonus();
                }
            }
            break;
            
        case ItemType.ITEM_PUZZLE:
            PuzzleManager puzzle_manager = PuzzleManager.get_instance();        
            if(puzzle_manager)
            {
                puzzle_manager.redeem_current_puzzle_piece();
            }

            // Puzzle items drop all their children, the trail included.
            foreach(Transform trans in transform)
            {
                if(trans != null)
                {
                    Destroy(trans.gameObject);
                }
            }
            SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_PUZZLE_COLLECTED);
            break;
        }

        // With no destination the base version runs, which clears m_can_be_redeemed and applies
        // the spawner rule for the destruction behavior.
        if(m_destination == PopUpDescriptions.DestinationLocations.NONE)
        {
            base.resolve_object(wait);
        }
        else
        {
            // Any behavior other than DO_NOTHING calls the spawner with false here,
            // DESTROY_ON_COLLECTION included; the base class passes true for that case.
            if(m_destruction_behavior != DestroyBehavior.DO_NOTHING)
            {
                SpawnerBase.get_instance().destroy_object(this, false);
            }

            if(m_collection_effect)
            {
                ParticleSystemManager.play_one_shot_effect_static(m_collection_effect, transform.localPosition, transform.parent);
            }
            
            if(m_stop_particle_system_upon_collection)
            {
                ParticleSystem particle_system = GetComponentInChildren<ParticleSystem>();
                if(particle_system)
                {
                    particle_system.Stop();
                }
            }

            if(m_delayed_collection_effect)
            {
                // Invoke finds the method by its name string, so renaming
                // instantiate_delayed_collection_effect stops the delayed effect without any
                // compile error.
                Invoke("instantiate_delayed_collection_effect", m_time_to_delay_collection_effect);
            }

            GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if(game_ui_manager)
            {
                // During the flight the item is hidden whenever another panel opens and shown
                // again on the main panel; pop_up_complete removes all eight handlers.
                game_ui_manager.register_panel_change_delegate(enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
                game_ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);

                // With this flag the popup first travels to CENTER_BACK and then to the configured
                // destination.
                if(m_go_to_center_first)
                {
                    game_ui_manager.make_object_into_popup(gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.CENTER_BACK, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, m_destination, reached_destination, pop_up_complete);
                }
                else
                {
                    game_ui_manager.make_object_into_popup(gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, m_destination, reached_destination, pop_up_complete);
                }
            }
        }
    }

    private void instantiate_delayed_collection_effect()
    {
        if(m_delayed_collection_effect)
        {
            ParticleSystemManager.play_one_shot_effect_static(m_delayed_collection_effect, transform.localPosition, transform.parent);
        }
    }

    /// <summary>
    /// The popup calls this when it arrives. Prize and puzzle items swap into the matching top menu
    /// button, lose their trail and run their follow-up checks, and the method returns false for
    /// them. Every other type returns true and nothing else happens.
    /// </summary>
    private bool reached_destination(GameObject popup)
    {
        if(m_item_type == ItemType.ITEM_PRIZE || m_item_type == ItemType.ITEM_PUZZLE)
        {
            if(GameUIManagerPaplinko.get_instance_paplinko() != null)
            {
                GameUIManagerPaplinko.get_instance_paplinko().swap_top_menu_button((m_item_type == ItemType.ITEM_PRIZE ? GameUIManagerPaplinko.TopMenuButtonType.PRIZES : GameUIManagerPaplinko.TopMenuButtonType.PUZZLES), popup);
            }
            TrailRenderer trail_renderer = gameObject.GetComponentInChildren<TrailRenderer>();
            if(trail_renderer != null)
            {
                Destroy(trail_renderer.gameObject);
            }

            if(m_item_type == ItemType.ITEM_PRIZE)
            {
                CollectionSetManager collection_manager = CollectionSetManager.get_instance();
                if(collection_manager)
                {
                    collection_manager.check_completed_pop_up(m_collection_identifier);
                    collection_manager.check_star_event(m_collection_identifier);
                }
            }
            else if (m_item_type == ItemType.ITEM_PUZZLE)
            {
                GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                // The saved flag limits this help star to one showing while the key stays at 1,
                // and it appears only while help tips are enabled.
                if (game_ui_manager != null && game_ui_manager.helptips_enabled() && SaveSystem.GetInt("ItmPplnk::star_pointed_to_puzzle_piece", 0) == 0)
                {
                    game_ui_manager.add_star_event(StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP);
                    SaveSystem.SetInt("ItmPplnk::star_pointed_to_puzzle_piece", 1);
                    MetricsManager.log_event("HelperStar::ContextButtonPoint");
                }
            }

            return false;
        }
        return true;
    }

    /// <summary>
    /// The final popup callback refreshes the display that matches the item type and removes the
    /// eight renderer handlers that resolve_object registered. It then shows the renderers again in
    /// case a panel hid them during the flight.
    /// </summary>
    private void pop_up_complete()
    {
        Player player = Player.get_instance();
        if(player != null)
        {
            if(m_item_type == ItemType.ITEM_CURRENCY)
            {
                player.update_bonus_currency_display();
            }
            else if(m_item_type == ItemType.ITEM_BONUS)
            {
                player.update_consumable_display();
            }
        }
        
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if(game_ui_manager)
        {
            game_ui_manager.unregister_panel_change_delegate(enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
            game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
        }

        enable_all_renderers();
    }

    private void disable_all_renderers()
    {
        UnityHelper.set_renderer_recursively(transform, false);
    }

    private void enable_all_renderers()
    {
        UnityHelper.set_renderer_recursively(transform, true);
    }

    /// <summary>
    /// Uses the same test that resolve_object uses to choose between base removal and the popup
    /// flight.
    /// </summary>
    public bool has_destination()
    {
        return m_destination != PopUpDescriptions.DestinationLocations.NONE;
    }

    public string get_item_descriptor()
    {
        return m_item_descriptor;
    }

    
}
