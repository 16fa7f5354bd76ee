/*
 * Mission that swaps a random existing peg for the serialized mission peg prefab, counts hits on
 * it, and ends when that peg is destroyed. The completion amount is the placed peg's hits until
 * destruction, so each hit moves progress one step toward it.
 */
using UnityEngine;

public class MissionDestroySpecificPeg : MissionGimmickBase 
{
	[SerializeField] private PeggleBase m_mission_peg_prefab;
	private PeggleBase m_peggle_instance;

	public override bool start_or_resume_mission(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		// init_mission runs before the base call and reset_mission runs after it. Its result is
		// returned, but the base call and the reset still run when it fails.
		bool initialised = init_mission();
		base.start_or_resume_mission(end_mission_callback, update_mission_callback, can_update_mission_delegate);
		reset_mission();
		return initialised;
	}

	private bool init_mission()
	{
		PeggleManager peggle_manager = PeggleManager.get_instance();
		if(peggle_manager && m_mission_peg_prefab)
		{
			m_peggle_instance = peggle_manager.replace_random_existing_peg(m_mission_peg_prefab, new GameBase.NoArgumentDelegate(mission_peg_destroyed));
			if(m_peggle_instance == null)
				return false;

			m_peggle_instance.register_peggle_hit_callback(new GameBase.NoArgumentDelegate(mission_peg_hit));
			// The goal comes from the placed peg; for example, a peg needing 3 hits gives a
			// completion amount of 3.
			m_completion_amount = m_peggle_instance.get_hits_until_destruction();

			return m_peggle_instance != null;
		}

		return false;
	}
	
	private void mission_peg_hit()
	{
		m_current_amount++;
		update_mission_callback();
	}

	private void mission_peg_destroyed()
	{
		update_mission_callback();
		// Destruction ends the mission whatever m_current_amount has reached.
		end_mission();
	}

	public override void skip_mission()
	{
		PeggleManager peggle_manager = PeggleManager.get_instance();
		if(peggle_manager)
		{
			peggle_manager.return_peg_to_peggle_base(m_peggle_instance);
		}
	}
}
