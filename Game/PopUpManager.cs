/*
 * Shows animated pop-ups, either pooled text meshes or caller-supplied objects, that move along up
 * to two inspector-configured motion curves, some of them aimed at named destination objects. init
 * turns the inspector arrays into lookup tables (font materials by color, destination objects by
 * location, curves by motion type) and creates the text mesh pool, so it must run before anything
 * is displayed. display_game_object_pop_up either parks a queued pop-up while another queued one
 * holds m_active_popup_object, or resolves its curves and destinations and starts the
 * move_to_destination coroutine. When the coroutine ends it raises m_popup_object_destroyed, calls
 * the completion callback, frees the active slot so check_popup_queue can start the next queued
 * pop-up, and then destroys the object unless its destroy delegate returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpManager : MonoBehaviour
{
    /// <summary>
    /// None is -1, so the real events are numbered from 0 upward.
    /// </summary>
    public enum PopUpEvent
    {
        None = -1,
        High_Score,
        Prize_Line_Complete,
        Puzzle_Complete,
        Item_Unlock,
        Achievement_Unlock,
        Prize_Time,
        Mission_Completed,
        Level_Up,
    }

    [Serializable]
    public class EventPopUp
    {
        public PopUpEvent popup_event;
        public GameObject popup_prefab;
        public bool long_popup;
        public bool skip_to_front_of_queue;
    }

    /// <summary>
    /// Inspector entry pairing a material with a color; init copies each one into m_font_materials
    /// at the color's index.
    /// </summary>
    [Serializable]
    private class FontDescriptions
    {
        public Material font_material;
        public FontColors font_color = FontColors.NONE;
    }

    public enum FontColors
    {
        NONE = -1,
        WHITE = 0,
        YELLOW,
        ORANGE,
        GREEN,

        /// <summary>
        /// SIZE equals the count of real colors and sizes m_font_materials.
        /// </summary>
        SIZE,
    }

    public delegate void PopupObjectDestroyed(GameObject obj);

    [SerializeField] private TextMesh m_text_mesh_prefab;

    [SerializeField] private GameObject m_message_parent;
    [SerializeField] private GameObject m_pooled_text_mesh_parent;

    [SerializeField] private PopUpDescriptions.DestinationDescription[] m_destinations;

    [SerializeField] private PopUpDescriptions.PopUpMotionDescription[] m_pop_up_motion_descriptions;

    [SerializeField] private FontDescriptions[] m_font_color_descriptions;
    private Material[] m_font_materials;

    /// <summary>
    /// Indexed by DestinationLocations value; slots with no inspector entry stay null.
    /// </summary>
    private GameObject[] m_destination_array = new GameObject[(int) PopUpDescriptions.DestinationLocations.SIZE];
    /// <summary>
    /// The first PopUpMotions.SIZE slots hold one curve per motion type, and GOTO_DESTINATION
    /// curves are stored at the motion value plus the destination value, so each destination can
    /// have its own curve.
    /// </summary>
    private PopUpDescriptions.CurveDescription[] m_curve_descriptions =
        new PopUpDescriptions.CurveDescription[(int) PopUpDescriptions.PopUpMotions.SIZE +
                                                  (int) PopUpDescriptions.DestinationLocations.SIZE];

    private GameObjectPool m_text_pop_up_pool;

    /// <summary>
    /// The queued pop-up now on screen; while it is non-null, further queued pop-ups wait in
    /// m_popup_queue. pause_popup_queue puts a placeholder object here to block the queue.
    /// </summary>
    private GameObject m_active_popup_object = null;

    private Action m_popup_queue_empty = null;
    /// <summary>
    /// First in, first out, except that entries flagged skip_to_front_of_queue are inserted at
    /// index 0.
    /// </summary>
    private List<PopupInfo> m_popup_queue = new List<PopupInfo>();

    /// <summary>
    /// Holds every argument of a deferred display_game_object_pop_up call so check_popup_queue can
    /// replay it later.
    /// </summary>
    [Serializable]
    public class PopupInfo
    {
        public GameObject popup_object;
        public PopUpDescriptions.PopUpMotions first_curve;
        public PopUpDescriptions.DestinationLocations first_destination;
        public PopUpDescriptions.PopUpMotions second_curve;
        public PopUpDescriptions.DestinationLocations second_destination;
        public Func<GameObject, bool> destroy_delegate;
        public Action complete_delegate;
        public SoundItem.SoundEnum popup_sound = SoundItem.SoundEnum.SOUND_NONE;
    }

    public event PopupObjectDestroyed m_popup_object_destroyed;

    public void init()
    {
        if (!m_text_mesh_prefab)
        {
            Debug.LogError("no text mesh prefab hooked up!");
        }

        // Colors with no description keep a null material, which display_text_pop_up checks for
        // before assigning.
        m_font_materials = new Material[(int) FontColors.SIZE];
        foreach (FontDescriptions font_color_description in m_font_color_descriptions)
        {
            m_font_materials[(int) font_color_description.font_color] = font_color_description.font_material;
        }

        foreach (PopUpDescriptions.DestinationDescription destination_description in m_destinations)
        {
            // Entries whose location falls outside 0..SIZE are skipped and never reach the lookup
            // array.
            if (MathHelper.within((int) destination_description.m_location_description, 0,
                (int) PopUpDescriptions.DestinationLocations.SIZE))
            {
                m_destination_array[(int) destination_description.m_location_description] =
                    destination_description.m_destination_location;
            }
        }

        foreach (PopUpDescriptions.PopUpMotionDescription description in m_pop_up_motion_descriptions)
        {
            // Delegates are set up for every description, including those the range checks below
            // leave out of the lookup table.
            description.curve_motion.set_up_delegates();
            if (MathHelper.within((int) description.motion_type, 0,
                (int) PopUpDescriptions.PopUpMotions.SIZE))
            {
                if (description.motion_type == PopUpDescriptions.PopUpMotions.GOTO_DESTINATION)
                {
                    if (MathHelper.within((int) description.destination_if_applicable, 0,
                        (int) PopUpDescriptions.DestinationLocations.SIZE))
                    {
                        m_curve_descriptions[(int) description.motion_type + (int) description.destination_if_applicable] =
                            description.curve_motion;
                    }
                }
                else
                {
                    m_curve_descriptions[(int) description.motion_type] = description.curve_motion;
                }
            }
        }

        // The pool is added as a component at runtime, and its objects are parented under
        // m_pooled_text_mesh_parent.
        m_text_pop_up_pool = gameObject.AddComponent(typeof(GameObjectPool)) as GameObjectPool;
        m_text_pop_up_pool.init(30, 30, m_text_mesh_prefab, m_pooled_text_mesh_parent.transform);
    }

    /// <summary>
    /// The flag freezes every running move_to_destination loop. Renderers are toggled only on the
    /// direct children and grandchildren of m_message_parent, not on deeper descendants.
    /// </summary>
    public void pause_hide_pop_ups(bool pause)
    {
        m_pop_up_manager_paused = pause;

        if (m_message_parent)
        {
            foreach (Transform popup_sub in m_message_parent.transform)
            {
                popup_sub.renderer.enabled = !pause;
                foreach (Transform sub_objs in popup_sub)
                {
                    sub_objs.renderer.enabled = !pause;
                }
            }
        }
    }

    /// <summary>
    /// Takes a text mesh from the pool, styles and places it, then animates it unqueued, so several
    /// text pop-ups can play at once. Nothing happens when no prefab is assigned.
    /// </summary>
    public void display_text_pop_up(string display_message, FontColors color, Vector3 initial_position,
        PopUpDescriptions.PopUpMotions first_curve_type,
        PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_curve_type,
        PopUpDescriptions.DestinationLocations second_destination,
        Action complete_delegate)
    {
        if (m_text_mesh_prefab)
        {
            TextMesh text_mesh = m_text_pop_up_pool.get_component<TextMesh>();
            text_mesh.text = display_message;

            text_mesh.renderer.enabled = true;

            // With no material for this color, the mesh keeps whatever material it already has.
            if (m_font_materials[(int) color])
            {
                text_mesh.renderer.sharedMaterial = m_font_materials[(int) color];
            }

            if (m_message_parent)
            {
                text_mesh.transform.parent = m_message_parent.transform;
            }

            text_mesh.transform.position = initial_position;

            display_game_object_pop_up(text_mesh.gameObject, first_curve_type, first_destination, second_curve_type,
                second_destination, return_text_mesh_to_pool, complete_delegate, SoundItem.SoundEnum.SOUND_NONE,
                false, false);
        }
    }

    /// <summary>
    /// Scale is reset because move_to_destination multiplies the scale on each motion. Returning
    /// false tells move_to_destination not to Destroy the object, since it now belongs to the pool
    /// again.
    /// </summary>
    public bool return_text_mesh_to_pool(GameObject text_mesh)
    {
        text_mesh.transform.localScale = Vector3.one;
        m_text_pop_up_pool.return_object(text_mesh);
        return false;
    }

    public void display_game_object_pop_up(GameObject display_object,
        PopUpDescriptions.PopUpMotions first_curve_type,
        PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_curve_type,
        PopUpDescriptions.DestinationLocations second_destination,
        Func<GameObject, bool> specific_popup_object_destroyed,
        Action complete_delegate,
        SoundItem.SoundEnum popup_sound,
        bool queued,
        bool skip_to_front_of_queue = false)
    {
        // Unqueued pop-ups skip the active-slot logic entirely and start at once.
        if (queued)
        {
            if (m_active_popup_object != null)
            {
                PopupInfo popup_info = new PopupInfo();
                popup_info.popup_object = display_object;
                popup_info.first_curve = first_curve_type;
                popup_info.first_destination = first_destination;
                popup_info.second_curve = second_curve_type;
                popup_info.second_destination = second_destination;
                popup_info.destroy_delegate = specific_popup_object_destroyed;
                popup_info.complete_delegate = complete_delegate;
                popup_info.popup_sound = popup_sound;
                // The waiting object is hidden until check_popup_queue reactivates it.
                display_object.SetActiveRecursively(false);
                if (!skip_to_front_of_queue)
                {
                    m_popup_queue.Add(popup_info);
                }
                else
                {
                    m_popup_queue.Insert(0, popup_info);
                }
                return;
            }
            else
            {
                // No queued pop-up is showing, so this one takes the active slot and plays now.
                m_active_popup_object = display_object;
            }
        }

        if (display_object)
        {
            display_object.transform.parent = m_message_parent.transform;

            // Index 0 holds the first motion and index 1 the second.
            GameObject[] destination_arr = new GameObject[2];
            PopUpDescriptions.CurveDescription[] curve_arr = new PopUpDescriptions.CurveDescription[2];
            for (int i = 0; i < 2; i++)
            {
                PopUpDescriptions.PopUpMotions curve_type = (i == 0) ? first_curve_type : second_curve_type;
                PopUpDescriptions.DestinationLocations destination = (i == 0) ? first_destination : second_destination;
                // An out-of-range curve type leaves its slot null, and move_to_destination stops
                // at the first null curve. For example, an invalid second_curve_type means only
                // the first motion plays.
                if (MathHelper.within((int) curve_type, 0, (int) PopUpDescriptions.PopUpMotions.SIZE))
                {
                    if (curve_type == PopUpDescriptions.PopUpMotions.GOTO_DESTINATION)
                    {
                        if (MathHelper.within((int) destination, 0,
                            (int) PopUpDescriptions.DestinationLocations.SIZE))
                        {
                            curve_arr[i] = m_curve_descriptions[(int) curve_type + (int) destination];
                            destination_arr[i] = m_destination_array[(int) destination];
                            if (destination_arr[i] == null)
                            {
                                Debug.LogError("destination: " + destination + " not set up.");
                            }
                        }
                        else
                        {
                            // A GOTO_DESTINATION with no valid destination cannot be animated, so
                            // the object is destroyed without any callbacks being run.
                            Debug.LogError("trying to GOTO NONE");
                            UnityEngine.Object.Destroy(display_object);
                            return;
                        }
                    }
                    else
                    {
                        curve_arr[i] = m_curve_descriptions[(int) curve_type];
                        destination_arr[i] = null;
                    }
                }
            }

            if (popup_sound != SoundItem.SoundEnum.SOUND_NONE)
            {
                SoundManager.play_sound_static(popup_sound);
            }

            StartCoroutine(move_to_destination(display_object,
                curve_arr,
                destination_arr,
                specific_popup_object_destroyed,
                complete_delegate));
        }
    }

    public void register_popup_object_destroyed_delegate(PopupObjectDestroyed popup_object_destroyed)
    {
        m_popup_object_destroyed += popup_object_destroyed;
    }

    public void unregister_popup_object_destroyed_delegate(PopupObjectDestroyed popup_object_destroyed)
    {
        m_popup_object_destroyed -= popup_object_destroyed;
    }

    private bool m_pop_up_manager_paused = false;

    /// <summary>
    /// Plays each curve in turn, measured from wherever the previous one left the object, then runs
    /// the completion steps in a fixed order.
    /// </summary>
    private IEnumerator move_to_destination(GameObject target,
        PopUpDescriptions.CurveDescription[] curves,
        GameObject[] destinations,
        Func<GameObject, bool> should_destroy_after_delegate_logic,
        Action complete_delegate)
    {
        if (!target)
        {
            Debug.LogError("no target for move to!");
            yield break;
        }

        if (curves.Length != destinations.Length)
        {
            Debug.LogError("Curves array not equal in length to destinations array.");
        }

        // A pop-up started while paused is hidden at once: the target and its direct children that
        // have renderers.
        if (m_pop_up_manager_paused && target.renderer.enabled)
        {
            target.renderer.enabled = !m_pop_up_manager_paused;
            foreach (Transform child in target.transform)
            {
                if (child.renderer)
                {
                    child.renderer.enabled = !m_pop_up_manager_paused;
                }
            }
        }

        // Ends early at the first null curve or once the target has been destroyed elsewhere, for
        // example by destroy_active_popup.
        for (int i = 0; i < curves.Length && curves[i] != null && target != null; i++)
        {
            Vector3 initial_position = target.transform.position;
            Vector3 initial_scale = target.transform.localScale;

            if (destinations[i] != null)
            {
                // The displacement is recomputed from the object's current position, so the curve
                // heads toward where the destination is when this phase begins.
                curves[i].set_displacement(destinations[i].transform.position - initial_position);
            }

            PopUpDescriptions.CurveDescription.CurveDetails curve_details = curves[i].init();
            // Converts seconds into the parameter step. For a 0.5 s motion this is 2, so at 60 fps
            // (deltaTime about 0.0167) t grows by about 0.033 a frame and the motion takes about
            // 30 frames.
            float inverse_travel_time = 1.0f / curves[i].get_time_for_motion();

            // While paused, the step is 0, so t freezes without the loop ending.
            for (float t = 0.0f; t < 1.0f; t += (m_pop_up_manager_paused ? 0.0f : (Time.deltaTime * inverse_travel_time)))
            {
                if (!m_pop_up_manager_paused)
                {
                    if (!target)
                    {
                        break;
                    }
                    target.transform.position = initial_position + curves[i].get_position_at_parameter(t, curve_details);
                    target.transform.localScale = initial_scale * curves[i].get_end_scale_of_motion(t);
                }
                yield return new WaitForEndOfFrame();
            }
            if (!target)
            {
                break;
            }
            // Snaps to t = 1 because the frame-sized steps usually overshoot or stop short of the
            // exact end.
            target.transform.position = initial_position + curves[i].get_position_at_parameter(1.0f, curve_details);
            target.transform.localScale = initial_scale * curves[i].get_end_scale_of_motion(1.0f);

            if (curves[i].get_wait_after_completion() > 0)
            {
                yield return new WaitForSeconds(curves[i].get_wait_after_completion());
            }
        }

        // Listeners are told before the completion callback runs, and both run before the object
        // may be destroyed below.
        if (target != null)
        {
            m_popup_object_destroyed(target);
        }

        if (complete_delegate != null)
        {
            complete_delegate();
        }

        // Frees the slot and starts the next queued pop-up before this object is destroyed.
        if (m_active_popup_object == target)
        {
            m_active_popup_object = null;
            check_popup_queue();
        }

        // A null delegate means destroy. A delegate returning false, such as
        // return_text_mesh_to_pool, keeps the object alive.
        if (should_destroy_after_delegate_logic == null || should_destroy_after_delegate_logic(target))
        {
            UnityEngine.Object.Destroy(target);
        }
    }

    /// <summary>
    /// A linear search returning the first entry with this motion type, whatever its destination,
    /// or null when there is none.
    /// </summary>
    public PopUpDescriptions.CurveDescription get_curve_description(PopUpDescriptions.PopUpMotions motion_type)
    {
        foreach (PopUpDescriptions.PopUpMotionDescription curve_descrip in m_pop_up_motion_descriptions)
        {
            if (curve_descrip.motion_type == motion_type)
            {
                return curve_descrip.curve_motion;
            }
        }
        return null;
    }

    /// <summary>
    /// Drops queued entries whose objects were destroyed meanwhile and replays the first live one
    /// as queued, which claims the active slot because callers clear it first.
    /// </summary>
    private void check_popup_queue()
    {
        while (m_popup_queue.Count > 0)
        {
            PopupInfo popup = m_popup_queue[0];
            m_popup_queue.RemoveAt(0);
            if (popup.popup_object == null) continue;
            popup.popup_object.SetActiveRecursively(true);
            display_game_object_pop_up(popup.popup_object,
                popup.first_curve,
                popup.first_destination,
                popup.second_curve,
                popup.second_destination,
                popup.destroy_delegate,
                popup.complete_delegate,
                popup.popup_sound,
                true,
                false);
            // At most one pop-up starts per call.
            break;
        }
        // This fires once nothing is left waiting, which can be right after the last entry starts
        // playing rather than after it finishes.
        if (m_popup_queue_empty != null && m_popup_queue.Count <= 0)
        {
            m_popup_queue_empty();
        }
    }

    /// <summary>
    /// Pausing fills the active slot with an empty placeholder so queued pop-ups keep waiting.
    /// Unpausing clears the slot and resumes the queue.
    /// </summary>
    public void pause_popup_queue(bool pause)
    {
        if (pause)
        {
            m_active_popup_object = new GameObject();
        }
        else
        {
            m_active_popup_object = null;
            check_popup_queue();
        }
    }

    /// <summary>
    /// Has an effect only for the current queued pop-up. Its coroutine then finds the target gone
    /// and skips the destroyed event.
    /// </summary>
    public void destroy_active_popup(GameObject popup)
    {
        if (popup != null && m_active_popup_object == popup)
        {
            Destroy(m_active_popup_object);
            m_active_popup_object = null;
            check_popup_queue();
        }
    }

    public void add_popup_queue_empty_delegate(Action queue_empty)
    {
        m_popup_queue_empty += queue_empty;
    }

    public void remove_popup_queue_empty_delegate(Action queue_empty)
    {
        m_popup_queue_empty -= queue_empty;
    }
}
