/*
 * Picks an A/B-test starting mission level and binds eight mission descriptions to game event
 * sources. init sets m_level_missions_start from the saved test group, runs base.init, then gives
 * each sorted description a setup delegate chosen by its index. Each setup delegate subscribes an
 * update handler to a game singleton and adds a finish handler to
 * m_skipped_mission_behavior_delegate, or logs and calls skip_mission(true) when the singleton is
 * missing. Update handlers report progress, call the finish handler when the mission is reported
 * complete, then save the description's data keyed by scene number. Finish handlers remove
 * themselves from the skip delegate and unsubscribe, so completion and skipping end a mission the
 * same way.
 */
using UnityEngine;

public class MissionSystemPaplinko : MissionSystemBase
{
	// These are the starting levels of missions for A/B test.
	// The structure for these missions is a little weird.
	[SerializeField] private int m_level_missions_start_a1	= 5;
	/// <summary>
	/// Read only by init, which copies one of these three values into m_level_missions_start for
	/// groups A1, A2 or B; any other group keeps the inherited start level.
	/// </summary>
	[SerializeField] private int m_level_missions_start_a2	= 4;
	[SerializeField] private int m_level_missions_start_b	= 1;

	/// <summary>
	/// Casts the shared base singleton with as, so it returns null when no instance exists or the
	/// instance is a different MissionSystemBase subclass.
	/// </summary>
	public static new MissionSystemPaplinko get_instance_paplinko()
	{
		return MissionSystemBase.get_instance() as MissionSystemPaplinko;
	}

	public override void init()
	{
		// Check A/B test to see if we change the starting level.
		string mission_test_group = SaveSystem.GetString("ABTest::Missions", string.Empty);
		// SaveSystem returns an empty string when no group was stored, so an unassigned player
		// matches none of these case-sensitive comparisons.
		if (mission_test_group.Equals("A1"))
		{
			m_level_missions_start = m_level_missions_start_a1;
		}
		else if (mission_test_group.Equals(("A2")))
		{
			m_level_missions_start = m_level_missions_start_a2;
		}
		else if (mission_test_group.Equals("B"))
		{
			m_level_missions_start = m_level_missions_start_b;
		}

		// Runs only after the start level is overwritten, so anything base.init reads from
		// m_level_missions_start gets the A/B value; the wiring below reads
		// m_mission_descriptions_sorted after this call.
		base.init();

		// Setting up the mission system delegates
		if (m_mission_descriptions_sorted[0] != null)
			m_mission_descriptions_sorted[0].set_up_mission_callbacks_delegate = init_ball_score_mission;
		else
			Debug.LogWarning("Coin mission description not hooked up");
		// The index fixes the handler: 0 ball score, 1 ball hit, 2 coin, 3 multiplier, 4 peg, 5
		// prize, 6 points, 7 score. The update handlers read the same fixed indices, so reordering
		// the descriptions means changing both places.
		if (m_mission_descriptions_sorted[1] != null)
			m_mission_descriptions_sorted[1].set_up_mission_callbacks_delegate = init_ball_hit_mission;
		else
			Debug.LogWarning("Coin mission description not hooked up");
		if (m_mission_descriptions_sorted[2] != null)
			m_mission_descriptions_sorted[2].set_up_mission_callbacks_delegate = init_coin_mission;
		else
			Debug.LogWarning("Multiplier mission description not hooked up");
		if (m_mission_descriptions_sorted[3] != null)
			m_mission_descriptions_sorted[3].set_up_mission_callbacks_delegate = init_multiplier_mission;
		else
			Debug.LogWarning("Ball_Score mission description not hooked up");
		if (m_mission_descriptions_sorted[4] != null)
			m_mission_descriptions_sorted[4].set_up_mission_callbacks_delegate = init_peg_mission;
		else
			Debug.LogWarning("Peg mission description not hooked up");
		if (m_mission_descriptions_sorted[5] != null)
			m_mission_descriptions_sorted[5].set_up_mission_callbacks_delegate = init_prize_mission;
		else
			Debug.LogWarning("Prize mission description not hooked up");
		if (m_mission_descriptions_sorted[6] != null)
			m_mission_descriptions_sorted[6].set_up_mission_callbacks_delegate = init_points_mission;
		else
			Debug.LogWarning("Point mission description not hooked up");
		if (m_mission_descriptions_sorted[7] != null)
			m_mission_descriptions_sorted[7].set_up_mission_callbacks_delegate = init_score_mission;
		else
			Debug.LogWarning("Score mission description not hooked up");
	}

	// ball score mission callbacks

	private void init_ball_score_mission()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.register_score_gained_delegate(update_ball_score_mission);
			// Adding the finish handler here lets a skipped mission drop its event subscription;
			// the finish handler removes itself again.
			m_skipped_mission_behavior_delegate += finish_ball_score_mission;
		}
		else
		{
			Debug.LogError("init_ball_mission(): couldn't find game_paplinko, skipping mission");
			skip_mission(true);
		}
	}

	private void update_ball_score_mission(float new_value)
	{
		MissionDescription mission = m_mission_descriptions_sorted[0];
		if (mission != null)
		{
			// Each score gain goes to set_update_mission as it is, while update_points_mission
			// hands the same value to increment_update_mission, so this mission judges each gain
			// by itself rather than their sum.
			if (set_update_mission(mission, new_value))
			{
				finish_ball_score_mission();
			}

			// Saved after every update, including the one that completed the mission.
			mission.save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_ball_score_mission()
	{
		// Removing a handler that is not in a C# delegate does nothing, so this method is harmless
		// whether it is reached from an update, from the skip delegate, or both.
		m_skipped_mission_behavior_delegate -= finish_ball_score_mission;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.unregister_score_gained_delegate(update_ball_score_mission);
		}
	}

	// ball hit mission callbacks

	private void init_ball_hit_mission()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if (paplinko_manager != null)
		{
			// The manager reports a count per ball, which goes to set_update_mission as it is,
			// like the ball score mission.
			paplinko_manager.register_peggles_hit_with_one_ball_delegate(update_ball_hit_mission);
			m_skipped_mission_behavior_delegate += finish_ball_hit_mission;
		}
		else
		{
			Debug.LogError("init_ball_hit_mission(): couldn't find paplinko_manager, skipping mission");
			skip_mission(true);
		}
	}

	private void update_ball_hit_mission(int new_value)
	{
		MissionDescription mission = m_mission_descriptions_sorted[1];
		if (mission != null)
		{
			if (set_update_mission(mission, new_value))
			{
				finish_ball_hit_mission();
			}
			
			mission.save_instance_data(GameBase.get_scene_number_static());
		}
	}

	private void finish_ball_hit_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_ball_hit_mission;
		
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if (paplinko_manager != null)
		{
			paplinko_manager.unregister_peggles_hit_with_one_ball_delegate(update_ball_hit_mission);
		}
	}

	// coin mission callbacks

	private void init_coin_mission()
	{
		Player player = Player.get_instance();
		if (player != null)
		{
			// The callback receives an amount and a flag; only flagged gains move this mission.
			player.register_bonus_currency_gained_callback(update_coin_mission);
			m_skipped_mission_behavior_delegate += finish_coin_mission;
		}
		else
		{
			Debug.LogError("init_coin_mission(): couldn't find player, skipping mission");
			skip_mission(true);
		}
	}

	private void update_coin_mission(int amount_gained, bool counts_for_mission)
	{
		// Unflagged gains are ignored entirely, including the save.
		if (counts_for_mission)
		{
			// Each counted gain is added, so gains of 5 and 10 raise progress by 15.
			if (increment_update_mission(m_mission_descriptions_sorted[2], amount_gained))
			{
				finish_coin_mission();
			}
			
			m_mission_descriptions_sorted[2].save_instance_data(GameBase.get_scene_number_static());
		}
	}

	private void finish_coin_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_coin_mission;
		
		Player player = Player.get_instance();
		if (player != null)
		{
			player.unregister_bonus_currency_gained_callback(update_coin_mission);
		}
	}

	// multiplier mission callbacks

	private void init_multiplier_mission()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			MissionDescription mission = m_mission_descriptions_sorted[3];
			// Starts only while the current multiplier is below the target; a multiplier already
			// at or above it skips the mission at once.
			if (game_paplinko.get_current_score_multiplier() < mission.current_completion_amount)
			{
				game_paplinko.register_multiplier_changed_delegate(update_multiplier_mission);
				game_paplinko.register_miss_collected_delegate(update_multiplier_mission_with_miss);
				m_skipped_mission_behavior_delegate += finish_multiplier_mission;
				
				// Progress is counted as multiplier minus one: at x1 with a target of 3,
				// current_amount becomes 0.
				mission.current_amount = game_paplinko.get_current_score_multiplier() - 1.0f;
				// Copied before the decrement, so the shown goal stays at the full multiplier
				// while the internal target drops by one, from 3 to 2 in the example above.
				mission.current_display_completion_amount = mission.current_completion_amount;
				
				// in the case the mission requires 1 multiplier we want it to start at 1 but have 
				// the total possible amount count as 0 (where would x0.0 equal x1.0 so it needs
				// to be lower than 1 mission is completed here and this starts the process
				// towards that.
				mission.current_completion_amount--;		
				
				// Notifies listeners after the adjusted amounts are set, so they never see the
				// unadjusted target.
				call_mission_updated_delegate();
			}
			else
			{
				skip_mission(true);
			}
		}
		else
		{
			Debug.LogError("init_multiplier_mission(): couldn't find game_paplinko, skipping mission");
			skip_mission(true);
		}
	}

	private void update_multiplier_mission(float new_value)
	{
		MissionDescription mission = m_mission_descriptions_sorted[3];
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			// new_value is ignored and the multiplier is reread, so the miss path, which passes 0,
			// reports the same figure as a real change.
			float display_value = game_paplinko.get_current_score_multiplier();
			
			// Subtracts the same one as init: at x3 against a stored target of 2, the value 2
			// reaches the target.
			if (set_update_mission(mission, display_value - 1.0f))
			{
				finish_multiplier_mission();
			}
			
			mission.save_instance_data(GameBase.get_scene_number_static());	
		}
	}

	private void update_multiplier_mission_with_miss(int type, bool in_high_score_mode)
	{
		// Only miss type 1 refreshes this mission; type 0 is handled by the score mission.
		if (type == 1)
		{
			update_multiplier_mission(0.0f);
		}
	}

	private void finish_multiplier_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_multiplier_mission;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.unregister_multiplier_changed_delegate(update_multiplier_mission);
			game_paplinko.unregister_miss_collected_delegate(update_multiplier_mission_with_miss);
		}
	}

	// peg mission callbacks

	private void init_peg_mission()
	{
		PeggleManager peggle_manager = PeggleManager.get_instance();
		if (peggle_manager != null)
		{
			// Each hit notification carries no value; progress moves in fixed steps in
			// update_peg_mission.
			peggle_manager.register_peggle_hit_delegate(update_peg_mission);
			m_skipped_mission_behavior_delegate += finish_peg_mission;
		}
		else
		{
			Debug.LogError("init_peg_mission(): couldn't find peggle_manager, skipping mission");
			skip_mission(true);
		}
	}

	private void update_peg_mission()
	{	
		// Adds exactly one per hit, so a target of 20 is reached on the twentieth notification.
		if (increment_update_mission(m_mission_descriptions_sorted[4], 1.0f))
		{
			finish_peg_mission();
		}
		if (m_mission_descriptions_sorted[4] != null)
		{
			m_mission_descriptions_sorted[4].save_instance_data(GameBase.get_scene_number_static());
		}
	}

	private void finish_peg_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_peg_mission;

		PeggleManager peggle_manager = PeggleManager.get_instance();
		if (peggle_manager != null)
		{
			peggle_manager.unregister_peggle_hit_delegate(update_peg_mission);
		}
	}

	// prize mission callbacks
	
	private void init_prize_mission()
	{
		CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
		if (collection_set_manager != null)
		{
			// Prize progress has two sources: prize changes and puzzle progress, both routed to
			// the same handler.
			collection_set_manager.register_prize_changed_delegate(update_prize_mission);
			m_skipped_mission_behavior_delegate += finish_prize_mission;

			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			// A missing puzzle manager does not skip the mission, unlike a missing collection set
			// manager; prizes then come from one source only.
			if (puzzle_manager != null)
			{
				puzzle_manager.register_delegate_puzzle_progress_changed(update_prize_mission);
			}
		}
		else
		{
			Debug.LogError("init_prize_mission(): couldn't find collection_set_manager, skipping mission");
			skip_mission(true);
		}
	}
	
	private void update_prize_mission()
	{	
		// Each event from either source adds one.
		if (increment_update_mission(m_mission_descriptions_sorted[5], 1.0f))
		{
			finish_prize_mission();
		}
		if (m_mission_descriptions_sorted[5] != null)
		{
			m_mission_descriptions_sorted[5].save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_prize_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_prize_mission;
		
		CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
		if (collection_set_manager != null)
		{
			collection_set_manager.unregister_prize_changed_delegate(update_prize_mission);
		}

		// Checked apart from the collection manager, so each subscription is removed regardless of
		// which manager still exists.
		PuzzleManager puzzle_manager = PuzzleManager.get_instance();
		if (puzzle_manager != null)
		{
			puzzle_manager.unregister_delegate_puzzle_progress_changed(update_prize_mission);
		}
	}

	// point mission callbacks

	private void init_points_mission()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.register_score_gained_delegate(update_points_mission);
			m_skipped_mission_behavior_delegate += finish_points_mission;
		}
		else
		{
			Debug.LogError("init_points_mission(): couldn't find game_paplinko, skipping mission");
			skip_mission(true);
		}
	}

	private void update_points_mission(float value_added)
	{
		// Gains are summed: 100 then 250 gives progress of 350.
		if (increment_update_mission(m_mission_descriptions_sorted[6], value_added))
		{
			finish_points_mission();
		}
		
		if (m_mission_descriptions_sorted[6] != null)
		{
			m_mission_descriptions_sorted[6].save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_points_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_points_mission;
		
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.unregister_score_gained_delegate(update_points_mission);
		}
	}
	
	// score mission callbacks
	
	private void init_score_mission()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			MissionDescription mission = m_mission_descriptions_sorted[7];
			// Starts only while the current score is below the target; a score already at or above
			// it skips the mission.
			if (game_paplinko.get_current_score() < mission.current_completion_amount)
			{
				game_paplinko.register_score_gained_delegate(update_score_mission);
				game_paplinko.register_miss_collected_delegate(update_score_mission_with_miss);
				m_skipped_mission_behavior_delegate += finish_score_mission;
				
				// Seeds progress with the score gained before the mission began, so earlier points
				// count.
				mission.current_amount = game_paplinko.get_current_score();					
				
				call_mission_updated_delegate();
			}
			else
			{
				skip_mission(true);
			}
		}
		else
		{
			Debug.LogError("init_score_mission(): couldn't find game_paplinko, skipping mission");
			skip_mission(true);
		}
	}
	
	private void update_score_mission(float score_added)
	{	
		MissionDescription mission = m_mission_descriptions_sorted[7];
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			// score_added is ignored and the total score is reread, so the miss path, which passes
			// 0, gives the same result as a score gain.
			int display_value = game_paplinko.get_current_score();
			
			if (mission != null)
			{
				// Passes the total score as a whole: a total of 1200 against a target of 1000
				// completes the mission.
				if (set_update_mission(mission, display_value))
				{
					finish_score_mission();
				}

				mission.save_instance_data(GameBase.get_scene_number_static());
			}
		}
	}

	private void update_score_mission_with_miss(int type, bool in_high_score_mode)
	{
		// Only miss type 0 refreshes this mission; type 1 belongs to the multiplier mission.
		if (type == 0)
		{
			update_score_mission(0.0f);
		}
	}

	private void finish_score_mission()
	{
		// Drops both subscriptions made in init_score_mission, so neither score gains nor misses
		// update a finished mission.
		m_skipped_mission_behavior_delegate -= finish_score_mission;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			game_paplinko.unregister_score_gained_delegate(update_score_mission);
			game_paplinko.unregister_miss_collected_delegate(update_score_mission_with_miss);
		}
	}
}
