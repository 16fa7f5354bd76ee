/*
 * Static touch helpers: pre_update must run each frame to track tap timing and fire registered
 * double-tap callbacks, while other methods convert touches to viewport and normalized local
 * coordinates.
 */
using UnityEngine;

public class InputHelper : MonoBehaviour
{
	/// <summary>
	/// Start time of the touch Began before the latest one; the -9000 sentinel keeps the first tap
	/// from ever counting as a double tap.
	/// </summary>
	static float s_last_touch_began_time = -9000.0f;
	static float m_touch_began_time = -9000.0f;
	const float DOUBLE_TAP_TIME_LIMIT = 0.5f;
	const float LOCAL_TOUCH_SKIN_FACTOR = 1.3f;

	public delegate void TouchCallback(int touch);
	static event TouchCallback s_double_tap_event = null;

	public static void pre_update()
	{
		int touch_count = get_touch_count();
		for(int i = 0; i < touch_count; ++i)
		{
			TouchPhase phase = get_touch_phase(i);
			if(phase == TouchPhase.Began)
			{
				s_last_touch_began_time = m_touch_began_time;
				m_touch_began_time = Time.time;
			}
			else if (phase == TouchPhase.Ended)
			{
				// Compares against the earlier Began, so taps beginning at 1.0 and 1.3 that end at
				// 1.4 fire, since 1.4 - 1.0 < 0.5.
				if((Time.time - s_last_touch_began_time) < DOUBLE_TAP_TIME_LIMIT && s_double_tap_event != null)
				{
					s_double_tap_event(i);
				}
			}
		}
	}
	
	public static void post_update()
	{
	}
	
	public static int get_touch_count()
	{
		return Input.touchCount;
	}
	
	public static Vector2 get_touch_delta_position(int index)
	{
		return Input.GetTouch(index).deltaPosition;
	}
	
	public static TouchPhase get_touch_phase(int index)
	{
		return Input.GetTouch(index).phase;
	}
	
	public static Vector2 get_touch_position(int index)
	{
		return Input.GetTouch(index).position;
	}
	
	public static Ray get_screen_point_to_ray()
	{
		// Uses the mouse position, not a touch.
		return Camera.main.ScreenPointToRay(Input.mousePosition);
	}
	
	public static void register_double_tap_callback(TouchCallback cb)
	{
		s_double_tap_event += cb;
	}
	
	public static void reset_double_tap()
	{
		// Both times must be cleared so the next two taps are needed before a double tap fires.
		s_last_touch_began_time = -9000.0f;
		m_touch_began_time = -9000.0f;
	}
		
	public static Vector2 get_touch_viewport_position(int index)
	{
		if(index >= get_touch_count())
		{
			Debug.LogError("InputHelper.get_touch_viewport_position passed out of bounds index ("+index+"/"+get_touch_count()+")");
		}
		return Camera.main.ScreenToViewportPoint(get_touch_position(index));
	}
	
	public static Vector2 get_touch_viewport_local_square_position(int index, Vector2 center, float halfwidth, float halfheight, ref bool touched)
	{
		if(index >= get_touch_count())
		{
			Debug.LogError("InputHelper.get_touch_viewport_local_square_position passed out of bounds index ("+index+"/"+get_touch_count()+")");
		}
		// Dividing by the half extents maps the square's edges to ±1; with center 0.5, halfwidth
		// 0.1 and touch x 0.62, x becomes 1.2.
		Vector2 local_touch = get_touch_viewport_position(index) - center;
		local_touch.x /= halfwidth;
		local_touch.y /= halfheight;
		// Counts as touched within 1.3 times the square and not ending, so 1.2 is touched yet
		// returned clamped to 1.0.
		touched = get_touch_phase(index) != TouchPhase.Ended &&
		local_touch.x >= -LOCAL_TOUCH_SKIN_FACTOR     &&
		local_touch.x <=  LOCAL_TOUCH_SKIN_FACTOR     &&
		local_touch.y >= -LOCAL_TOUCH_SKIN_FACTOR     &&
		local_touch.y <=  LOCAL_TOUCH_SKIN_FACTOR;
		return new Vector2(Mathf.Clamp(local_touch.x,-1.0f,1.0f), Mathf.Clamp(local_touch.y,-1.0f,1.0f));
	}

}
