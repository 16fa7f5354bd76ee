using UnityEngine;

/// <summary>
/// Timer with a clock face whose hands turn while time runs down and speed up in the last seconds.
/// </summary>
public class TimerItemPaplinko : TimerItem
{
	[SerializeField] PackedSprite m_clock_face;
	[SerializeField] PackedSprite m_time_out_background;
	[SerializeField] PackedSprite m_large_hand;
	[SerializeField] PackedSprite m_small_hand;
	[SerializeField] int m_expiring_time = 5;
	
	private float m_last_lifetime;
	
	public override void do_init_logic ()
	{
		if(m_clock_face != null)
		{
			m_clock_face.RevertToStatic ();
		}
		else
		{
			Debug.LogWarning ("m_clock_face missing");	
		}
		
		if(m_time_out_background != null)
		{
			m_time_out_background.gameObject.active = false;
		}
		else
		{
			Debug.LogWarning ("m_time_out_background missing");
		}
		
		if(m_large_hand == null)
		{
			Debug.LogWarning ("m_large_hand missing");
		}
		if(m_small_hand == null)
		{
			Debug.LogWarning ("m_small_hand missing");
		}
		
		m_last_lifetime = m_lifetime;
	}
	
	public override void update ()
	{
		base.update();
		
		// Hands only turn while time is falling, so added time or a paused source leaves them
		// still.
		if(m_lifetime < m_last_lifetime)
		{
			// Start rotating the clock hands here
			if(Mathf.RoundToInt(m_lifetime) <= m_expiring_time)
			{
				m_time_out_background.gameObject.active = true;
				
				m_clock_face.DoAnim (0);
				
				// In the last seconds the hands turn 40 times faster: 1.5 degrees per second times
				// 40 is 60 degrees per second.
				m_small_hand.gameObject.transform.RotateAround(m_clock_face.transform.position, new Vector3(0, 0, 1), -((1.0f/(60.0f*4.0f))*360.0f)*Time.deltaTime*40.0f); // takes four minutes to go around
				m_large_hand.gameObject.transform.RotateAround(m_clock_face.transform.position, new Vector3(0, 0, 1), -((1.0f/60.0f)*360.0f)*Time.deltaTime*40.0f); // takes a minute to go around
				
				// one rotation in 4 minutes, 60 seconds per min*4= 240, 360/240 = 1.5
				// one rotation in 60 seconds, 360/60 = 6
			}
			else
			{
				m_time_out_background.gameObject.active = false;
				
				m_clock_face.RevertToStatic ();
				
				m_small_hand.gameObject.transform.RotateAround(m_clock_face.transform.position, new Vector3(0, 0, 1), -((1.0f/(60.0f*4.0f))*360.0f)*Time.deltaTime); // takes four minutes to go around
				m_large_hand.gameObject.transform.RotateAround(m_clock_face.transform.position, new Vector3(0, 0, 1), -((1.0f/60.0f)*360.0f)*Time.deltaTime); // takes a minute to go around
			}
		}
		
		m_last_lifetime = m_lifetime;
	}
}
