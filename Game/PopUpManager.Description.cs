/*
 * Describes how pop-ups move: the enums name the motions and screen targets, the serializable
 * classes pair each target with a scene object and each motion with a curve, and CurveDescription
 * turns a parameter t from 0 to 1 into an offset from the pop-up's start point. Call
 * set_up_delegates once to pick the evaluator for the curve's type. For each run, optionally call
 * set_displacement, then init to build the CurveDetails, then call get_position_at_parameter and
 * get_end_scale_of_motion for each t. The cached details and quad_a live on the curve object, so
 * every pop-up using that curve shares them.
 */
using System;
using UnityEngine;

/// <summary>
/// Has no members of its own and only groups the nested types.
/// </summary>
public abstract class PopUpDescriptions
{
    public enum PopUpMotions
    {
        NONE = -1,
        BOUNCE_TOP_LEFT,
        BOUNCE_TOP_RIGHT,
        BOUNCE_BOTTOM_LEFT,
        BOUNCE_BOTTOM_RIGHT,
        COLLECTABLE_COLLECTED,
        CURRENCY_COLLECTED,
        PRIZE_COLLECTED,
        GOTO_DESTINATION,

        /// <summary>
        /// Keep SIZE last: it equals the count of real motions (8) and is used as an array length
        /// and range bound, so NONE and SIZE are never valid indices.
        /// </summary>
        SIZE,
    }

    public enum DestinationLocations
    {
        NONE = -1,
        CONSUMABLES,
        CURRENCY,
        SCORE,
        MULTIPLIER,
        MENU_BUTTON,
        XP_BAR,
        CENTER,
        CENTER_NO_GROW,
        SCORE_NO_SHRINK,
        MULTIPLIER_NO_SHRINK,
        MENU_BUTTON_SHRINK,
        CENTER_LONG_WAIT,
        CENTER_EVENT,
        CENTER_EVENT_LONG_WAIT,
        CENTER_BACK,

        /// <summary>
        /// Equals the count of real destinations (15), and is used as a range bound and array
        /// length in the same way.
        /// </summary>
        SIZE,
    }

    [Serializable]
    public class DestinationDescription
    {
        public DestinationLocations m_location_description;
        public GameObject m_destination_location;
    }

    [Serializable]
    public class PopUpMotionDescription
    {
        public PopUpMotions motion_type;
        /// <summary>
        /// Only read when motion_type is GOTO_DESTINATION.
        /// </summary>
        public DestinationLocations destination_if_applicable = DestinationLocations.NONE;
        public CurveDescription curve_motion;
    }

    public enum MotionType
    {
        LINEAR,
        QUADRATIC,
        CUBIC_SPLINE
    }

    [Serializable]
    public class CurveDescription
    {
        private delegate Vector3 GetPositionDelegate(float i, CurveDetails curve_details);
        /// <summary>
        /// Stays null until set_up_delegates runs, and get_position_at_parameter then returns the
        /// origin for every t.
        /// </summary>
        private GetPositionDelegate get_position_delegate;

        public class CurveDetails
        {
            public Vector3[] b_spline_points;
            public Vector3 normal_vector;
            public Vector3 displacement;
        }
        /// <summary>
        /// init overwrites this on every call, but only reuses it when the displacement is fixed.
        /// </summary>
        private CurveDetails m_curve_details = null;

        [SerializeField] private float m_time_for_motion;
        [SerializeField] private float m_wait_after_completion = 0.1f;
        /// <summary>
        /// Scale runs from 1 down to this value, so at the default 0.5, t = 0.5 gives 0.75.
        /// </summary>
        [SerializeField] private float m_end_scale_of_motion = 0.5f;
        [SerializeField] private MotionType m_motion_type;
        [SerializeField] private bool m_fixed_displacement;
        [SerializeField] private Vector3 m_displacement;
        /// <summary>
        /// Serves two curve types: the arc's peak height for QUADRATIC and the sideways push of the
        /// first control point for CUBIC_SPLINE.
        /// </summary>
        [SerializeField] private float m_quad_cubic_curve_value;
        /// <summary>
        /// A fraction of the displacement (0 is the start, 1 the end) that places the first control
        /// point along the path.
        /// </summary>
        [SerializeField] private float m_cubic_first_curve_max;
        [SerializeField] private float m_cubic_second_curve_value;
        [SerializeField] private float m_cubic_second_curve_max;
        /// <summary>
        /// Only init's QUADRATIC branch sets it, so it keeps its last value between calls.
        /// </summary>
        private float quad_a;

        public bool uses_fixed_displacement()
        {
            return m_fixed_displacement;
        }

        public float get_time_for_motion()
        {
            return m_time_for_motion;
        }

        public float get_wait_after_completion()
        {
            return m_wait_after_completion;
        }

        public float get_end_scale_of_motion(float t)
        {
            return Mathf.Lerp(1.0f, m_end_scale_of_motion, t);
        }

        /// <summary>
        /// An unmatched motion type leaves the previous delegate in place.
        /// </summary>
        public void set_up_delegates()
        {
            switch( m_motion_type)
            {
                case MotionType.LINEAR:
                    get_position_delegate = linear_get_position_at_parameter;
                    break;
                case MotionType.QUADRATIC:
                    get_position_delegate = quad_get_position_at_parameter;
                    break;
                case MotionType.CUBIC_SPLINE:
                    get_position_delegate = cubic_get_position_at_parameter;
                    break;
            }
        }

        /// <summary>
        /// With a fixed displacement the first result is cached and reused; otherwise details are
        /// rebuilt from the current displacement each call. Each motion type captures the
        /// displacement in its details.
        /// </summary>
        public CurveDetails init()
        {
            if (uses_fixed_displacement() && m_curve_details != null)
            {
                return m_curve_details;
            }

            // Stays null, and is returned as null, if the motion type matches no case.
            CurveDetails curve_details = null;
            switch (m_motion_type)
            {
                case MotionType.LINEAR:
                    curve_details = new CurveDetails();
                    m_curve_details = curve_details;
                    curve_details.displacement = m_displacement;
                    break;
                case MotionType.QUADRATIC:
                    curve_details = new CurveDetails();
                    m_curve_details = curve_details;
                    curve_details.displacement = m_displacement;
                    Vector3 displace_norm = Vector3.Normalize(m_displacement);
                    // The perpendicular lies in the screen plane, so arcs bow sideways from the
                    // travel line; a zero displacement gives a zero normal and no arc.
                    curve_details.normal_vector = Vector3.Cross(displace_norm, Vector3.back * 1.0f);
                    // Makes the parabola peak at the curve value when t = 0.5 and fall to zero at
                    // both ends; e.g. value 2 gives quad_a 8 and offset 2 - 8*0.25 = 0 at t = 0.
                    quad_a = m_quad_cubic_curve_value * 4.0f;
                    break;
                case MotionType.CUBIC_SPLINE:
                    curve_details = new CurveDetails();
                    m_curve_details = curve_details;
                    curve_details.displacement = m_displacement;
                    curve_details.b_spline_points = new Vector3[2];
                    Vector3 displace_norm2 = Vector3.Normalize(m_displacement);
                    curve_details.normal_vector = Vector3.Cross(displace_norm2, Vector3.back * 1.0f);
                    // The control points sit at set fractions along the path, pushed sideways by
                    // their own offsets.
                    curve_details.b_spline_points[0] =
                        Vector3.Lerp(Vector3.zero, m_displacement, m_cubic_first_curve_max) + curve_details.normal_vector * m_quad_cubic_curve_value;
                    curve_details.b_spline_points[1] =
                        Vector3.Lerp(Vector3.zero, m_displacement, m_cubic_second_curve_max) + curve_details.normal_vector * m_cubic_second_curve_value;
                    break;
            }
            return curve_details;
        }

        /// <summary>
        /// Has no effect on a fixed-displacement curve once init has cached its details.
        /// </summary>
        public void set_displacement(Vector3 displacement)
        {
            m_displacement = displacement;
        }

        /// <summary>
        /// The result is an offset, so callers add it to the start position; t = 1 gives the end of
        /// the path.
        /// </summary>
        public Vector3 get_position_at_parameter(float t, CurveDetails curve_details)
        {
            if (get_position_delegate != null)
            {
                return get_position_delegate(t, curve_details);
            }
            return Vector3.zero;
        }

        private Vector3 linear_get_position_at_parameter(float t, CurveDetails curve_details)
        {
            // Without details it falls back to the current m_displacement, so a later
            // set_displacement changes the path.
            return Vector3.Lerp(Vector3.zero, curve_details != null ? curve_details.displacement : m_displacement, t);
        }

        private Vector3 quad_get_position_at_parameter(float t, CurveDetails curve_details)
        {
            // Uses quad_a from the most recent init, which is shared by every pop-up on this
            // curve.
            float extra_height = -quad_a * Mathf.Pow(t - 0.5f, 2) + m_quad_cubic_curve_value;
            Vector3 extra_vert = extra_height * curve_details.normal_vector;
            // For example, displacement (10,0,0) and curve value 2 give normal (0,1,0), so t = 0.5
            // returns (5,2,0): rightward travel bows upward.
            return Vector3.Lerp(Vector3.zero, curve_details.displacement, t) + extra_vert;
        }

        private Vector3 cubic_get_position_at_parameter(float t, CurveDetails curve_details)
        {
            // Cubic Bezier from the origin, with the first term dropped since it starts at zero; t
            // = 1 gives exactly the displacement.
            return curve_details.b_spline_points[0] * (3 * Mathf.Pow(1 - t, 2) * t) +
                   curve_details.b_spline_points[1] * (3 * (1 - t) * Mathf.Pow(t, 2)) +
                   curve_details.displacement * Mathf.Pow(t, 3);
        }
    }
}
