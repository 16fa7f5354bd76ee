using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stacks timers vertically under one anchor, each slot one spacing below the last, closing gaps
/// when a timer ends.
/// </summary>
public class TimerSystem : MonoBehaviour
{
	[SerializeField] TimerItem m_timer_prefab;
	[SerializeField] Transform m_timer_position;
	
	[SerializeField] Vector3 m_slide_direction = Vector3.left;
	[SerializeField] float m_slide_distance = 3.5f;
	[SerializeField] float m_timer_spacing = 1.0f;
				
	private List<TimerItem> m_timer_items = new List<TimerItem>(); // not using a pool, how many of these would there be? maybe 3 or 4...
	
	private bool m_hidden = false;
	
	public void init()
	{
		if(!m_timer_prefab)
		{
			Debug.LogWarning ("Need to hook up timer prefab to TimerSystem");
		}
	}
	
	public void update()
	{
		for(int i = 0; i < m_timer_items.Count; i ++)
		{
			m_timer_items[i].update ();
		}
	}
	
	// Returns old timer if there was one, otherwise the new timer (null if there is no timer prefab)
	public TimerItem add_timer(float timer_time, string title)
	{
		for(int i=0; i<m_timer_items.Count; i++)
		{
			// A timer with the same title gets the extra time instead of a second copy, unless it has
			// run out and is sliding away.
			if(m_timer_items[i].name == title && !m_timer_items[i].is_sliding_out())
			{
				m_timer_items[i].add_time (timer_time);
				return m_timer_items[i];
			}
		}
		
		if(m_timer_prefab)
		{
			TimerItem item = init_timer ();
			item.init_float (timer_time, title);
			return item;
		}
		else
		{
			return null;	
		}
	}
	
	// Returns old timer if there was one, otherwise the new timer (null if there is no timer prefab)
	public TimerItem add_timer(GameBase.GetFloatDelegate time_delegate, string title)
	{
		for(int i=0; i<m_timer_items.Count; i++)
		{
			// Unlike the float overload, a matching title keeps its own delegate and the new one
			// is ignored; a timer sliding away is not matched.
			if(m_timer_items[i].name == title && !m_timer_items[i].is_sliding_out())
			{
				return m_timer_items[i];
			}
		}
		
		if(m_timer_prefab)
		{
			TimerItem item = init_timer ();
			item.init_delegate(time_delegate, title);
			return item;
		}
		else
		{
			return null;	
		}
	}
	
	TimerItem init_timer()
	{
		TimerItem timer = (TimerItem)Instantiate(m_timer_prefab);
		timer.transform.parent = m_timer_position; // this makes sure its scale is a scalar of m_timer_position
		// Stack slot from the current count, e.g. the third timer with spacing 1 sits at y = -2.
		timer.transform.localPosition = -Vector3.up * ((float)m_timer_items.Count)  * m_timer_spacing;
		timer.set_target_position(-Vector3.up * ((float)m_timer_items.Count) * m_timer_spacing);
		timer.transform.localRotation = Quaternion.identity;
		timer.transform.localScale = Vector3.one;
		
		if(m_hidden)
		{
			// Timers made while hidden start hidden so they match the rest.
			UnityHelper.set_renderer_recursively(timer.transform, false);
		}
		
		timer.set_slide_direction(m_slide_direction);
		timer.set_slide_distance(m_slide_distance);
		timer.set_spacing(m_timer_spacing);
		
		timer.add_timer_completed_delegate(timer_finished);
		m_timer_items.Add (timer); // add to list
		timer.slide_in ();
		
		return timer;
	}
	
	private void timer_finished(TimerItem timer)
	{
		// Move the ones below up
		int index = m_timer_items.IndexOf (timer);
		
		// Only timers below the finished one move up one slot; those above keep their place.
		for(int i=index+1; i<m_timer_items.Count; i++)
		{	
			m_timer_items[i].slide_up ();
		}

		m_timer_items.Remove(timer);
		Destroy (timer.gameObject);
	}
	
	public void hide_timers (bool hidden)
	{
		m_hidden = hidden;
		foreach (TimerItem timer in m_timer_items)
		{
			UnityHelper.set_renderer_recursively(timer.transform, !hidden);
		}
	}
	
	public void hide_timers()
	{
		hide_timers (true);
	}
	
	public void show_timers()
	{
		hide_timers (false);
	}
}
