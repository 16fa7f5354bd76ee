/*
 * Runs a serialized sequence of gimmick missions one at a time, tracking which one is current and
 * how many have been finished. The owner calls init to supply its callbacks, then start_mission.
 * The current mission is handed this list's own end_current_mission and update_mission, so index
 * advances and progress saves happen here before the owner's callbacks run. The index and
 * completion count are persisted under keys built from m_gimmick_list_id, next to the current
 * mission's own data, so each list needs a distinct id.
 */
using UnityEngine;

[System.Serializable]
public class GimmickMissionList 
{
	[SerializeField] private MissionGimmickBase[] m_gimmick_mission_list;
	[SerializeField] private int m_gimmick_list_id;	//set by the mission manager

	/// <summary>
	/// Index of the current mission; it can move past the end of the array, and only start_mission
	/// wraps it back to 0, and only when looping is on.
	/// </summary>
	private int m_gimmick_mission_index;

	[SerializeField] bool m_loop_mission_list = true; //should we loop the mission list?

	private int m_number_of_missions_completed;

	private GameBase.NoArgumentDelegate m_end_mission_callback;
	private GameBase.NoArgumentDelegate m_update_mission_callback;
	private GameBase.GetBoolDelegate m_can_update_mission_delegate;


	public void init(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		m_end_mission_callback = end_mission_callback;
		m_update_mission_callback = update_mission_callback;
		m_can_update_mission_delegate = can_update_mission_delegate;
	}

	public MissionGimmickBase get_current_mission()
	{
		return null;
	}

	public bool start_mission()
	{
		// Wrapping happens only at start time, so after the last mission ends the index stays past
		// the end until the next start. With looping off, that out-of-range index makes later
		// calls return false, empty strings or zeros.
		if(m_loop_mission_list && m_gimmick_mission_index >= m_gimmick_mission_list.Length)
			m_gimmick_mission_index = 0;

		if(MathHelper.within(m_gimmick_mission_index, 0, m_gimmick_mission_list.Length))
		{
			// The mission gets this list's end and update methods rather than the owner's
			// callbacks, while the can-update delegate is passed straight through.
			if(m_gimmick_mission_list[m_gimmick_mission_index].start_or_resume_mission(	new GameBase.NoArgumentDelegate(end_current_mission), 
																						new GameBase.NoArgumentDelegate(update_mission),
																						m_can_update_mission_delegate	))
				return true;
			else
			{
				// A mission that cannot start is passed over; the caller gets false and may call
				// start_mission again to try the next one.
				m_gimmick_mission_index++;
				return false;
			}
		}

		return false;
	}

	private void update_mission()
	{
		if(m_update_mission_callback != null)
			m_update_mission_callback();

		// The mission's progress is saved after every update, under the current scene number and
		// this list's id.
		m_gimmick_mission_list[m_gimmick_mission_index].save_instance_data(GameBase.get_scene_number_static(), m_gimmick_list_id);
	}

	public void skip_current_mission()
	{
		//unregister from events that trigger mission progress so we don't prematurely end mission
		if(MathHelper.within(m_gimmick_mission_index, 0, m_gimmick_mission_list.Length)
			&& m_gimmick_mission_list[m_gimmick_mission_index])
		{
			m_gimmick_mission_list[m_gimmick_mission_index].skip_mission();
		}

		// Without looping the index stays put, so the skipped mission is the one start_mission
		// tries again; skipping never adds to the completed count.
		if(m_loop_mission_list)
			m_gimmick_mission_index++;
	}

	public void end_current_mission()
	{
		//update gimmick mission index so next mission will play
		m_gimmick_mission_index++;
		// Counts completions across loops, so with looping on it can exceed the list length.
		m_number_of_missions_completed++;

		//callback to start gimmick mission in the mission system
		if(m_end_mission_callback != null)
			m_end_mission_callback();
	}

	public string get_mission_description()
	{
		// The second test uses Unity's object truth check, which is false for a null or destroyed
		// mission.
		if(MathHelper.within(m_gimmick_mission_index, 0, m_gimmick_mission_list.Length)
			&& m_gimmick_mission_list[m_gimmick_mission_index])
		{
			return m_gimmick_mission_list[m_gimmick_mission_index].get_mission_description();
		}	

		return string.Empty;
	}

	public void get_current_mission_values(	out float amount,
										   	out float display_completion_amount,
					  						out float completion_amount)
	{
		// An out-of-range index or a missing mission reports all three values as 0.
		if(MathHelper.within(m_gimmick_mission_index, 0, m_gimmick_mission_list.Length)
			&& m_gimmick_mission_list[m_gimmick_mission_index])
		{
			m_gimmick_mission_list[m_gimmick_mission_index].get_current_mission_values(	out amount,
																						out display_completion_amount,
																						out completion_amount	);
		}
		else
			amount = display_completion_amount = completion_amount = 0f;
	}

	public int get_times_completed()
	{
		return m_number_of_missions_completed;
	}

	public void save_instance_data(int scene)
	{
		// With list id 3 the keys are GML_3::idx and GML_3::times.
		SaveSystem.SetInt("GML_" + m_gimmick_list_id + "::idx", m_gimmick_mission_index);
		SaveSystem.SetInt("GML_" + m_gimmick_list_id + "::times", m_number_of_missions_completed);

		if(MathHelper.within(m_gimmick_mission_index, 0, m_gimmick_mission_list.Length)
			&& m_gimmick_mission_list[m_gimmick_mission_index])
		{
			// The mission's data is saved here with scene 0, the same scene value
			// load_instance_data uses.
			m_gimmick_mission_list[m_gimmick_mission_index].save_instance_data(0, m_gimmick_list_id);
		}
	}

	public void load_instance_data(int scene)
	{
		// The current field values are the defaults, so a missing key leaves the index and the
		// count unchanged.
		m_gimmick_mission_index = SaveSystem.GetInt("GML_" + m_gimmick_list_id + "::idx", m_gimmick_mission_index);
		m_number_of_missions_completed = SaveSystem.GetInt("GML_" + m_gimmick_list_id + "::times", m_number_of_missions_completed);

		if(MathHelper.within(m_gimmick_mission_index, 0, m_gimmick_mission_list.Length)
			&& m_gimmick_mission_list[m_gimmick_mission_index])
		{
			m_gimmick_mission_list[m_gimmick_mission_index].load_instance_data(0, m_gimmick_list_id);
		}
	}
}
