/*
 * Mission that counts ball bounces reported by PaplinkoManager, counting only every second report,
 * and ends itself once the count reaches the completion amount.
 */
using UnityEngine;


public class MissionBallBounce : MissionGimmickBase
{
	private bool m_first_ball_bounce;

	public override bool start_or_resume_mission(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		base.start_or_resume_mission(end_mission_callback, update_mission_callback, can_update_mission_delegate);
		// Returns false when there is no PaplinkoManager to register with, and the mission list
		// then moves on to the next mission.
		return init();
	}

	private bool init()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if(paplinko_manager)
		{
			paplinko_manager.register_ball_bounce_delegate(new GameBase.NoArgumentDelegate(update_mission));
			return true;
		}

		return false;
	}

	private void update_mission()
	{
		if(m_can_update_mission_delegate())
		{
			// Toggles on every allowed report, so reports 1 and 3 are counted and reports 2 and 4
			// are not; reports blocked by the can-update delegate do not toggle.
			m_first_ball_bounce = !m_first_ball_bounce;

			//we only want to track when the ball hits the bumper, since it hits it twice
			if(m_first_ball_bounce)
			{
				m_current_amount++;

				update_mission_callback();

				if(m_current_amount >= m_completion_amount)
				{
					// Unregistering before end_mission keeps later bounces from counting past
					// completion.
					remove_mission_callbacks();
					end_mission();
				}
			}
		}
	}

	private void remove_mission_callbacks()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if(paplinko_manager)
		{
			paplinko_manager.unregister_ball_bounce_delegate(new GameBase.NoArgumentDelegate(update_mission));
		}
	}

	public override void skip_mission()
	{
		remove_mission_callbacks();
	}
}
