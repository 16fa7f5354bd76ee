/*
 * Runs a helper star character that walks along five bucket waypoints and flies to two top
 * corners, working through a queue of help events such as high scores, rare prizes, level ups,
 * misses and tips. init must run first: it hooks the star into game, UI, spawner and level HUD
 * callbacks, creates one hidden sprite instance per animation prefab and builds lookup arrays
 * keyed by enum value. Event callbacks fill m_help_event_list, and update, which advances movement
 * with Time.deltaTime, moves the star toward the head event's waypoint, plays its animation on
 * arrival and then removes it. Every sprite instance reports completion to anim_complete_check,
 * which decides what plays next (idle loop, a random idle interrupt, or holding a help animation
 * until a tap or tip dismissal). State shared across these paths includes m_current_sprite, the
 * busy flags and the position fields m_current_location, m_temp_destination and m_current_t.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a scene object with the Destinations slot it stands for; init copies each entry into
    /// m_waypoint_array at that slot's integer value, so position lookups become an array index.
    /// </summary>
    [Serializable]
    private class Waypoint
    {
        public GameObject m_destination_location;
        public Destinations m_location_description = Destinations.TOP_LEFT;
    }

    /// <summary>
    /// Per-event configuration set in the inspector; the animation instance is not serialized and
    /// is filled in by init, so it exists only after init has run.
    /// </summary>
    [Serializable]
    private class HelpItemInfo
    {
        public HelpItemType        bonus_type;
        public PackedSprite        help_animation_prefab;
        [NonSerialized]
        public PackedSprite        help_animation_instance;
        public Destinations        destination = Destinations.BUCKET5;

        /// <summary>
        /// Queue entries are copies, so setting a destination on a queued entry leaves the
        /// configured item untouched; the instance reference is copied as well, so every copy of
        /// one type plays the same sprite object.
        /// </summary>
        public HelpItemInfo(HelpItemInfo rhs)
        {
            bonus_type              = rhs.bonus_type;
            destination             = rhs.destination;
            help_animation_prefab   = rhs.help_animation_prefab;
            help_animation_instance = rhs.help_animation_instance;
        }
    }

    /// <summary>
    /// The integer order is the walking order: move_to_destination steps m_current_location by +1
    /// or -1 and compares values to choose a direction, so lower values lie toward the left. Values
    /// above BUCKET5 are top positions reached by flying. NONE makes move_to_destination report
    /// arrival at once, and SIZE sizes m_waypoint_array.
    /// </summary>
    public enum Destinations
    {
        NONE = -1,

        BUCKET1 = 0,
        BUCKET2 = 1,
        BUCKET3 = 2,
        BUCKET4 = 3,
        BUCKET5 = 4,

        TOP_LEFT = 5,
        TOP_RIGHT = 6,

        SIZE
    };

    /// <summary>
    /// Each value indexes m_help_item_array, and SIZE gives that array's length and upper range
    /// bound.
    /// </summary>
    public enum HelpItemType
    {
        HIGH_SCORE =            0,
        RARE_PRIZE =            1,
        LEVEL_UP =              2,
        HELP =                  3,
        HELP_ANIMATION =        4,
        MULT_MISS =             5,
        SCORE_MISS =            6,
        HIGH_SCORE_MISS =       7,
        CONTEXT_SENSITIVE_TIP = 8,
        SHOP_TIP =              9,
        MISSION_TIP =           10,

        SIZE
    };

    /// <summary>
    /// Listeners receive the destination of the help event the star has just reached, from update.
    /// </summary>
    public delegate void StarDestinationDelegate(Destinations destination);
    
    // Should help find any missing references in the inspector
    [SerializeField]
    private UIButton                                        m_star_button;
    [SerializeField]
    private GameObject                                      m_shop_button_particle_fx;
    [SerializeField]
    private GameObject                                      m_context_button_particle_fx;
    [SerializeField]
    private GameObject                                      m_message_parent;
    /// <summary>
    /// Configured events; init stores each one in m_help_item_array at its bonus_type, so if two
    /// entries share a type the later one is the one looked up.
    /// </summary>
    [SerializeField]
    private HelpItemInfo[]                                  m_help_items;
    [SerializeField]
    private Waypoint[]                                      m_waypoints;
    /// <summary>
    /// Seconds spent on one waypoint segment; init turns it into m_lerp_step_value = 1 / value, so
    /// 0.5 gives a step of 2 and a segment lasts half a second. A value of zero or less stops init
    /// with an error.
    /// </summary>
    [SerializeField]
    private float                                           m_time_between_waypoints = 1.0f;
    [SerializeField]
    private PackedSprite                                    m_walk_animation_prefab;
    [SerializeField]
    private PackedSprite                                    m_fly_animation_prefab;
    [SerializeField]
    private PackedSprite                                    m_idle_loop_animation_prefab;
    [SerializeField]
    private PackedSprite                                    m_high_score_idle_loop_animation_prefab;
    [SerializeField]
    private PackedSprite[]                                  m_idle_interrupt_animation_prefabs;
    [SerializeField]
    private PackedSprite[]                                  m_high_score_idle_interrupt_animation_prefabs;
    /// <summary>
    /// Seconds of idle loop play, counted down in update, before an idle interrupt animation may
    /// replace the loop.
    /// </summary>
    [SerializeField]
    private float                                           m_time_between_idle_interrupts = 20.0f;
    
    /// <summary>
    /// Pending help events; index 0 is the one update is acting on, and it is removed only after
    /// the star arrives and starts its animation. Immediate events go to index 1 so they never
    /// displace that head.
    /// </summary>
    private List<HelpItemInfo>                              m_help_event_list = new List<HelpItemInfo>();
    /// <summary>
    /// Waypoint objects indexed by Destinations value; slots with no configured waypoint stay null.
    /// </summary>
    private GameObject[]                                    m_waypoint_array = new GameObject[(int)Destinations.SIZE];
    /// <summary>
    /// Configured help items indexed by HelpItemType value; types with no configured item stay
    /// null, and get_help_item_by_type returns null for them.
    /// </summary>
    private HelpItemInfo[]                                  m_help_item_array = new HelpItemInfo[(int)HelpItemType.SIZE];
    private PackedSprite                                    m_walk_animation_instance;
    private PackedSprite                                    m_fly_animation_instance;
    private PackedSprite                                    m_idle_loop_animation_instance;
    private PackedSprite                                    m_high_score_idle_loop_animation_instance;
    private PackedSprite[]                                  m_idle_interrupt_animation_instances;
    private PackedSprite[]                                  m_high_score_idle_interrupt_animation_instances;
    /// <summary>
    /// Every sprite instance created by init, in creation order; set_layer_to walks this array.
    /// </summary>
    private PackedSprite[]                                  m_star_animation_instances;
    private StarDestinationDelegate                         m_destination_reached;
    private GameBase.NoArgumentDelegate                     m_button_pressed_delegate;
    /// <summary>
    /// Counts down only while an idle loop plays at the home bucket; once it is at or below zero,
    /// the next idle loop completion starts an interrupt and the interrupt's completion resets it.
    /// </summary>
    private float                                           m_idle_interrupt_timer = 20.0f;
    /// <summary>
    /// Last head event update looked at; it keeps referring to that event even after update removes
    /// it from the list.
    /// </summary>
    private HelpItemInfo                                    m_current_help_event;
    private PackedSprite                                    m_sprite;
    /// <summary>
    /// The one sprite currently shown; only play_sprite_animation assigns it, and
    /// anim_complete_check ignores completion from any other sprite.
    /// </summary>
    private PackedSprite                                    m_current_sprite;
    /// <summary>
    /// Set when the destination changes; the next move call then chooses direction and the first
    /// segment target before moving.
    /// </summary>
    private bool                                            m_first_call_move = true;
    /// <summary>
    /// True while a help animation owns the star; update does not move or start events until
    /// anim_complete_check clears it.
    /// </summary>
    private bool                                            m_doing_help_animation;
    /// <summary>
    /// True while an idle interrupt plays; blocks the queue like a help animation until the
    /// interrupt completes.
    /// </summary>
    private bool                                            m_doing_interrupt;
    private bool                                            m_in_high_score_mode;
    private bool                                            m_star_paused;
    /// <summary>
    /// Records a flip made only for a presentation (level up or arrival at a destination);
    /// anim_complete_check flips back once when the current sprite completes.
    /// </summary>
    private bool                                            m_direction_forced;
    /// <summary>
    /// Either +1 or -1, the step applied to Destinations values when walking;
    /// force_opposite_direction negates it and mirrors the star, so init's first call makes the
    /// starting value -1.
    /// </summary>
    private int                                             m_current_direction = 1;
    private int                                             m_current_hud_level;
    private float                                           m_lerp_step_value;
    /// <summary>
    /// Progress from 0 to 1 along the current segment from m_current_location to
    /// m_temp_destination; 1.0 means the star rests on a waypoint, and a new segment starts from 0.
    /// </summary>
    private float                                           m_current_t = 1.0f;
    private Destinations                                    m_current_location = Destinations.BUCKET5;
    private Destinations                                    m_current_destination = Destinations.BUCKET5;
    private Destinations                                    m_temp_destination;
    /// <summary>
    /// Last computed position; comparing it with the waypoint of m_current_location tells the move
    /// methods whether the star is between waypoints.
    /// </summary>
    private Vector3                                         m_current_vector;
    private Vector3                                         m_destination_position = Vector3.zero;
    private Vector3                                         m_current_position = Vector3.zero;
    private bool                                            m_help_tip_showing = false;
    /// <summary>
    /// True when no HIGH_SCORE event is pending; enqueueing one sets it false and reaching one in
    /// update sets it true again, so only one HIGH_SCORE event waits at a time.
    /// </summary>
    private bool                                            m_no_high_score = true;
    /// <summary>
    /// Set when a level-up sprite starts; the next completion of that sprite tells the shop screen
    /// the stored HUD level and resumes the popup queue.
    /// </summary>
    private bool                                            m_check_level_pop_ups = false;
    [SerializeField]
    private int                                             m_loops_for_tap = 6;

    /// <summary>
    /// Missing animation prefabs, empty interrupt arrays or a non-positive waypoint time log an
    /// error and return early, leaving the later steps (lerp step, lookup arrays, start direction,
    /// first animation, button hook) undone. Callback registration happens before those checks.
    /// </summary>
    public void init(GamePaplinko game, SpawnerPaplinko spawner, LevelUpHUD level_hud)
    {
        // The first interrupt can only come after a full interval of idling.
        m_idle_interrupt_timer = m_time_between_idle_interrupts;

        // Every UI button press reaches the overload taking a GameObject, which reacts only to
        // names containing "ContextButton".
        UIButton.register_button_pressed_delegate(turn_off_context_button_fx);

        if (game != null)
        {
            // Register for high score and score multiplier info
            game.register_high_score_gained_delegate(set_in_high_score_mode);
            game.register_miss_collected_delegate(add_reset_score_multiplier);
        }
        
        // Register for panel changes
        GameUIManager temp_ui_manager = GameUIManager.get_instance();
        if (temp_ui_manager)
        {
            // Returning to the main panel resumes the star, while the help, prize, puzzle and shop
            // panels pause it; opening the shop also stops the shop button particles.
            temp_ui_manager.register_panel_change_delegate(set_star_unpaused, GameUIManager.PanelChange.PANEL_MAIN);
            temp_ui_manager.register_panel_change_delegate(set_star_paused, GameUIManager.PanelChange.PANEL_HELP);
            temp_ui_manager.register_panel_change_delegate(set_star_paused, GameUIManager.PanelChange.PANEL_PRIZE);
            temp_ui_manager.register_panel_change_delegate(set_star_paused, GameUIManager.PanelChange.PANEL_PUZZLE);
            temp_ui_manager.register_panel_change_delegate(set_star_paused, GameUIManager.PanelChange.PANEL_SHOP);
            temp_ui_manager.register_panel_change_delegate(turn_off_shop_button_fx, GameUIManager.PanelChange.PANEL_SHOP);
        }

        // Register for rare prize collection
        if (spawner != null)
        {
            // Spawned prizes may queue a RARE_PRIZE trip, and collected prizes remove the matching
            // trip again.
            spawner.register_delegate_for_item_spawned(ItemBase.ItemType.ITEM_PRIZE, rare_prize_check);
            spawner.register_delegate_prize_collected(rare_prize_removal_check);
        }

        // Register the level up hud level up delegate
        if (level_hud != null)
        {
            level_hud.register_level_up_delegate(level_up_check);
        }

        // Instantiate packed sprites
        m_star_animation_instances = new PackedSprite[4 + m_idle_interrupt_animation_prefabs.Length + m_high_score_idle_interrupt_animation_prefabs.Length + m_help_items.Length];
        int temp_index = 0;
        if (m_idle_loop_animation_prefab != null)
        {
            // Instances start with renderers off; play_sprite_animation switches on the one being
            // shown.
            m_idle_loop_animation_instance = instatiate_packed_sprite(m_idle_loop_animation_prefab, false);
            m_star_animation_instances[temp_index++] = m_idle_loop_animation_instance;
        }
        else
        {
            Debug.LogError("Idle loop animation name has not been entered for helper star");
            return;
        }
        if (m_high_score_idle_loop_animation_prefab != null)
        {
            m_high_score_idle_loop_animation_instance = instatiate_packed_sprite(m_high_score_idle_loop_animation_prefab, false);
            m_star_animation_instances[temp_index++] = m_high_score_idle_loop_animation_instance;
        }
        else
        {
            Debug.LogError("High score idle loop animation name has not been entered for helper star");
            return;
        }
        if (m_walk_animation_prefab != null)
        {
            m_walk_animation_instance = instatiate_packed_sprite(m_walk_animation_prefab, false);
            m_star_animation_instances[temp_index++] = m_walk_animation_instance;
        }
        else
        {
            Debug.LogError("Walk animation name has not been entered for helper star");
            return;
        }
        if (m_fly_animation_prefab != null)
        {
            m_fly_animation_instance = instatiate_packed_sprite(m_fly_animation_prefab, false);
            m_star_animation_instances[temp_index++] = m_fly_animation_instance;
        }
        else
        {
            Debug.LogError("Fly animation name has not been entered for helper star");
            return;
        }
        if (m_idle_interrupt_animation_prefabs.Length > 0)
        {
            m_idle_interrupt_animation_instances = new PackedSprite[m_idle_interrupt_animation_prefabs.Length];
            for (int counter = 0; counter < m_idle_interrupt_animation_prefabs.Length; ++counter)
            {
                m_idle_interrupt_animation_instances[counter] = instatiate_packed_sprite(m_idle_interrupt_animation_prefabs[counter], false);
                m_star_animation_instances[temp_index++] = m_idle_interrupt_animation_instances[counter];
            }
        }
        else
        {
            Debug.LogError("No idle interrupt names have been entered for helper star");
            return;
        }
        if (m_high_score_idle_interrupt_animation_prefabs.Length > 0)
        {
            m_high_score_idle_interrupt_animation_instances = new PackedSprite[m_high_score_idle_interrupt_animation_prefabs.Length];
            for (int counter = 0; counter < m_high_score_idle_interrupt_animation_prefabs.Length; ++counter)
            {
                m_high_score_idle_interrupt_animation_instances[counter] = instatiate_packed_sprite(m_high_score_idle_interrupt_animation_prefabs[counter], false);
                m_star_animation_instances[temp_index++] = m_high_score_idle_interrupt_animation_instances[counter];
            }
        }
        else
        {
            Debug.LogError("No high score idle interrupt names have been entered for helper star");
            return;
        }
        // Each configured help item gets its own instance, stored on the configured object so that
        // queue copies made later carry it.
        foreach(HelpItemInfo info in m_help_items)
        {
            info.help_animation_instance = instatiate_packed_sprite(info.help_animation_prefab, false);
            m_star_animation_instances[temp_index++] = info.help_animation_instance;
        }

        if (m_time_between_waypoints <= 0.0f)
        {
            Debug.LogError("Time between waypoints must be a value greater than zero");
            return;
        }
        else
        {
            // Per-frame progress is Time.deltaTime times this value; with 1 second between
            // waypoints and 0.02 s frames, a segment takes 50 frames.
            m_lerp_step_value = 1.0f / m_time_between_waypoints;
        }

        // Setup the action arrays
        foreach (Waypoint waypoint in m_waypoints)
        {
            // The range check guards the array index, so a description such as NONE is not stored.
            if (MathHelper.within((int)waypoint.m_location_description, (int)Destinations.BUCKET1, (int)Destinations.SIZE))
            {
                m_waypoint_array[(int)waypoint.m_location_description] = waypoint.m_destination_location;
            }
        }
        foreach (HelpItemInfo help_event in m_help_items)
        {
            // Same guard for help types; SIZE and out-of-range values are skipped.
            if (MathHelper.within((int)help_event.bonus_type, (int)HelpItemType.HIGH_SCORE, (int)HelpItemType.SIZE))
            {
                m_help_item_array[(int)help_event.bonus_type] = help_event;
            }
        }

        // Set start direction
        force_opposite_direction();

        // The star is treated as resting on the BUCKET5 waypoint, so the first move call sees it
        // at a waypoint rather than mid-segment.
        m_current_vector = get_vector_from_destination(m_current_location);

        // Chooses the idle loop for the current mode; this also sets m_current_sprite for the
        // first time.
        if (m_in_high_score_mode)
        {
            play_sprite_animation(m_high_score_idle_loop_animation_instance);
        }
        else
        {
            play_sprite_animation(m_idle_loop_animation_instance);
        }

        if (m_star_button)
        {
            // Taps on the star button go to star_button_touched.
            m_star_button.AddInputDelegate(star_button_touched);
        }
    }

    public void set_star_paused()
    {
        // While paused, update skips movement, animation fallback and text flipping entirely.
        m_star_paused = true;
    }

    /// <summary>
    /// Idle loops switch to their high-score variants from now on; the HIGH_SCORE event is appended
    /// only if no other one is pending.
    /// </summary>
    public void set_in_high_score_mode(float high_score)
    {
        m_in_high_score_mode = true;
        add_to_help_event_queue(HelpItemType.HIGH_SCORE);
    }

    public void set_star_unpaused()
    {
        m_star_paused = false;
        // A level-up sprite still showing on return to the main panel is stopped, moved to a fixed
        // local position and run through completion handling as if it had finished, which also
        // delivers the pending shop level check.
        if (m_current_sprite != null && m_current_sprite.name.Contains("LevelUp"))
        {
            m_current_sprite.StopAnim();
            m_current_sprite.transform.localPosition = new Vector3(-0.02466345f, -49.45938f, 13.26339f);
            anim_complete_check(m_current_sprite);
        }
    }

    /// <summary>
    /// miss_type 0 is a score reset: HIGH_SCORE_MISS if a high score was lost, else SCORE_MISS, and
    /// high-score mode ends. miss_type 1 queues MULT_MISS; other values do nothing. Both use
    /// immediate insertion, right behind the current head event.
    /// </summary>
    public void add_reset_score_multiplier(int miss_type, bool was_high_score)
    {
        if (miss_type == 0)
        {
            if (was_high_score)
            {
                add_to_help_event_queue_immediate(HelpItemType.HIGH_SCORE_MISS);
            }
            else
            {
                add_to_help_event_queue_immediate(HelpItemType.SCORE_MISS);
            }
            m_in_high_score_mode = false;
        }
        else if (miss_type == 1)
        {
            add_to_help_event_queue_immediate(HelpItemType.MULT_MISS);
        }
    }

    // Scripts call this function with either a help item enum type or with destination and enum type
    public void add_star_event(StarManager.HelpItemType type)
    {
        add_to_help_event_queue(type);
    }
    public void add_star_event(StarManager.HelpItemType type, StarManager.Destinations destination)
    {
        add_to_help_event_queue(type, destination);
    }

    public void register_star_destination_reached(StarDestinationDelegate destination_delegate)
    {
        // Multicast; each registered listener is called on every arrival.
        m_destination_reached += destination_delegate;
    }
    public void unregister_star_destination_reached(StarDestinationDelegate destination_delegate)
    {
        if (m_destination_reached != null)
        {
            m_destination_reached -= destination_delegate;
        }
    }

    public void register_star_button_touched(GameBase.NoArgumentDelegate button_touched_delegate)
    {
        // Listeners run on every tap of the star button, whether or not the tap ends an animation.
        m_button_pressed_delegate += button_touched_delegate;
    }
    public void unregister_star_button_touched(GameBase.NoArgumentDelegate button_touched_delegate)
    {
        if (m_button_pressed_delegate != null)
        {
            m_button_pressed_delegate -= button_touched_delegate;
        }
    }

    /// <summary>
    /// Only the current sprite's own renderer changes; its children keep their state.
    /// </summary>
    public void display_star(bool show)
    {
        if (m_current_sprite)
        {
            m_current_sprite.renderer.enabled = show;
        }
    }

    /// <summary>
    /// Covers hidden instances too, so whichever sprite plays later is already on the layer; child
    /// objects of the sprites are not changed.
    /// </summary>
    public void set_layer_to(int layer)
    {
        foreach (PackedSprite sprite in m_star_animation_instances)
            sprite.gameObject.layer = layer;
    }

    /// <summary>
    /// Re-runs completion for the current sprite; if that animation has not reached m_loops_for_tap
    /// cycles and does not end in its default animation, this clears m_doing_help_animation and
    /// update resumes the queue.
    /// </summary>
    public void help_tip_dismissed()
    {
        m_help_tip_showing = false;
        anim_complete_check(m_current_sprite);
    }

    /// <summary>
    /// While the flag is set, anim_complete_check will not release the help animation; the sprite's
    /// direct children are hidden meanwhile.
    /// </summary>
    public void help_tip_displayed()
    {
        m_help_tip_showing = true;
        // Remove renderer from star and text
        foreach (Transform child in m_current_sprite.transform)
        {
            child.renderer.enabled = false;
        }
    }

    public void turn_off_context_button_fx()
    {
        // Moves the particle object to z = 10, keeping x and y, and stops it including child
        // systems.
        m_context_button_particle_fx.transform.localPosition = new Vector3(m_context_button_particle_fx.transform.localPosition.x, m_context_button_particle_fx.transform.localPosition.y, 10);
        m_context_button_particle_fx.GetComponent<ParticleSystem>().Stop(true);
    }
    /// <summary>
    /// Overload fed by the UIButton press registration in init.
    /// </summary>
    public void turn_off_context_button_fx(GameObject button)
    {
        if (button.name.Contains("ContextButton"))
        {
            turn_off_context_button_fx();
        }
    }

    public void turn_off_shop_button_fx()
    {
        // Same treatment as the context button effect, applied to the shop button particles.
        m_shop_button_particle_fx.transform.localPosition = new Vector3(m_shop_button_particle_fx.transform.localPosition.x, m_shop_button_particle_fx.transform.localPosition.y, 10);
        m_shop_button_particle_fx.GetComponent<ParticleSystem>().Stop(true);
    }

    /// <summary>
    /// Reads m_current_help_event, so it relies on update having set it; update calls this on
    /// arrival for context and shop tips, which plays the matching particles and moves them to z =
    /// -2.5.
    /// </summary>
    public void turn_on_button_fx()
    {
        if (m_current_help_event.bonus_type == HelpItemType.CONTEXT_SENSITIVE_TIP)
        {
            m_context_button_particle_fx.GetComponent<ParticleSystem>().Play(true);
            m_context_button_particle_fx.transform.localPosition = new Vector3(m_context_button_particle_fx.transform.localPosition.x, m_context_button_particle_fx.transform.localPosition.y, -2.5f);
        }
        else if (m_current_help_event.bonus_type == HelpItemType.SHOP_TIP)
        {
            m_shop_button_particle_fx.GetComponent<ParticleSystem>().Play(true);
            m_shop_button_particle_fx.transform.localPosition = new Vector3(m_shop_button_particle_fx.transform.localPosition.x, m_shop_button_particle_fx.transform.localPosition.y, -2.5f);
        }
    }

    private void star_button_touched(ref POINTER_INFO ptr)
    {
        // Only taps count. An animation that ends by returning to its default, or that has looped
        // at least m_loops_for_tap times, is reverted to static and sent through completion
        // handling, which may release the star.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (m_current_sprite.GetCurAnim() != null)
            {
                if (m_current_sprite.GetCurAnim().onAnimEnd == UVAnimation.ANIM_END_ACTION.Play_Default_Anim || m_current_sprite.GetCurAnim().loopCycles >= m_loops_for_tap)
                {
                    m_current_sprite.RevertToStatic();
                    anim_complete_check(m_current_sprite);
                }
            }
            if (m_button_pressed_delegate != null)
            {
                m_button_pressed_delegate();
            }
        }
    }

    /// <summary>
    /// Returns the configured item for the type, or null when the type is out of range or has no
    /// configured item.
    /// </summary>
    private HelpItemInfo get_help_item_by_type(HelpItemType type)
    {
        if (MathHelper.within((int)type, (int)HelpItemType.HIGH_SCORE, (int)HelpItemType.SIZE))
        {
            return m_help_item_array[(int)type];
        }
        return null;
    }
    /// <summary>
    /// Local position of the waypoint for the slot; Vector3.zero for values outside the range, such
    /// as NONE.
    /// </summary>
    private Vector3 get_vector_from_destination(Destinations destination)
    {
        if (MathHelper.within((int)destination, (int)Destinations.BUCKET1, (int)Destinations.SIZE))
        {
            return m_waypoint_array[(int)destination].transform.localPosition;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Maps bucket index 0-4 onto BUCKET1-BUCKET5, so 2 gives BUCKET3; any other index gives SIZE,
    /// which callers treat as no bucket.
    /// </summary>
    private Destinations get_bucket_from_index(int bucket_index)
    {
        if (MathHelper.within(bucket_index, (int)Destinations.BUCKET1, (int)Destinations.BUCKET5 + 1))
        {
            return Destinations.BUCKET1 + bucket_index;
        }
        return Destinations.SIZE;
    }
    /// <summary>
    /// Only HIGH_SCORE is filtered here, and only while one is pending; the item's configured
    /// destination is passed on and may be NONE.
    /// </summary>
    private void add_to_help_event_queue_immediate(HelpItemType type)
    {
        // Don't get in to a help quick loop since ignoring score_multipliers will keep score multiplier
        if (type != HelpItemType.HIGH_SCORE || m_no_high_score)
        {
            HelpItemInfo multiplier_event_type = get_help_item_by_type(type);
            add_to_help_event_queue_immediate(multiplier_event_type, multiplier_event_type.destination);
        }
    }
    /// <summary>
    /// Unlike the plain enqueue, NONE is resolved here instead of rejected. Insert position: an
    /// empty list gets the event at index 0, otherwise it goes to index 1, so [LEVEL_UP,
    /// RARE_PRIZE] plus MULT_MISS becomes [LEVEL_UP, MULT_MISS, RARE_PRIZE] and the trip in
    /// progress is not interrupted.
    /// </summary>
    private void add_to_help_event_queue_immediate(HelpItemInfo help_item, Destinations destination)
    {
        if (help_item != null)
        {
            HelpItemInfo new_help = new HelpItemInfo(help_item);

            if (destination == Destinations.NONE)
            {
                // Check if my help item queue has more than just me inside it.
                // If so I should set my destination to the most recent help event's destination.
                // If not, I should set my destination to the current location
                // so I go act on the load screen or next help event's thing.
                if (m_current_help_event != null && m_help_event_list.Count > 0)
                {
                    // m_current_help_event may be an event update has already removed, since that
                    // field is not cleared on removal.
                    new_help.destination = m_current_help_event.destination;
                }
                else
                {
                    new_help.destination = m_current_location;
                }
            }
            else
            {
                new_help.destination = destination;
            }

            // Unscallable action should be put first
            if (m_help_event_list.Count == 0)
            {
                m_help_event_list.Add(new_help);
            }
            else
            {
                m_help_event_list.Insert(1, new_help);
            }

            // Marks a HIGH_SCORE as pending so further ones are filtered until update reaches it.
            if (help_item.bonus_type == HelpItemType.HIGH_SCORE)
            {
                m_no_high_score = false;
            }
        }
    }
    /// <summary>
    /// Appends the type's configured item at the end of the queue with its configured destination;
    /// a NONE destination is dropped by the final overload.
    /// </summary>
    private void add_to_help_event_queue(HelpItemType type)
    {
        // The no high score bool isn't for quick loops on only high score, it should stop the star from
        // going after the high score each update because it doesn't know how to stop that type of fetish.
        if (type != HelpItemType.HIGH_SCORE || m_no_high_score)
        {
            HelpItemInfo temp_help_item = get_help_item_by_type(type);
            add_to_help_event_queue(temp_help_item, temp_help_item.destination);
        }
    }
    private void add_to_help_event_queue(HelpItemType type, Destinations destination)
    {
        // Same as comment above but adding call with a destination as well.
        if (type != HelpItemType.HIGH_SCORE || m_no_high_score)
        {
            // The caller's destination replaces the configured one, as for rare prizes sent to a
            // specific bucket.
            add_to_help_event_queue(get_help_item_by_type(type), destination);
        }
    }
    /// <summary>
    /// Appends a copy at the end; null items and NONE destinations are ignored, and apart from
    /// HIGH_SCORE nothing stops duplicates of a type.
    /// </summary>
    private void add_to_help_event_queue(HelpItemInfo help_item, Destinations destination)
    {
        if (help_item != null && destination != Destinations.NONE)
        {
            HelpItemInfo new_help = new HelpItemInfo(help_item);
            new_help.destination = destination;
            m_help_event_list.Add(new_help);

            if (help_item.bonus_type == HelpItemType.HIGH_SCORE)
            {
                m_no_high_score = false;
            }
        }
    }

    /// <summary>
    /// Negating the x scale mirrors the star and its message parent together; two calls restore the
    /// original facing and direction.
    /// </summary>
    private void force_opposite_direction()
    {
        m_current_direction *= -1;
        // Flip star graphic
        Vector3 new_star_scale = new Vector3(-1.0f * gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
        gameObject.transform.localScale = new_star_scale;
        // Flip star message due to moving in a different direction drawing the prize
        m_message_parent.transform.localScale = new Vector3(-1.0f * m_message_parent.transform.localScale.x, m_message_parent.transform.localScale.y, m_message_parent.transform.localScale.z);
    }

    /// <summary>
    /// The level is kept so that the level-up sprite's completion can pass it to the shop screen.
    /// </summary>
    private void level_up_check(int current_level)
    {
        add_to_help_event_queue(HelpItemType.LEVEL_UP);
        m_current_hud_level = current_level;
    }

    /// <summary>
    /// Only the instance set for the current mode is searched.
    /// </summary>
    private bool is_idle_interrupt_anim(PackedSprite comparison_anim)
    {
        if (m_in_high_score_mode)
        {
            foreach (PackedSprite high_anim in m_high_score_idle_interrupt_animation_instances)
            {
                if (comparison_anim == high_anim)
                {
                    return true;
                }
            }
        }
        else
        {
            foreach (PackedSprite anim in m_idle_interrupt_animation_instances)
            {
                if (comparison_anim == anim)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Every sprite instance reports completion here, and set_star_unpaused, help_tip_dismissed and
    /// star taps call it directly; only the current sprite is handled. Order matters: undo a forced
    /// flip, finish level-up bookkeeping, then pick what follows. The first matching branch
    /// returns, so at most one new animation starts.
    /// </summary>
    private void anim_complete_check(SpriteBase sprite)
    {
        PackedSprite temp_packed_sprite = sprite as PackedSprite;
        if (temp_packed_sprite == m_current_sprite)
        {
            if (m_direction_forced)
            {
                force_opposite_direction();
                m_direction_forced = false;
            }

            if (m_check_level_pop_ups && sprite.name.Contains("LevelUp"))
            {
                // Tell the shop what level we were just at
                GameUIManager temp_ui = GameUIManager.get_instance();
                if (temp_ui != null && temp_ui.get_shop_screen() != null)
                {
                    //  Passing in -1 so I get the HUD level to work with
                    temp_ui.get_shop_screen().check_shop_unlocked_pop_ups(m_current_hud_level, -1);
                    temp_ui.pause_popup_queue(false);
                }
                m_check_level_pop_ups = false;
            }
            // Animations that loop past the tap threshold or end by reverting to their default
            // keep the star in help state with children visible; they are released only by
            // help_tip_dismissed or a tap.
            if (temp_packed_sprite.GetCurAnim() != null)
            {
                if (temp_packed_sprite.GetCurAnim().loopCycles >= m_loops_for_tap || temp_packed_sprite.GetCurAnim().onAnimEnd == UVAnimation.ANIM_END_ACTION.Play_Default_Anim)
                {
                    foreach (Transform child in temp_packed_sprite.transform)
                    {
                        if (child.renderer)
                        {
                            child.renderer.enabled = true;
                        }
                    }
                    m_doing_help_animation = true;
                    return;
                }
            }
            // A finished help animation frees update to take the next event; while a tip is
            // showing, the star stays held.
            if(m_doing_help_animation && !m_help_tip_showing)
            {
                m_doing_help_animation = false;
                return;
            }

            if (m_current_sprite == m_idle_loop_animation_instance || m_current_sprite == m_high_score_idle_loop_animation_instance)
            {
                // Random.Range with integers excludes the upper bound, so any interrupt index from
                // 0 to Length - 1 may be chosen.
                if (m_idle_interrupt_timer <= 0.0f)
                {
                    m_doing_interrupt = true;
                    if (m_in_high_score_mode)
                    {
                        int random_interrupt = UnityEngine.Random.Range(0, m_high_score_idle_interrupt_animation_instances.Length);
                        play_sprite_animation(m_high_score_idle_interrupt_animation_instances[random_interrupt]);
                    }
                    else
                    {
                        int random_interrupt = UnityEngine.Random.Range(0, m_idle_interrupt_animation_instances.Length);
                        play_sprite_animation(m_idle_interrupt_animation_instances[random_interrupt]);
                    }
                    return;
                }
            }
            
            if (m_current_sprite == m_idle_loop_animation_instance || m_current_sprite == m_high_score_idle_loop_animation_instance)
            {
                // The idle loop finished with time left, so it simply starts again.
                if (m_idle_interrupt_timer > 0.0f)
                {
                    if (m_in_high_score_mode)
                    {
                        play_sprite_animation(m_high_score_idle_loop_animation_instance);
                    }
                    else
                    {
                        play_sprite_animation(m_idle_loop_animation_instance);
                    }
                    return;
                }
            }
            
            // An interrupt ended: the timer restarts from the full interval and the mode's idle
            // loop resumes.
            if (is_idle_interrupt_anim(m_current_sprite))
            {
                m_doing_interrupt = false;
                m_idle_interrupt_timer = m_time_between_idle_interrupts;
                if (m_in_high_score_mode)
                {
                    play_sprite_animation(m_high_score_idle_loop_animation_instance);
                }
                else
                {
                    play_sprite_animation(m_idle_loop_animation_instance);
                }
            }
        }
    }

    public void bring_forward_star_button()
    {
        if (m_star_button)
        {
            // Sets the button's local z to -0.1; dismiss_star_button below sets it to 10.
            m_star_button.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
        }
    }
    public void dismiss_star_button()
    {
        if (m_star_button)
        {
            m_star_button.transform.localPosition = new Vector3(0.0f, 0.0f, 10.0f);
        }
    }

    /// <summary>
    /// Runs after every play_sprite_animation but only acts when the new sprite's name contains
    /// "LevelUp" and events are queued, which holds in update because the level-up event is removed
    /// only after its animation starts.
    /// </summary>
    private void item_specific_animation_checks()
    {
        // Check if it's currently at the middle load directly to screen
        if (m_help_event_list.Count > 0 &&
            m_current_sprite != null &&
            m_current_sprite.name.Contains("LevelUp"))
        {
            //Pause tut panels since game doesn't have focus when this event is happening
            GameUIManager temp_ui = GameUIManager.get_instance();
            if (temp_ui != null)
            {
                temp_ui.pause_popup_queue(true);
            }

            // Set direction to level star toward the left
            if(gameObject.transform.localScale.x > 0)
            {
                // Flips only when x scale is positive and marks the flip so completion undoes it.
                force_opposite_direction();
                m_direction_forced = true;
            }

            // All items should have an LevelUp_Level and an LevelUpLines
            foreach (Transform child in m_current_sprite.transform)
            {
                PackedSprite temp_sprite = child.GetComponent<PackedSprite>();
                if (temp_sprite)
                {
                    temp_sprite.PlayAnim(0);
                }
                if (child.renderer)
                {
                    child.renderer.enabled = true;
                }
                if (child.animation)
                {
                    child.animation.Play();
                }
            }
          
            // Play Level Up Sound
            SoundManager temp_sound = SoundManager.get_instance();
            if (temp_sound)
            {
                temp_sound.play_sound(SoundItem.SoundEnum.SOUND_LEVEL_UP);
            }

            // The next completion of this sprite will notify the shop screen and resume the popup
            // queue.
            m_check_level_pop_ups = true;
        }
    }

    /// <summary>
    /// Null sprites are ignored. The old sprite is stopped and its whole hierarchy hidden, but only
    /// the new sprite's own renderer is switched on; its children stay hidden unless
    /// item_specific_animation_checks or completion handling enable them. Replaying the current
    /// sprite stops, hides and restarts it.
    /// </summary>
    private void play_sprite_animation(PackedSprite new_sprite)
    {
        if (new_sprite)
        {
            if (m_current_sprite)
            {
                m_current_sprite.StopAnim();
                UnityHelper.set_renderer_recursively(m_current_sprite.transform, false);
            }
            m_current_sprite = new_sprite;
            m_current_sprite.renderer.enabled = true;

            m_current_sprite.PlayAnim(0);

            item_specific_animation_checks();

            if (m_current_sprite.animation)
            {
                m_current_sprite.animation.Play();
            }
        }
    }
    private PackedSprite instatiate_packed_sprite(PackedSprite prefab, bool initial_renderer_state)
    {
        // The copy keeps its prefab local position while being parented under the star, with scale
        // reset to one.
        PackedSprite instance = (PackedSprite)Instantiate(prefab);

        Vector3 temp_pos = instance.transform.localPosition;
        instance.transform.parent = transform;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = temp_pos;

        // Completion of this instance drives anim_complete_check.
        instance.SetAnimCompleteDelegate(anim_complete_check);

        UnityHelper.set_renderer_recursively(instance.transform, initial_renderer_state);

        return instance;
    }

    /// <summary>
    /// Only VERY_RARE prizes trigger a trip, to the bucket the prize reports; bucket indices
    /// outside 0-4 map to SIZE and are ignored.
    /// </summary>
    private void rare_prize_check(ItemBase item)
    {
        ItemPaplinko paplinko_item = item as ItemPaplinko;
        if (paplinko_item.get_item_identifier() == (int)CollectionSetManager.RarityTypes.VERY_RARE)
        {
            Destinations bucket_destination = get_bucket_from_index(paplinko_item.get_paplinko_bucket());
            if (bucket_destination != Destinations.SIZE)
            {
                add_to_help_event_queue(HelpItemType.RARE_PRIZE, bucket_destination);
            }
        }
    }

    /// <summary>
    /// Collecting a very rare prize cancels one pending trip to its bucket; an out-of-range index
    /// maps to SIZE and matches nothing.
    /// </summary>
    private void rare_prize_removal_check(CollectionSetManager.RarityTypes type, int destination_index)
    {
        if (type == CollectionSetManager.RarityTypes.VERY_RARE)
        {
            Destinations bucket_destination = get_bucket_from_index(destination_index);
            remove_first_from_event_queue(HelpItemType.RARE_PRIZE, bucket_destination);
        }
    }

    /// <summary>
    /// Removes only the first event matching both type and destination; if that is the head, update
    /// simply takes the next event on its following call.
    /// </summary>
    private void remove_first_from_event_queue(HelpItemType type, Destinations destination)
    {
        for (int counter = 0; counter < m_help_event_list.Count; ++counter)
        {
            HelpItemInfo temp_event = m_help_event_list[counter];
            if (temp_event.bonus_type == type && temp_event.destination == destination)
            {
                m_help_event_list.RemoveAt(counter);
                break;
            }
        }
    }

    /// <summary>
    /// At either end of the row facing outward (direction 1 at BUCKET5 or TOP_RIGHT, -1 at BUCKET1
    /// or TOP_LEFT) the star turns inward so the next walk starts facing the screen. No turn
    /// happens while the queued event is a context, shop or mission tip.
    /// </summary>
    private void edge_waypoint_check()
    {
        // Don't flip if it's going to the context button
        if (((m_current_direction == 1 && (m_current_location == Destinations.BUCKET5 || m_current_location == Destinations.TOP_RIGHT)) ||
             (m_current_direction == -1 && (m_current_location == Destinations.BUCKET1 || m_current_location == Destinations.TOP_LEFT)))
             && !(m_help_event_list.Count > 0 &&
             (m_current_help_event.bonus_type == HelpItemType.CONTEXT_SENSITIVE_TIP ||
             m_current_help_event.bonus_type == HelpItemType.SHOP_TIP ||
             m_current_help_event.bonus_type == HelpItemType.MISSION_TIP)))
        {
            force_opposite_direction();
        }
    }

    /// <summary>
    /// Called each frame; returns true once the star stands at the destination. Any trip to or from
    /// a top position goes through fly_to_destination; bucket trips walk one adjacent waypoint per
    /// segment. On a new destination the first call sets direction, reversing an unfinished segment
    /// where needed.
    /// </summary>
    private bool move_to_destination(Destinations destination)
    {
        if (destination == Destinations.NONE)
        {
            return true;
        }

        //If you're going from the top to the bottom of the screen/vise versa, fly to the destination
        //If you're already on the top and you're going to the top, you don't need to fly
        if ((int)destination > (int)Destinations.BUCKET5 ||
             (int)m_current_location > (int)Destinations.BUCKET5)
        {
            return fly_to_destination(destination);
        }

        if (destination != m_current_destination)
        {
            m_current_destination = destination;
            m_first_call_move = true;
        }

        if (m_first_call_move)
        {
            // Check if we are already at a location or are between locations
            if (m_current_vector != get_vector_from_destination(m_current_location))
            {
                // Mid-segment reversal: walking BUCKET2 to BUCKET3 at t = 0.3 with BUCKET1 as new
                // destination flips direction, sets location BUCKET3, t = 0.7, and the next temp
                // target becomes BUCKET2, so the lerp resumes from the same point heading back.
                if (((m_current_direction != -1 && (int)destination < (int)m_current_location) || // Just moving to the far left
                     m_current_direction != 1 && (int)destination > (int)m_current_location) || // Just moving to the far right
                     m_current_location == m_current_destination) // Bounce back in the same direction as before if I am already at my destination
                {
                    // Have to move backward and then to the destination due to being in the middle of a lerp
                    force_opposite_direction();
                    m_current_location = m_temp_destination;
                    m_current_t = 1.0f - m_current_t;
                }
            }
            else
            {
                // Change star direction
                if (((m_current_direction != -1 && (int)destination < (int)m_current_location) || // Just moving to the far left
                     (m_current_direction != 1 && (int)destination > (int)m_current_location)))   // Just moving to the far right
                {
                    force_opposite_direction();
                }
            }

            // Set first temp destination
            m_temp_destination = (Destinations)((int)m_current_location + (int)m_current_direction);
            m_first_call_move = false;
        }

        // Continue movement to m_current_destination
        if (m_current_location != m_current_destination)
        {
            // Change animation status for walking around
            if (m_current_sprite != m_walk_animation_instance)
            {
                play_sprite_animation(m_walk_animation_instance);
            }

            // t of exactly 1 marks arrival at the last waypoint, so a new segment starts; the
            // clamp keeps the target within BUCKET1 to TOP_RIGHT.
            if (m_current_t == 1.0f)
            {
                m_current_t = 0.0f;
                m_temp_destination = (Destinations)Mathf.Clamp((int)m_current_location + (int)m_current_direction, (int)Destinations.BUCKET1, (int)Destinations.TOP_RIGHT);
            }

            // Determine where to move next
            m_destination_position = get_vector_from_destination(m_temp_destination);
            m_current_position = get_vector_from_destination(m_current_location);

            // Move towards next waypoint
            m_current_t += Time.deltaTime * m_lerp_step_value;
            if (m_current_t >= 1.0f)
            {
                m_current_t = 1.0f;
                // Reaching t = 1 moves the location one waypoint in the current direction; the
                // next call starts the following segment.
                m_current_location = (Destinations)((int)m_current_location + m_current_direction);
            }
            m_current_vector = Vector3.Lerp(m_current_position, m_destination_position, m_current_t);

            // Normal movement to waypoints
            gameObject.transform.localPosition = m_current_vector;

            return false;
        }
        else
        {
            edge_waypoint_check();
            return true;
        }
    }

    /// <summary>
    /// Same contract as move_to_destination, but the trip is one direct segment from the current
    /// location to the destination. Facing is set by which top corner is involved: going to or
    /// leaving TOP_LEFT faces left, TOP_RIGHT faces right.
    /// </summary>
    private bool fly_to_destination(Destinations destination)
    {
        if (destination != m_current_destination)
        {
            m_current_destination = destination;
            m_first_call_move = true;
        }

        if (m_first_call_move)
        {
            // Check if we are already at a location or are between locations
            if (m_current_vector != get_vector_from_destination(m_current_location))
            {
                if ((m_current_direction != -1 && (destination == Destinations.TOP_LEFT || m_current_location == Destinations.TOP_RIGHT)) || // Just moving to the far left
                    (m_current_direction != 1 && (destination == Destinations.TOP_RIGHT || m_current_location == Destinations.TOP_LEFT)) ||
                     m_current_location == m_current_destination) // Bounce back in the same direction as before if I am already at my destination
                {
                    // Have to move backward and then to the destination due to being in the middle of a lerp
                    force_opposite_direction();
                    m_current_location = m_temp_destination;
                    m_current_t = 1.0f - m_current_t;
                }
            }
            else
            {
                // Change star direction
                if ((m_current_direction != -1 && (destination == Destinations.TOP_LEFT || m_current_location == Destinations.TOP_RIGHT)) ||
                    (m_current_direction != 1 && (destination == Destinations.TOP_RIGHT || m_current_location == Destinations.TOP_LEFT)))   // Just moving to the far right
                {
                    force_opposite_direction();
                }
            }

            // The whole flight is one segment, so the temp target is the destination itself.
            m_temp_destination = m_current_destination;
            m_first_call_move = false;
        }

        // Continue movement to m_current_destination
        if (m_current_location != m_current_destination)
        {
            // Play fly animation for screen hopping around
            if (m_current_sprite != m_fly_animation_instance)
            {
                play_sprite_animation(m_fly_animation_instance);
            }

            if (m_current_t == 1.0f)
            {
                m_current_t = 0.0f;
            }

            // Determine where to move next
            m_destination_position = get_vector_from_destination(m_current_destination);
            m_current_position = get_vector_from_destination(m_current_location);

            // Move towards next waypoint
            m_current_t += Time.deltaTime * m_lerp_step_value;
            if (m_current_t >= 1.0f)
            {
                m_current_t = 1.0f;
                // Arrival sets the location straight to the destination, however far away it was.
                m_current_location = m_current_destination;
            }
            m_current_vector = Vector3.Lerp(m_current_position, m_destination_position, m_current_t);

            // Movement to locations
            gameObject.transform.localPosition = m_current_vector;

            return false;
        }
        else
        {
            edge_waypoint_check();
            return true;
        }
    }

    /// <summary>
    /// Does nothing while paused. When neither a help animation nor an interrupt is running, the
    /// head event is pursued; with an empty queue the star returns home to BUCKET5, and at home it
    /// swaps walk or fly for idle and counts down the interrupt timer. Then it restarts idle if
    /// nothing is animating, and finally keeps tagged text children unmirrored.
    /// </summary>
    public void update()
    {
        if (!m_star_paused)
        { 
            if (!m_doing_help_animation && !m_doing_interrupt)
            {
                if (m_help_event_list.Count != 0)
                {
                    m_current_help_event = m_help_event_list[0];
                    // Arrival triggers the event: button particles for tips, the help animation,
                    // and listener notification, in that order.
                    if (move_to_destination(m_current_help_event.destination))
                    {
                        if (m_current_help_event.bonus_type == HelpItemType.CONTEXT_SENSITIVE_TIP ||
                            m_current_help_event.bonus_type == HelpItemType.SHOP_TIP)
                        {
                            turn_on_button_fx();
                        }

                        play_sprite_animation(m_current_help_event.help_animation_instance);
                        // Blocks movement until anim_complete_check releases the star.
                        m_doing_help_animation = true;

                        if (m_current_help_event.bonus_type == HelpItemType.HIGH_SCORE)
                        {
                            // The pending HIGH_SCORE has been reached, so another may now be
                            // queued.
                            m_no_high_score = true;
                        }

                        if (m_destination_reached != null)
                        {
                            // Star should always face the screen's center, flip direction if it doesn't already.
                            // This is common for messaging
                            if (gameObject.transform.localScale.x > 0)
                            {
                                force_opposite_direction();
                                m_direction_forced = true;
                            }

                            m_destination_reached(m_current_help_event.destination);
                        }

                        // Removed only after arrival; m_current_help_event still refers to it
                        // afterwards.
                        m_help_event_list.RemoveAt(0);
                    }
                }
                else if (m_current_location != Destinations.BUCKET5)
                {
                    // The return home passes no help event, so walk or fly is chosen purely by the
                    // positions involved.
                    move_to_destination(Destinations.BUCKET5);
                    if (m_current_location  == Destinations.BUCKET5)
                    {
                        // Turning at arrival makes the star face inward while idling at the home
                        // end.
                        edge_waypoint_check();
                    }
                }
                else if(m_current_sprite)
                {
                    if (m_current_sprite.IsAnimating())
                        {
                        // Walk or fly still playing at home is replaced by the idle loop for the
                        // current mode.
                        if (m_current_sprite == m_walk_animation_instance || m_current_sprite == m_fly_animation_instance)
                        {
                            if (m_in_high_score_mode)
                            {
                                play_sprite_animation(m_high_score_idle_loop_animation_instance);
                            }
                            else
                            {
                                play_sprite_animation(m_idle_loop_animation_instance);
                            }
                        }
                        else if (m_current_sprite == m_idle_loop_animation_instance || m_current_sprite == m_high_score_idle_loop_animation_instance)
                        {
                            m_idle_interrupt_timer -= Time.deltaTime;
                        }
                    }
                }
            }

            // A stopped idle loop restarts in place; any other stopped or missing sprite falls
            // back to the mode's idle loop.
            if (!m_current_sprite || !m_current_sprite.IsAnimating())
            {
                if (m_current_sprite == m_idle_loop_animation_instance || m_current_sprite == m_high_score_idle_loop_animation_instance)
                {
                    m_current_sprite.PlayAnim(0);
                }
                else if (m_in_high_score_mode)
                {
                    play_sprite_animation(m_high_score_idle_loop_animation_instance);
                }
                else
                {
                    play_sprite_animation(m_idle_loop_animation_instance);
                }
            }

            // Check for flipped text
            foreach (Transform childTransform in gameObject.transform)
            {
                // Direct children tagged "Text on Animation" get an x scale matching the star's
                // sign; since the signs multiply, the text's combined scale stays positive and
                // reads unmirrored when the star faces left.
                if (transform.localScale.x < 0.0f && childTransform.localScale.x > 0.0f &&
                    childTransform.gameObject.CompareTag("Text on Animation"))
                {
                    childTransform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                }
                else if (transform.localScale.x > 0.0f && childTransform.localScale.x < 0.0f &&
                    childTransform.gameObject.CompareTag("Text on Animation"))
                {
                    childTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }
        }
    }
}
