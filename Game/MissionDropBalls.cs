/*
 * Mission that counts ball drops, ball shots or both from PaplinkoManager, chosen by two
 * serialized flags, and ends once the count reaches the completion amount. Each event is gated by
 * the can-update delegate from the base class and reported through update_mission_callback.
 */
using UnityEngine;

public class MissionDropBalls : MissionGimmickBase 
{
	/// <summary>
	/// With both flags on, every drop and every shot each add one to the count.
	/// </summary>
	[SerializeField] private bool m_count_shoots_for_mission = false;
	[SerializeField] private bool m_count_drops_for_mission = true;

	public override bool start_or_resume_mission(GameBase.NoArgumentDelegate end_mission_callback, GameBase.NoArgumentDelegate update_mission_callback, GameBase.GetBoolDelegate can_update_mission_delegate)
	{
		base.start_or_resume_mission(end_mission_callback, update_mission_callback, can_update_mission_delegate);
		// Returns false only when there is no PaplinkoManager; with both flags off it still
		// returns true.
		return init_mission_callbacks();
	}

	public override void skip_mission()
	{
		remove_mission_callbacks();
	}

	private bool init_mission_callbacks()
	{	
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if(paplinko_manager )
		{
			if(m_count_drops_for_mission)
				paplinko_manager.register_ball_dropped_delegate(new GameBase.NoArgumentDelegate(update_mission));

			if(m_count_shoots_for_mission)
				paplinko_manager.register_ball_shot_delegate(new GameBase.NoArgumentDelegate(update_mission));

			return true;
		}

		return false;
	}

	private void remove_mission_callbacks()
	{	
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if(paplinko_manager )
		{
			// Unregistration follows the same flags as registration. Changing the flags while a
			// mission runs would leave a delegate registered, or try to remove one that was never
			// added.
			if(m_count_drops_for_mission)
				paplinko_manager.unregister_ball_dropped_delegate(new GameBase.NoArgumentDelegate(update_mission));

			if(m_count_shoots_for_mission)
				paplinko_manager.unregister_ball_shot_delegate(new GameBase.NoArgumentDelegate(update_mission));
		}
	}
	
	private void update_mission()
	{
		if(m_can_update_mission_delegate())
		{
			m_current_amount++;
			update_mission_callback();

			if(m_current_amount >= m_completion_amount)
			{
				// Callbacks are removed before end_mission, so no further event counts once the
				// goal is met.
				remove_mission_callbacks();
				
				end_mission();
			}
		}
	}
}
