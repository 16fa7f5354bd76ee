/*
 * Runs one mission whose progress comes from game events rather than from the owning mission
 * system. start_or_resume_mission stores three callbacks from the owner and builds the display
 * string; a subclass then registers a handler with PaplinkoManager. Each reported event is counted
 * only when the owner's can-update predicate allows it, and each change is reported through the
 * update callback. When the count reaches m_completion_amount, the subclass unregisters its
 * handler and calls end_mission, which resets progress and fires the end callback. Progress is
 * saved per list id and mission id, and only when the mission id is above -1.
 */
using UnityEngine;

public abstract class MissionGimmickBase : MonoBehaviour
{
	#region Serialized Values
	[SerializeField]
	protected int m_gimmick_mission_id = - 1;
	[SerializeField]
	protected string m_mission_description = string.Empty;
	[SerializeField]
	protected int m_completion_amount = 1;
	#endregion

	#region Private and Protected Variables
	protected int m_display_completion_amount = 0;
	protected int m_current_amount = 0;
	private int m_times_completed = 0;
	protected string m_current_mission_string = string.Empty;

	private GameBase.NoArgumentDelegate m_end_mission_callback;
	private GameBase.NoArgumentDelegate m_update_mission_callback;
	/// <summary>
	/// Subclasses check this before counting an event, so events that arrive while the owner is
	/// pausing updates are dropped, not counted.
	/// </summary>
	protected GameBase.GetBoolDelegate m_can_update_mission_delegate;
	#endregion

	#region Public and Protected Methods
	/// <summary>
	/// The base version only stores the callbacks and builds the string, and it returns false. The
	/// overrides return true only when their handler was registered with PaplinkoManager.
	/// </summary>
	public virtual bool start_or_resume_mission(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		m_end_mission_callback = end_mission_callback;
		m_update_mission_callback = update_mission_callback;
		m_can_update_mission_delegate = can_update_mission_delegate;
		// Example: a description of "Bounce \total times" with a completion amount of 3 becomes
		// "Bounce 3 times". The string is built once here, so a later change to the completion
		// amount is not reflected until the next start.
		m_current_mission_string = m_mission_description.Replace("\\total", m_completion_amount.ToString());
		return false;
	}

	protected void reset_mission()
	{
		m_current_amount = 0;
	}

	protected void update_mission_callback()
	{
		if (null != m_update_mission_callback)
		{
			m_update_mission_callback.Invoke();
		}
	}

	/// <summary>
	/// Progress is zeroed before the owner's end callback runs, so if the owner starts this mission
	/// again from that callback, it begins at 0.
	/// </summary>
	protected void end_mission()
	{
		++m_times_completed;
		reset_mission();
		if (null != m_end_mission_callback)
		{
			m_end_mission_callback.Invoke();
		}
	}	
	
	public string get_mission_description()
	{
		return m_current_mission_string;
	}

	public int get_mission_identifier()
	{
		return m_gimmick_mission_id;
	}

	public void get_current_mission_values(out float amount, out float display_completion_amount, out float completion_amount)
	{
		amount = m_current_amount;
		display_completion_amount = m_display_completion_amount;
		completion_amount = m_completion_amount;
	}
	
	public abstract void skip_mission();

	public void save_instance_data(int scene, int gimmick_list_id)
	{
		if (m_gimmick_mission_id > -1)
		{
			// Example key for list 2 and mission 7: "MGM::lst_2:msn_7:curr". The scene argument is
			// not part of the key.
			SaveSystem.SetInt("MGM::lst_" + gimmick_list_id + ":msn_" + m_gimmick_mission_id + ":curr", m_current_amount);
		}
	}
	
	public void load_instance_data(int scene, int gimmick_list_id)
	{
		if (m_gimmick_mission_id > -1)
		{
			// The current amount is passed as the default, so a missing key leaves the in-memory
			// progress unchanged.
			m_current_amount = SaveSystem.GetInt("MGM::lst_" + gimmick_list_id + ":msn_" + m_gimmick_mission_id + ":curr", m_current_amount);
		}
	}
	#endregion
}

public class MissionHitWall : MissionGimmickBase
{
	public override bool start_or_resume_mission(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		base.start_or_resume_mission(end_mission_callback, update_mission_callback, can_update_mission_delegate);
		return init();
	}

	private bool init()
	{
		PaplinkoManager pm = PaplinkoManager.get_instance();
		if (null != pm)
		{
			pm.register_ball_wall_bounce_delegate(update_mission);
			return true;
		}
		return false;
	}

	private void update_mission()
	{
		// Each allowed bounce adds one. With a completion amount of 3, the third counted bounce
		// brings the count to 3, which meets the target and ends the mission.
		if (m_can_update_mission_delegate.Invoke())
		{
			m_current_amount++;
			update_mission_callback();
			if (m_current_amount >= m_completion_amount)
			{
				// The handler is unregistered before end_mission so that it does not stay attached
				// to the manager; starting the mission again registers it anew.
				remove_mission_callbacks();
				end_mission();
			}
		}
	}

	private void remove_mission_callbacks()
	{
		PaplinkoManager pm = PaplinkoManager.get_instance();
		if (null != pm)
		{
			pm.unregister_ball_wall_bounce_delegate(update_mission);
		}
	}
	
	/// <summary>
	/// Skipping only detaches the handler. It does not call end_mission, so no completion is
	/// counted and the end callback is not fired.
	/// </summary>
	public override void skip_mission ()
	{
		remove_mission_callbacks();
	}
}

public class MissionSpecialPegWithOneBall : MissionGimmickBase
{
	public override bool start_or_resume_mission(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		base.start_or_resume_mission(end_mission_callback, update_mission_callback, can_update_mission_delegate);
		return init();
	}
	
	private bool init()
	{
		PaplinkoManager pm = PaplinkoManager.get_instance();
		if (null != pm)
		{
			pm.register_special_peggles_hit_with_one_ball_delegate(update_mission);
			return true;
		}
		return false;
	}

	private void update_mission(int number_hit)
	{
		if (m_can_update_mission_delegate.Invoke())
		{
			// The reported count is assigned rather than added, so progress follows the value the
			// manager passes with each report.
			m_current_amount = number_hit;
			update_mission_callback();
			if (m_current_amount >= m_completion_amount)
			{
				remove_mission_callbacks();
				end_mission();
			}
		}
	}
	
	private void remove_mission_callbacks()
	{
		PaplinkoManager pm = PaplinkoManager.get_instance();
		if (null != pm)
		{
			pm.unregister_special_peggles_hit_with_one_ball_delegate(update_mission);
		}
	}
	
	public override void skip_mission ()
	{
		remove_mission_callbacks();
	}
}
