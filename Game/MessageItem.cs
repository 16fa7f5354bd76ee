/*
 * A pop-up message that, once MessageManager calls init, pops from a reduced size up past its
 * normal size and settles back to it. The pop lasts a fraction of the message lifetime. After that
 * the message waits out the rest of its lifetime, destroys itself and decrements MessageManager's
 * counter. A lifetime of zero or less starts no coroutine, so the message keeps its current scale
 * and stays.
 */
using UnityEngine;
using System.Collections;

public class MessageItem : MonoBehaviour 
{
	#region INSPECTOR
	[SerializeField] 
	private MessageManager.MessageTypes m_message_type = MessageManager.MessageTypes.MSG_NONE;
	
	[SerializeField] 
	private MessageManager.MessageLocations m_message_locations = MessageManager.MessageLocations.LOC_CENTER;
	
	[SerializeField] 
	private float m_percent_of_time_animating = 0.15f;
	
	[SerializeField] 
	private float m_message_lifetime = 2.0f; //if lifetime is less than or equal to zero, message stays there forever
	
	[SerializeField] 
	private bool m_can_pop_up_outside_main = false;
	#endregion
	
	private Vector3 m_final_size;
	private Vector3 m_start_size;
	private Vector3 m_max_size;
	private float  m_start_scale = 0.75f;
	private float m_max_scale = 1.5f;
	
	//----------------------------------------------------------------
	public void init( float start_scale, float max_scale)
	{
		m_start_scale = start_scale;
		m_max_scale = max_scale;
		// The final size is read from the current local scale, so init must run after the item has
		// its intended transform. Example: a scale of 2 with factors 0.75 and 1.5 gives a start
		// size of 1.5 and a peak of 3.
		m_final_size = this.transform.localScale;
		m_start_size = m_final_size * m_start_scale;
		m_max_size = m_final_size * m_max_scale;
		
		if(m_message_lifetime > 0.0f)
		{
			// Animation time is lifetime times m_percent_of_time_animating; the defaults give 2.0
			// × 0.15 = 0.3 seconds.
			StartCoroutine(wait_for_destruction(m_message_lifetime, m_message_lifetime * m_percent_of_time_animating));
		}
	} // init
	
	//----------------------------------------------------------------
	public MessageManager.MessageTypes get_message_type( )
	{
		return m_message_type; 	
	} // get_message_type
	
	//----------------------------------------------------------------
	public MessageManager.MessageLocations get_message_location()
	{
		return m_message_locations;	
	} // get_message_location
	
	//------------------------------------------------------------------
	public bool can_pop_up_outside_main()
	{
		return m_can_pop_up_outside_main;	
	} // can_pop_up_outside_main
	
	//----------------------------------------------------------------
	private IEnumerator wait_for_destruction(float time_message_lasts, float time_animation_lasts)
	{
		if(time_message_lasts > 0.0f)
		{
			float cur_time = 0.0f;
			while(cur_time <= time_animation_lasts)
			{
				// Maps elapsed time onto 0 to 2: below 1 is the grow phase, from start to peak,
				// and from 1 up is the settle phase, from peak to final.
				float scaled_time = (2.0f * cur_time)/time_animation_lasts;
				Vector3 scale;
				scale.x = calc_cubic(scaled_time, m_start_size.x, m_max_size.x, m_final_size.x);
				scale.y = calc_cubic(scaled_time, m_start_size.y, m_max_size.y, m_final_size.y);
				// Only x and y are animated; z is pinned to 1.
				scale.z = 1.0f;
				this.transform.localScale = scale;
				yield return new WaitForEndOfFrame();
				cur_time+= Time.deltaTime;
			}
			
			this.transform.localScale = m_final_size;
			
			// Waits out the rest of the lifetime after the pop, measured from the elapsed time
			// actually counted.
			yield return new WaitForSeconds(time_message_lasts - cur_time);
			
			Destroy(gameObject);
			
			// Balances the increment MessageManager made when this message was requested.
			MessageManager.get_instance().decMessageCounter();
		}
	} // wait_for_destruction	
	//----------------------------------------------------------------
	private float calc_cubic( float time_twice_over_duration, float start, float max, float end)
	{
		// Each half is a curve on t in 0..1 that runs from its first value at t = 0 to its second
		// at t = 1. The added t(1 − t) term is zero at both ends, so d and z only shape the bulge
		// between them. The first half goes from start to max and the second from max to end.
		float scaled_time;
		float t;
		if(time_twice_over_duration < 1.0f)
		{
			scaled_time = (time_twice_over_duration);
			t = 0.0f;
			float c = start;
			float b = max;
			
			float d = 0.75f;
			float z = 0.0f;
			
			t = scaled_time;
			float bc = (b - c);
			float u = d - bc;	//c_prime and b_prime
			float v = -z - bc;	
			return (1.0f - t) * c +  t * b + t * (1.0f - t) * (u * (1.0f - t) + v * t);
		}
		else
		{
			scaled_time = time_twice_over_duration - 1.0f;
			t = 0.0f;
			float b = max;
			float c = end;
			
			float d = 0.0f;
			float z = -0.75f;
			
			t = scaled_time;
			float bc = (c - b);
			float u = d - bc;	//c_prime and b_prime
			float v = -z - bc;	
			return (1.0f - t) * b +  t * c + t * (1.0f - t) * (u * (1.0f - t) + v * t);
		}
	} // calc_cubic
} // MessageItem
