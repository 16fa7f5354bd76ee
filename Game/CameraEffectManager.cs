/*
 * Zooms a camera rig by moving the parent of the main camera from its home position toward a
 * target, optionally tracking a moving object, and resizes the orthographic cameras under that
 * parent to match the rig's z. init must run once GameBase can supply the main camera, because it
 * records the rig, its home position, the side frustum planes and the orthographic cameras that
 * all later steps use. Each zoom call sets a destination, and zoom_in_base restarts the
 * lerp_camera_to_destination coroutine, which moves the rig frame by frame. While a lerp runs,
 * m_zoom_complete is false and new zoom calls do nothing; reset_zoom still acts and lerps back
 * from wherever the camera is. The duration variants make the lerp call reset_zoom itself after a
 * hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraEffectManager : MonoBehaviour
{
	#region Variables
        #region Private
    private static CameraEffectManager s_instance = null;

    private Vector3 m_original_camera_position;
    private Vector3 m_current_camera_position;
    private Vector3 m_camera_lerp_origin;
    private Vector3 m_current_camera_destination;

    private float m_time_to_zoom_in;
    private float m_time_to_zoom_out;
    private float m_zoom_duration;
    /// <summary>
    /// Fraction of the lerp covered per unit of GameBase.get_real_delta_time, set to 1 / zoom time,
    /// so a 0.5 second zoom gives a step of 2.
    /// </summary>
    private float m_lerp_step_value;
    /// <summary>
    /// Shared by both coroutines: the lerp writes its progress here, and the follow loop acts only
    /// once this reads exactly 1.
    /// </summary>
    private float m_current_t;
    private float m_zoom_amount;
    
    private GameObject m_camera_move_gameobject = null;
    private GameObject m_followed_object = null;
    
    private Camera[] m_ortho_cameras = null;

    /// <summary>
    /// True while no lerp is running; every zoom entry point does nothing while this is false.
    /// </summary>
    private bool m_zoom_complete = true;
    /// <summary>
    /// Filled by init with the camera's side planes and read by clamp_position_to_frustum.
    /// </summary>
    private Plane[] m_frustum_planes = new Plane[4];

        #endregion
        #region Exposed
    [SerializeField]
    private float m_time_to_zoom_in_default = 0.5f;
    [SerializeField]
    private float m_time_to_zoom_out_default = 0.5f;
    [SerializeField]
    private float m_zoom_amount_default = 0.6f;

    [SerializeField]
    private float m_ortho_base_size = 13.3f;
    [SerializeField]
    private float m_ortho_size_per_world_unit = 0.57f;
        #endregion
    #endregion

    #region Unity
	// Use this for initialization
	public void Awake ()
    {
        // A second instance only logs an error, and s_instance keeps pointing at the first one.
        if (!s_instance)
            s_instance = this;
        else
            Debug.LogError("More than one CameraEffectManager in scene");
    }

    public static CameraEffectManager get_instance()
    {
        return s_instance;
    }
	#endregion

    #region Setup
    public void init()
    {
        GameBase game_base = GameBase.get_instance();

        if (game_base != null)
        {
            Camera cam = game_base.get_main_camera();

            // Nothing is set up unless the main camera has a parent, because that parent is the
            // object every zoom moves.
            if (cam && cam.transform.parent)
            {
                Plane[] temp_planes = GeometryUtility.CalculateFrustumPlanes(cam);

                int i = 0;
                int j = 0;
                for (; i < temp_planes.Length; ++i)
                {
                    // Keeps the planes whose normal is not parallel to world forward. For a camera
                    // looking along z, this drops the near and far planes and leaves the four side
                    // planes that fit m_frustum_planes. The planes are captured once here, from
                    // the camera's pose at init.
                    if (!MathHelper.ApproxEqual(Mathf.Abs(Vector3.Dot(temp_planes[i].normal, Vector3.forward)), 1.0f))
                    {
                        m_frustum_planes[j] = temp_planes[i];
                        ++j;
                    }
                }

                List<Camera> ortho_list = new List<Camera>();
                // Enumerating a Transform yields only its direct children, so the list holds the
                // orthographic cameras beside the main camera, including the main camera itself if
                // it is orthographic.
                foreach (Transform go_trans in cam.transform.parent)
                {
                    if (go_trans.gameObject.GetComponent<Camera>() != null &&
                        go_trans.gameObject.GetComponent<Camera>().isOrthoGraphic)
                        ortho_list.Add(go_trans.gameObject.GetComponent<Camera>());
                }

                m_ortho_cameras = ortho_list.ToArray();

                m_camera_move_gameobject = cam.transform.parent.gameObject;
                // This is the home position the rig returns to, and every zoom-in starts from it.
                m_original_camera_position = m_camera_move_gameobject.transform.position;
                m_current_camera_position = m_original_camera_position;
                m_camera_lerp_origin = m_original_camera_position;
            }
        }
    }
    #endregion

    #region Public
    public void zoom_in_base(float zoom_amount, float time_to_zoom_in, float time_to_zoom_out)
    {
        if (m_zoom_complete)
        {
            m_camera_lerp_origin = m_original_camera_position;
            m_zoom_amount = zoom_amount;

            // A zero zoom-in time falls back to the default. The zoom-out time is stored as given,
            // and reset_zoom applies the same zero rule to it.
            if (time_to_zoom_in != 0.0f)
                m_time_to_zoom_in = time_to_zoom_in;
            else
                m_time_to_zoom_in = m_time_to_zoom_in_default;

            m_lerp_step_value = 1.0f / m_time_to_zoom_in;

            m_time_to_zoom_out = time_to_zoom_out;

            // Stopping first cancels a timed reset still waiting inside an earlier lerp. Unity
            // runs the new coroutine up to its first yield inside StartCoroutine, so
            // m_zoom_complete is already false and m_current_t already 0 when this returns.
            StopCoroutine("lerp_camera_to_destination");
            StartCoroutine("lerp_camera_to_destination");
        }
    }

    public void zoom_in_on_position(Vector3 destination, float zoom_amount, float time_to_zoom_in, float time_to_zoom_out)
    {
        if (m_zoom_complete)
        {
            // A zoom_amount of 0 keeps the rig at home, 1 moves it onto the destination, and 0.6
            // moves it 60% of the way.
            m_current_camera_destination = Vector3.Lerp(m_original_camera_position, destination, zoom_amount); //this assumes camera is held in position if no object is followed

            m_followed_object = null;
            zoom_in_base(zoom_amount, time_to_zoom_in, time_to_zoom_out);
        }
    }

    public void zoom_in_on_position_for_duration(Vector3 destination, float zoom_amount, float duration, float time_to_zoom_in, float time_to_zoom_out)
    {
        if (m_zoom_complete)
        {
            // Stored before the zoom starts; the lerp reads it only after arriving, then holds for
            // this many seconds before resetting.
            m_zoom_duration = duration;

            zoom_in_on_position(destination, zoom_amount, time_to_zoom_in, time_to_zoom_out);
        }
    }

    public void zoom_and_follow_object(GameObject follow_object, float zoom_amount, float time_to_zoom_in, float time_to_zoom_out)
    {
        if (m_zoom_complete)
        {
            //We use the position of the follow object and the camera's z as the destination so that the camera returns something like to it's position if the zoom is reset before the first Update is called in the follow coroutine
            Vector3 object_position = follow_object.transform.position;
            Vector3 camera_start = new Vector3(object_position.x, object_position.y, m_original_camera_position.z);

            // Only z is interpolated, because both ends share the object's x and y. Example: home
            // z -10, object at (2, 3, 0) and zoom 0.6 give (2, 3, -4).
            m_current_camera_destination = Vector3.Lerp(camera_start, object_position, zoom_amount);

            m_followed_object = follow_object;
            zoom_in_base(zoom_amount, time_to_zoom_in, time_to_zoom_out);

            // This starts after zoom_in_base, so the lerp has already set m_current_t to 0.
            // Otherwise the follow loop could read the 1 left by a previous zoom and jump straight
            // to the object.
            StartCoroutine("follow_object_until_reset");
        }
    }

    public void zoom_and_follow_object_for_duration(GameObject follow_object, float zoom_amount, float duration, float time_to_zoom_in, float time_to_zoom_out)
    {
        if (m_zoom_complete)
        {
            m_zoom_duration = duration;

            zoom_and_follow_object(follow_object, zoom_amount, time_to_zoom_in, time_to_zoom_out);
        }
    }

    public bool get_zoom_comlete()
    {
        return m_zoom_complete;
    }

    public void reset_zoom()
    {
        // The restarted lerp sets m_zoom_complete back to false at once, so zoom calls stay
        // blocked during the zoom-out. Clearing m_zoom_duration stops the zoom-out from scheduling
        // another reset when it ends.
        m_zoom_complete = true;
        m_zoom_duration = 0.0f;
        StopCoroutine("lerp_camera_to_destination");

        // Otherwise, once the zoom-out finished and m_current_t returned to 1, the follow loop
        // would move the rig back onto the object every frame.
        if (m_followed_object != null)
        {
            StopCoroutine("follow_object_until_reset");
            m_followed_object = null;
        }

        // The way back starts from where the camera actually is right now.
        m_camera_lerp_origin = m_current_camera_position;
        m_current_camera_destination = m_original_camera_position;

        // Example: a zoom-out time of 0.5 gives a step of 2, so the return takes about half a
        // second as measured by GameBase.get_real_delta_time.
        if (m_time_to_zoom_out == 0.0f)
            m_time_to_zoom_out = m_time_to_zoom_out_default;
        m_lerp_step_value = 1.0f / m_time_to_zoom_out;

        StartCoroutine("lerp_camera_to_destination");
    }

    //overloads using default values
    public void zoom_in_on_position(Vector3 destination)
    {
        // Omitted arguments take the serialized defaults. An explicit zero time still falls back
        // to the default inside zoom_in_base and reset_zoom.
        zoom_in_on_position(destination, m_zoom_amount_default, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_in_on_position(Vector3 destination, float zoom_amount)
    {
        zoom_in_on_position(destination, zoom_amount, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_in_on_position(Vector3 destination, float zoom_amount, float time_to_zoom_in)
    {
        zoom_in_on_position(destination, zoom_amount, time_to_zoom_in, m_time_to_zoom_out_default);
    }

    //overloads using default values
    public void zoom_in_on_position_for_duration(Vector3 destination, float duration)
    {
        zoom_in_on_position_for_duration(destination, m_zoom_amount_default, duration, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_in_on_position_for_duration(Vector3 destination, float zoom_amount, float duration)
    {
        zoom_in_on_position_for_duration(destination, zoom_amount, duration, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_in_on_position_for_duration(Vector3 destination, float zoom_amount, float duration, float time_to_zoom_in)
    {
        zoom_in_on_position_for_duration(destination, zoom_amount, duration, time_to_zoom_in, m_time_to_zoom_out_default);
    }

    //overloads using default values
    public void zoom_and_follow_object(GameObject follow_object)
    {
        zoom_and_follow_object(follow_object, m_zoom_amount_default, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_and_follow_object(GameObject follow_object, float zoom_amount)
    {
        zoom_and_follow_object(follow_object, zoom_amount, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_and_follow_object(GameObject follow_object, float zoom_amount, float time_to_zoom_in)
    {
        zoom_and_follow_object(follow_object, zoom_amount, time_to_zoom_in, m_time_to_zoom_out_default);
    }

    //overloads using default values
    public void zoom_and_follow_object_for_duration(GameObject follow_object, float duration)
    {
        zoom_and_follow_object_for_duration(follow_object, m_zoom_amount_default, duration, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_and_follow_object_for_duration(GameObject follow_object, float zoom_amount, float duration)
    {
        zoom_and_follow_object_for_duration(follow_object, zoom_amount, duration, m_time_to_zoom_in_default, m_time_to_zoom_out_default);
    }

    public void zoom_and_follow_object_for_duration(GameObject follow_object, float zoom_amount, float duration, float time_to_zoom_in)
    {
        zoom_and_follow_object_for_duration(follow_object, zoom_amount, duration, time_to_zoom_in, m_time_to_zoom_out_default);
    }
    #endregion

    #region Coroutines
    IEnumerator follow_object_until_reset()
    {
        while (true)
        {
            // Only takes over after the zoom-in lerp; its final pass sets m_current_t to exactly 1.
            if (m_current_t == 1.0f)
            {
                // Recomputes the target from the object's current position every frame. With
                // m_current_t at 1, the lerp below lands exactly on that target.
                Vector3 object_position = m_followed_object.transform.position;
                Vector3 camera_start = new Vector3(object_position.x, object_position.y, m_original_camera_position.z);

                m_current_camera_destination = Vector3.Lerp(camera_start, object_position, m_zoom_amount);
                m_current_camera_position = Vector3.Lerp(m_camera_lerp_origin, m_current_camera_destination, m_current_t);
                m_camera_move_gameobject.transform.position = m_current_camera_position;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator lerp_camera_to_destination()
    {
        m_zoom_complete = false;
        float t = 0.0f;

        // t grows after each frame's yield by GameBase.get_real_delta_time times
        // m_lerp_step_value. Once t reaches 1 the loop exits, and the pass after it places the rig
        // exactly on the destination.
        while (t < 1.0f)
        {
            m_current_t = t;

            // When following, the destination is recomputed every frame, so the zoom-in chases a
            // moving object.
            if (m_followed_object != null)
            {
                Vector3 object_position = m_followed_object.transform.position;
                Vector3 camera_start = new Vector3(object_position.x, object_position.y, m_original_camera_position.z);

                m_current_camera_destination = Vector3.Lerp(camera_start, object_position, m_zoom_amount);
            }

            m_current_camera_position = Vector3.Lerp(m_camera_lerp_origin, m_current_camera_destination, t);
            // Clamping after the lerp keeps the rig inside the side planes captured by init.
            m_current_camera_position = clamp_position_to_frustum(m_current_camera_position);

            m_camera_move_gameobject.transform.position = m_current_camera_position;

            //for each orthographic camera in children gameobjects, set its orthographic size based on where we calculate the camera to be before this frame is displayed
            foreach (Camera ortho_cam in m_ortho_cameras)
            {
                // The projection is checked again here because a camera can switch projection
                // after init collected it.
                if (ortho_cam != null && ortho_cam.isOrthoGraphic)
                    ortho_cam.orthographicSize = ( 10.0f + m_current_camera_position.z) * -m_ortho_size_per_world_unit + m_ortho_base_size;
            }

            yield return new WaitForEndOfFrame();
            t += GameBase.get_real_delta_time() * m_lerp_step_value;
        }
        m_current_t = 1.0f;
        m_current_camera_position = Vector3.Lerp(m_camera_lerp_origin, m_current_camera_destination, 1.0f);
        m_current_camera_position = clamp_position_to_frustum(m_current_camera_position);

        m_camera_move_gameobject.transform.position = m_current_camera_position;

        foreach (Camera ortho_cam in m_ortho_cameras)
        {
            if (ortho_cam != null && ortho_cam.isOrthoGraphic)
                ortho_cam.orthographicSize = (10.0f + m_current_camera_position.z) * -m_ortho_size_per_world_unit + m_ortho_base_size;
        }

        m_zoom_complete = true;

        if (m_zoom_duration > 0.0f)
        {
            // The hold time is copied and cleared before waiting, so it is used once; the zoom-out
            // started by reset_zoom finds 0 and stops after arriving.
            float duration = m_zoom_duration;
            m_zoom_duration = 0.0f;
            yield return new WaitForSeconds(duration);

            // A reset_zoom or a new zoom started during the wait stops this coroutine, which
            // cancels this automatic reset.
            if (m_zoom_complete)
                reset_zoom();
        }
    }

    private Vector3 clamp_position_to_frustum(Vector3 position)
    {
        // position_plane.distance equals -position.z, so each correction solves the side plane's
        // equation n·p + d = 0 for x (or y) at the position's own z, leaving out the other lateral
        // term.
        Plane position_plane = new Plane(Vector3.forward, position);

        foreach (Plane camera_plane in m_frustum_planes)
        {
            // Frustum plane normals point inward, so GetSide is false only for a point outside
            // that side; a point inside every plane comes back unchanged.
            if (!camera_plane.GetSide(position))
            {
                // For an unrotated camera, the left and right planes have an x component and move
                // x, while the top and bottom planes move y.
                if (!MathHelper.ApproxEqual(Mathf.Abs(camera_plane.normal.x), 0.0f))
                {
                    float x = ( -camera_plane.distance + camera_plane.normal.z * position_plane.distance) / camera_plane.normal.x;
                    position.x = x;
                }
                else
                {
                    float y = ( -camera_plane.distance + camera_plane.normal.z * position_plane.distance) / camera_plane.normal.y;
                    position.y = y;
                }
            }
        }
        return position;
    }
    #endregion
}
