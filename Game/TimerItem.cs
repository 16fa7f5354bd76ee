/*
 * A countdown row that shows its remaining time as minutes and seconds and eases toward a target
 * position set by the slide methods. Time either counts down by in-game delta time or is read from
 * a delegate on every update. When it reaches zero the row slides out, and once it has nearly
 * arrived the completed delegates are called with it. Subclasses hook into setup through
 * do_init_logic, which runs after the time is set.
 */
using UnityEngine;

public class TimerItem : MonoBehaviour
{
	[SerializeField] TextMesh m_name_text_mesh;
	[SerializeField] TextMesh m_timer_text_mesh;
	
	protected float m_lifetime;
	
	private GameBase.GetFloatDelegate m_get_time_delegate;
	
	private System.Action<TimerItem> m_timer_completed_delegate = null;
	private float m_slide_distance;
	private float m_spacing;
	private Vector3 m_target_position = Vector3.zero;
	private Vector3 m_slide_direction = Vector3.zero;
	private bool m_sliding_out = false;
	private float m_slide_speed = 0.05f;
	
	public void init_float(float lifetime, string title)
	{
		if(m_name_text_mesh)
		{
			// The object name is set to the title only when a name mesh exists.
			name = title;
			m_name_text_mesh.text = title;
		}
		
		m_lifetime = lifetime;
		
		if(m_timer_text_mesh)
		{
			// For example 125.4 seconds rounds to 125, giving 2 minutes and 5 seconds, shown as
			// "02:05".
			int seconds = Mathf.RoundToInt(m_lifetime);
			int min = seconds/60;
			seconds%=60;
			
			m_timer_text_mesh.text = "" + min.ToString("00") +  ":" + seconds.ToString("00");
		}
		
		do_init_logic();
	}
	
	public void init_delegate(GameBase.GetFloatDelegate time_delegate, string title)
	{
		if(m_name_text_mesh)
		{
			name = title;
			m_name_text_mesh.text = title;
		}
		
		m_get_time_delegate = time_delegate;
		
		if(time_delegate != null)
		{
			// When the delegate is not null, update reads it on every call, so add_time has no
			// lasting effect.
			m_lifetime = time_delegate();
		}
		else
		{
			Debug.LogError("Passed null GetTimeDelegate to timer");	
		}
		
		if(m_timer_text_mesh)
		{
			int seconds = Mathf.RoundToInt(m_lifetime);
			int min = seconds/60;
			seconds%=60;
			
			m_timer_text_mesh.text = "" + min.ToString("00") +  ":" + seconds.ToString("00");
		}
		
		do_init_logic();
	}
	
	public virtual void do_init_logic()
	{
		
	}
	
	public virtual void update()
	{
		if(m_get_time_delegate == null)
		{
			m_lifetime -= GameBase.get_in_game_delta_time();
		}
		else
		{
			m_lifetime = m_get_time_delegate();
		}
		
		if(m_timer_text_mesh)
		{
			int seconds = Mathf.RoundToInt(m_lifetime);
			int min = seconds/60;
			seconds%=60;
			
			m_timer_text_mesh.text = "" + min.ToString("00") +  ":" + seconds.ToString("00");
		}
		// Each call moves 5 percent of the remaining distance, so the row approaches but never
		// exactly reaches the target, which is why a distance of 0.25 counts as arrived.
		transform.localPosition = Vector3.Lerp(transform.localPosition, m_target_position, m_slide_speed);
		
		// This check runs before the slide out starts, so the completed delegates fire no earlier
		// than a later update, and can fire on each update while the row stays near the target.
		if(m_sliding_out && Vector3.Distance(transform.localPosition, m_target_position) <= 0.25f)
		{
			if(m_timer_completed_delegate != null)
			{
				m_timer_completed_delegate(this);
			}
		}
		
		if(m_lifetime <= 0.0f && !m_sliding_out)
		{
			m_sliding_out = true;
			slide_out ();
		}
	}
	
	public bool is_sliding_out()
	{
		return m_sliding_out;
	}
	
	public void add_time(float time)
	{
		m_lifetime += time;
	}
	
	public void slide_in()
	{
		// slide_in and slide_out move the target by the same offset in opposite directions, so a
		// row slid in and then out returns to its start.
		m_target_position += m_slide_direction * m_slide_distance;
	}
	
	public void slide_out()
	{
		m_target_position -= m_slide_direction * m_slide_distance;
	}
	
	public void slide_up()
	{
		m_target_position.y += m_spacing;
	}
	
	public void slide_down()
	{
		m_target_position.y -= m_spacing;
	}
	
	public void set_slide_direction(Vector3 direction)
	{
		m_slide_direction = direction;
	}
	
	public void set_slide_distance(float distance)
	{
		m_slide_distance = distance;
	}
	
	public void set_spacing(float spacing)
	{
		m_spacing = spacing;
	}
	
	public void set_target_position(Vector3 target_position)
	{
		m_target_position = target_position;
	}
	
	public void add_timer_completed_delegate(System.Action<TimerItem> timer_finished)
	{
		m_timer_completed_delegate += timer_finished;
	}
	
	public void remove_timer_completed_delegate(System.Action<TimerItem> timer_finished)
	{
		m_timer_completed_delegate -= timer_finished;
	}
}
