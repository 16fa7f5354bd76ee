/*
 * Runs one game mode on top of GameBase. It tracks a score and a score multiplier, a launch
 * allowance that refills over time, timed item and puzzle-piece spawns, and "miss" items that cut
 * the score or multiplier. init wires the spawner, UI manager and player callbacks, and post_init
 * finds the miss prefabs. The per-frame update then counts down the timers and calls
 * spawn_random_item. Score changes go through add_to_score and add_to_score_multiplier, which save
 * at once, raise events and start display coroutines that ease the shown numbers toward the real
 * ones. load_instance_data must run before save_instance_data writes anything, because saving is
 * gated on m_has_loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GamePaplinko : GameBase
{
	/// <summary>
	/// Upper bound for m_current_spawnable_consumables; init starts at this value and update
	/// regenerates up to it but never past it.
	/// </summary>
	[SerializeField] private int m_max_spawnable_consumables = 4;
	/// <summary>
	/// Delay from the most recent launch to the first regenerated launch; every launch restarts the
	/// countdown from this value.
	/// </summary>
	[SerializeField] private float m_spawn_regen_start_time = 2f;
	/// <summary>
	/// Interval between later regenerations, added to the leftover timer so any overshoot below
	/// zero carries into the next interval.
	/// </summary>
	[SerializeField] private float m_spawn_regen_delta_time = 0.75f;

	/// <summary>
	/// Seconds between calls to spawn_random_item, counted down only while the spawner reports it
	/// can spawn anything.
	/// </summary>
	[SerializeField] private float m_time_between_item_spawns = 60f;
	/// <summary>
	/// Seconds between puzzle-piece rolls, counted down only while no piece is chosen.
	/// </summary>
	[SerializeField] private float m_time_between_puzzle_spawns = 300f;

	/// <summary>
	/// Percent out of 100: when the puzzle timer expires, Random.Range(0, 100) gives 0 to 99, so
	/// with 15 the rolls 0 to 14 choose a piece.
	/// </summary>
	[SerializeField] private int m_puzzle_spawn_chance = 15;
	/// <summary>
	/// These three are weights, not percentages; spawn_random_item rolls over their sum, so with
	/// 20, 20 and 60 the currency band is 0 to 59, bonus 60 to 79 and prize 80 to 99.
	/// </summary>
	[SerializeField] private int m_prize_spawn_chance = 20;
	[SerializeField] private int m_bonus_spawn_chance = 20;
	[SerializeField] private int m_currency_spawn_chance = 60;
	/// <summary>
	/// A miss item is spawned only while m_current_miss_count is below this value.
	/// </summary>
	[SerializeField] private int m_max_miss_spawns = 1;
	/// <summary>
	/// Decremented each time the field becomes empty; the help image shows while the result is zero
	/// or more, so a value of 5 shows it five times.
	/// </summary>
	[SerializeField] private int m_times_to_show_help = 5;
	/// <summary>
	/// A chosen puzzle piece spawns only once the spawner's total spawn count is greater than this
	/// value.
	/// </summary>
	[SerializeField] private int m_spawns_before_puzzle_piece = 10;
	/// <summary>
	/// Copied into m_remaining_miss_cooldown whenever a miss is collected or destroyed; no new miss
	/// spawns until that countdown reaches zero.
	/// </summary>
	[SerializeField] private float m_miss_cooldown;

	/// <summary>
	/// Regeneration countdown in in-game seconds; it is reset to m_spawn_regen_start_time on each
	/// launch and only runs while below the maximum and not paused.
	/// </summary>
	private float m_spawn_regen_time;

	/// <summary>
	/// The current variable for adding to and subtracting from.
	/// </summary>
	private float m_current_score;

	/// <summary>
	/// The highest score reached.
	/// </summary>
	private float m_high_score;

	/// <summary>
	/// Set by add_to_score on a new high score, and consumed by change_score to show the high-score
	/// popup once the display animation finishes.
	/// </summary>
	private bool m_popup_high_score;
	/// <summary>
	/// Blocks a repeat popup until miss_collected clears it.
	/// </summary>
	private bool m_high_score_popped_up;

	/// <summary>
	/// Current multiplier applied by get_multiplied_score; the highest value reached is kept in
	/// m_high_multiplier.
	/// </summary>
	private float m_current_score_multiplier = 1f;
	private float m_high_multiplier = 1f;
	/// <summary>
	/// Floor that reset_multiplier will not drop below.
	/// </summary>
	private float m_minimum_score_multiplier = 1f;

	/// <summary>
	/// Floor that reset_score will not drop below.
	/// </summary>
	private float m_minimum_score;
	/// <summary>
	/// Extra factor in get_multiplied_score, kept apart from the main multiplier so misses and
	/// resets do not touch it.
	/// </summary>
	private float m_bonus_score_multiplier = 1f;

	/// <summary>
	/// Countdown to the next spawn_random_item call, restored from save under the "GP:next_pzl"
	/// key.
	/// </summary>
	private float m_time_to_next_item_spawn;
	/// <summary>
	/// Countdown to the next puzzle-piece roll.
	/// </summary>
	private float m_time_to_next_puzzle_spawn;

	/// <summary>
	/// Launches currently available; can_spawn_consumable and get_spawnable_consumables read it.
	/// </summary>
	private int m_current_spawnable_consumables;
	/// <summary>
	/// Gate counters: each is set to -1 when used and incremented on each spawn_random_item call
	/// past the initial spawns. They must exceed zero again, which takes two calls, so at least one
	/// other spawn falls between two misses or two queued items.
	/// </summary>
	private int m_can_spawn_miss = 1;
	private int m_can_spawn_next_item = 1;
	/// <summary>
	/// Misses currently in play; post_init seeds it from the spawner, a spawned miss raises it, and
	/// a collected or destroyed miss lowers it.
	/// </summary>
	private int m_current_miss_count;
	/// <summary>
	/// Miss prefab that resets the score, found in post_init from the bonus items.
	/// </summary>
	private ItemBase m_miss_score_prefab;
	/// <summary>
	/// Miss prefab that resets the multiplier; it is only offered when the multiplier is above 1.
	/// </summary>
	private ItemBase m_miss_multiplier_prefab;

	/// <summary>
	/// When false, launches neither use up nor are limited by the regenerating allowance.
	/// </summary>
	private bool m_is_using_current_spawnable_consumables = true;

	/// <summary>
	/// Counts of resets, saved with the game, that back has_score_reset and has_multiplier_reset.
	/// </summary>
	private int m_times_score_reset;
	private int m_times_mult_reset;

	/// <summary>
	/// FIFO of item descriptions spawned ahead of random items, one per allowed spawn, each with
	/// the special effect.
	/// </summary>
	private Queue<ItemBase.ItemDescription> m_next_item_to_spawn_list = new Queue<ItemBase.ItemDescription>(4);
	/// <summary>
	/// Static, so it lasts across instances; init clears it and set_game_started sets it.
	/// </summary>
	private static bool s_game_started = false;

	[SerializeField]
	private float m_score_to_keep_after_a_miss = 0.5f;

	/// <summary>
	/// When to stop changing the score.
	/// </summary>
	private float m_score_target_val = -1f;

	/// <summary>
	/// How much to change the score per update.
	/// </summary>
	[SerializeField] private float m_change_score_delta_value = 0.05f;
	/// <summary>
	/// Animated score shown in the UI, moved toward m_score_target_val by change_score.
	/// </summary>
	private float m_display_score;
	/// <summary>
	/// True while a change_score coroutine runs, so that only one animates at a time.
	/// </summary>
	private bool m_changing_score;

	/// <summary>
	/// When to stop changing the multiplier.
	/// </summary>
	private float m_multiplier_target_val = -1f;

	/// <summary>
	/// How much to change the multiplier per update.
	/// </summary>
	[SerializeField] private float m_change_multiplier_delta_value = 0.05f;
	/// <summary>
	/// Animated multiplier shown in the UI, moved by change_multiplier.
	/// </summary>
	private float m_display_multiplier;
	/// <summary>
	/// True while a change_multiplier coroutine runs.
	/// </summary>
	private bool m_changing_multiplier;

	[SerializeField] private GameObject m_special_spawn_effect;

	/// <summary>
	/// Items to spawn on the first few drops.
	/// Used to ensure a specific item or item type is spawned.
	/// </summary>
	[SerializeField] private ItemBase[] m_initial_spawns;
	[SerializeField] private ItemBase[] m_level_up_spawns;
	/// <summary>
	/// A value of -1 means idle; a level gain up to level 5 sets it to 3 to 7, and
	/// spawn_random_item counts it down, spawning the level-up item when it reaches zero.
	/// </summary>
	private int m_level_up_spawn_counter = -1;

	/// <summary>
	/// Set by pause_game_simulation; while true, update does not regenerate launches.
	/// </summary>
	private bool m_available_spawns_regen_paused;

	[SerializeField]
	private ZoomManagerPaplinko m_zoom_manager;

	/// <summary>
	/// Whether or not the puzzle piece was force spawned.
	/// A force spawned piece plays the special spawn effect.
	/// </summary>
	private bool m_force_spawned_puzzle_piece;

	[SerializeField]
	private float m_multiplier_to_keep_after_a_miss;

	/// <summary>
	/// Counts down in in-game time in update; misses may spawn once it is zero or below.
	/// </summary>
	private float m_remaining_miss_cooldown;

	/// <summary>
	/// Reused scratch list of the miss prefabs that may spawn on this call.
	/// </summary>
	private List<ItemBase> m_spawnable_misses = new List<ItemBase>(2);

	/// <summary>
	/// Events raised by the score and multiplier methods; each unregister method removes a handler
	/// only when the event already has one.
	/// </summary>
	private event FloatValueChangedDelegate m_high_score_gained;
	private event FloatValueChangedDelegate m_score_gained;
	private event NoArgumentDelegate m_new_high_score;
	private event NoArgumentDelegate m_new_high_score_multiplier;
	private event IntValueChangedWithBoolDelegate m_miss_collected;
	private event FloatValueChangedDelegate m_multiplier_changed;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_high_score_achievements;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_high_multiplier_achievements;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_high_score_point_value_achievements;

	[SerializeField]
	private GameObject m_corner_mesh;

	/// <summary>
	/// Set at the end of load_instance_data; save_instance_data writes nothing until then, so
	/// defaults never overwrite saved values.
	/// </summary>
	private bool m_has_loaded;
	/// <summary>
	/// True from the first new high multiplier or high score in a streak until the matching reset;
	/// it limits sound, events and metrics to once per streak.
	/// </summary>
	private bool m_new_high_multiplier_hit;
	private bool m_new_high_score_hit;

	/// <summary>
	/// Read from the "ABTest::Missions" save key; the value "B" switches spawn_random_item to
	/// level-up spawns and removes prizes at low levels.
	/// </summary>
	private string m_test_mission_case = string.Empty;


	/// <summary>
	/// Casts the base-class instance; it returns null when the current game is not this type.
	/// </summary>
	public static GamePaplinko get_instance_paplinko()
	{
		return get_instance() as GamePaplinko;
	}

	/// <summary>
	/// Sets up timers and a full launch allowance, then subscribes this instance to spawner, UI and
	/// player callbacks. An empty-bucket hit resets the score, a launch uses up one allowance, the
	/// content panels pause and hide the game, and the main panel resumes it.
	/// </summary>
	public void init(int scene_number, SpawnerPaplinko spawner_paplinko, GameUIManagerPaplinko game_ui_manager, PaplinkoManager paplinko_mgr)
	{
		base.init(scene_number);

		// Cleared on every init so that has_game_started reports false until set_game_started is
		// called for this session.
		s_game_started = false;

		m_time_to_next_puzzle_spawn = m_time_between_puzzle_spawns;
		m_time_to_next_item_spawn = m_time_between_item_spawns;

		// Starts full; load_instance_data does not restore the allowance.
		m_current_spawnable_consumables = m_max_spawnable_consumables;

		if ( spawner_paplinko )
		{
			spawner_paplinko.register_empty_bucket_hit_delegate(reset_score);
			spawner_paplinko.register_delegate_consumable_spawned(decrement_spawnable_consumable);

			if ( m_zoom_manager )
			{
				CameraEffectManager camera_effect_manager = CameraEffectManager.get_instance();
				// The zoom manager is only set up when a spawner exists, since it needs one.
				m_zoom_manager.init(spawner_paplinko, camera_effect_manager, paplinko_mgr);
			}
		}

		if ( game_ui_manager )
		{
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_PRIZE);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_PUZZLE);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_SHOP);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_HELP);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_SOCIAL);
			game_ui_manager.register_panel_change_delegate(unpause_game, GameUIManager.PanelChange.PANEL_MAIN);
			game_ui_manager.register_panel_change_delegate(authenticate_game_center, GameUIManager.PanelChange.PANEL_MAIN);

			// The UI pulls its counters through these getters, so the shown values are the
			// displayed ones, such as the animated score, not the raw state.
			game_ui_manager.register_get_current_available_spawns_delegate(get_spawnable_consumables);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.REGEN_TIMER, get_consumable_timer_int);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.CURRENT_SCORE_COUNT, get_current_display_score);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.HIGH_SCORE_COUNT, get_high_score);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.SCORE_MULTIPLIER, get_current_display_multiplier);
		}
		// Only on the first run does the game watch for an empty field to show the launch help.
		if ( m_number_of_runs == 0 )
		{
			spawner_paplinko.register_delegate_consumable_collected(check_for_balls_in_field);
		}

		// Achievement checks hook onto this instance's own events: one check per first high score
		// and first high multiplier, and a point-value check on every new high.
		register_new_high_score_delegate(check_high_score_reached);
		register_high_multiplier_delegate(check_high_multiplier_reached);
		register_high_score_gained_delegate(check_high_score_point_value_reached);

		Player player = Player.get_instance();
		if ( player != null )
		{
			// Arms the level-up spawn countdown on each level gain; the handler removes itself
			// after level 5.
			player.register_level_gain_handler(reset_level_up_spawn_counter);
		}
	}

	/// <summary>
	/// Scans the spawner's bonus prefabs for miss components. The first match that resets the score
	/// becomes the score miss; otherwise one that resets the multiplier becomes the multiplier
	/// miss. A later match overwrites an earlier one.
	/// </summary>
	public override void post_init(SpawnerBase spawner_base)
	{
		base.post_init(spawner_base);
		ItemBase[] bonus_miss_prefabs = spawner_base.get_item_base_array_of_type(ItemBase.ItemType.ITEM_BONUS);
		for ( int i = 0; i < bonus_miss_prefabs.Length; ++i )
		{
			if ( bonus_miss_prefabs[i] )
			{
				BonusItemMiss b_miss_score = bonus_miss_prefabs[i].GetComponent<BonusItemMiss>();
				if ( b_miss_score )
				{
					if ( b_miss_score.get_reset_score() )
					{
						m_miss_score_prefab = bonus_miss_prefabs[i];
					}
					else if ( b_miss_score.get_reset_multiplier() )
					{
						m_miss_multiplier_prefab = bonus_miss_prefabs[i];
					}
				}
			}
		}

		// Counts misses already in the scene so that restored misses count against
		// m_max_miss_spawns.
		m_current_miss_count = spawner_base.get_item_count_by_bonus_type<BonusItemMiss>();
	}

	private void authenticate_game_center()
	{
	}

	/// <summary>
	/// Runs once per frame after the base update. The puzzle and item timers use Time.deltaTime,
	/// while launch regeneration and the miss cooldown use the in-game delta.
	/// </summary>
	public void update(Player player, GameUIManagerPaplinko game_ui_mgr, SpawnerPaplinko spawner_paplinko, PuzzleManager puzzle_manager)
	{
		base.update(player, game_ui_mgr);
		// Puzzle rolls stop once a piece is chosen, so at most one piece is pending at a time.
		if ( puzzle_manager && !puzzle_manager.has_puzzle_chosen_piece() )
		{
			m_time_to_next_puzzle_spawn -= Time.deltaTime;
			if ( m_time_to_next_puzzle_spawn < 0f )
			{
				// The timer restarts whatever the roll gives; a failed roll waits a full interval.
				m_time_to_next_puzzle_spawn = m_time_between_puzzle_spawns;

				int random_puzzle_spawn = UnityEngine.Random.Range(0, 100);
				if ( random_puzzle_spawn < m_puzzle_spawn_chance )
				{
					puzzle_manager.calculate_current_puzzle_piece();
				}
			}
		}
		if ( spawner_paplinko )
		{
			// The item timer is frozen while the spawner cannot spawn, so the interval is measured
			// only in spawnable time.
			if ( spawner_paplinko.can_spawn_anything() )
			{
				m_time_to_next_item_spawn -= Time.deltaTime;
				if ( m_time_to_next_item_spawn < 0f )
				{
					m_time_to_next_item_spawn = m_time_between_item_spawns;
					spawn_random_item(spawner_paplinko, puzzle_manager);
				}
			}
			if ( !m_available_spawns_regen_paused )
			{
				if ( m_current_spawnable_consumables < m_max_spawnable_consumables )
				{
					// Example with start 2 and delta 0.75: at 2 of 4 after a launch, the third
					// launch returns 2 seconds later and the fourth 0.75 seconds after that,
					// unless another launch restarts the countdown.
					m_spawn_regen_time -= GameBase.get_in_game_delta_time();
					if ( m_spawn_regen_time < 0 )
					{
						// Only one launch is added per frame even if the timer is far below zero.
						++m_current_spawnable_consumables;
						m_spawn_regen_time += m_spawn_regen_delta_time;
					}
				}
			}
		}

		if ( m_zoom_manager )
		{
			m_zoom_manager.update();
		}

		// The cooldown keeps decreasing below zero by at most one frame; spawn_random_item only
		// checks for zero or below.
		if ( m_remaining_miss_cooldown > 0f )
		{
			m_remaining_miss_cooldown -= GameBase.get_in_game_delta_time();
		}
	}

	/// <summary>
	/// Random.Range(3, 8) with ints gives 3 to 7 spawns before the level-up item. Beyond level 5
	/// the handler unregisters itself, so no later level arms the counter.
	/// </summary>
	private void reset_level_up_spawn_counter(int current_level)
	{
		if ( current_level <= 5 )
		{
			m_level_up_spawn_counter = UnityEngine.Random.Range(3, 8);
		}
		else
		{
			Player player = Player.get_instance();
			if ( player != null )
			{
				player.unregister_level_gain_handler(reset_level_up_spawn_counter);
			}
		}
	}

	/// <summary>
	/// Called whenever a launch is collected; it acts only once no launches remain on the field.
	/// </summary>
	private void check_for_balls_in_field()
	{
		SpawnerPaplinko paplinko_spawner = SpawnerPaplinko.get_instance_paplinko();
		if ( paplinko_spawner && paplinko_spawner.get_current_consumables() == 0 )
		{
			// The pre-decrement is why 5 shows the help five times; the sixth empty field takes
			// the value to -1 and removes this handler.
			if ( --m_times_to_show_help >= 0 )
			{
				PaplinkoManager paplinko_mgr = PaplinkoManager.get_instance();
				if ( paplinko_mgr )
				{
					paplinko_mgr.turn_on_spawn_help_image();
				}
			}
			else
			{
				// Unregistering here stops all later checks for the rest of the session.
				paplinko_spawner.unregister_delegate_consumable_collected(check_for_balls_in_field);
			}
		}
	}

	/// <summary>
	/// Hide and unhide toggle only the renderer, so the corner object stays active.
	/// </summary>
	private void hide_corner_mesh()
	{
		if ( m_corner_mesh )
		{
			m_corner_mesh.renderer.enabled = false;
		}
	}
	private void unhide_corner_mesh()
	{
		if ( m_corner_mesh )
		{
			m_corner_mesh.renderer.enabled = true;
		}
	}

	/// <summary>
	/// Pauses or resumes launch regeneration, spawning, physics of the spawned objects and UI logic
	/// together; hiding applies only when hide_game_objs is true.
	/// </summary>
	protected override void pause_game_simulation(bool pause, bool hide_game_objs)
	{
		// Pausing regeneration here keeps launches from refilling while a panel covers the game.
		m_available_spawns_regen_paused = pause;

		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if ( spawner_paplinko )
		{
			spawner_paplinko.set_consumable_spawning_paused(pause);
			spawner_paplinko.pause_game_object_simulation(pause);
			if ( hide_game_objs )
			{
				spawner_paplinko.hide_game_objects(pause);
			}
		}

		GameUIManagerPaplinko game_ui_mgr_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
		if ( game_ui_mgr_paplinko )
		{
			if ( hide_game_objs )
			{
				game_ui_mgr_paplinko.pause_hide_game_ui_logic(pause);
			}
			game_ui_mgr_paplinko.pause_game_ui_logic(pause);
		}
	}

	/// <summary>
	/// Spawns an item from the Spawner.
	/// 
	/// Level up spawns (test case "B") or initial spawns come first.  Then a queued item is spawned if allowed,
	/// then the chosen puzzle piece once enough items have been spawned, then a miss (score or multiplier) if
	/// allowed and off cooldown.
	/// 
	/// Otherwise a random number within the total of m_currency_spawn_chance, m_bonus_spawn_chance and
	/// m_prize_spawn_chance picks either a currency item, a bonus power-up or a gifting prize.
	/// </summary>
	/// <param name="spawner_paplinko"></param>
	/// <param name="puzzle_manager"></param>
	private void spawn_random_item(SpawnerPaplinko spawner_paplinko, PuzzleManager puzzle_manager)
	{
		Player player = Player.get_instance();

		// In test case "B", the level-up spawn takes the place of the initial spawns, so
		// m_initial_spawns is never used in that case.
		if ( m_test_mission_case.Equals("B") )
		{
			if ( m_level_up_spawn_counter >= 0 )
			{
				if ( m_level_up_spawn_counter == 0 && player != null )
				{
					// Level 2 maps to index 0. If the counter hits zero at a level outside the
					// array, the branch falls through, the counter drops to -1 and a normal spawn
					// follows.
					int level_index = player.get_current_level() - 2;
					if ( level_index >= 0 && level_index < m_level_up_spawns.Length )
					{
						ItemBase level_up_spawn = m_level_up_spawns[level_index];

						spawner_paplinko.spawn_item(level_up_spawn.get_item_type(), level_up_spawn.get_collection_identifier(), level_up_spawn.get_item_identifier());
						--m_level_up_spawn_counter;

						return;
					}
				}

				// Counts down by one per spawn until it passes zero and the branch goes idle at
				// -1.
				--m_level_up_spawn_counter;
			}
		}

		else if ( spawner_paplinko.get_total_number_of_spawns() < m_initial_spawns.Length )
		{
			// The spawner's total spawn count indexes the array, so the first N spawns use the N
			// fixed entries in order and no random choice is made.
			ItemBase initial_spawn = m_initial_spawns[spawner_paplinko.get_total_number_of_spawns()];
			spawner_paplinko.spawn_item(initial_spawn.get_item_type(), initial_spawn.get_collection_identifier(), initial_spawn.get_item_identifier());
			return;
		}

		// Both gates rise before their checks, so a gate set to -1 becomes 0 on the next call and
		// 1 on the call after.
		++m_can_spawn_miss;
		++m_can_spawn_next_item;
		// A queued item takes priority over the puzzle piece, misses and random items, and each
		// queued item spends the queue gate.
		if ( m_can_spawn_next_item > 0 && m_next_item_to_spawn_list.Count > 0 )
		{
			ItemBase.ItemDescription item_to_spawn = m_next_item_to_spawn_list.Dequeue();
			ItemPaplinko special_spawned_item = (ItemPaplinko)spawner_paplinko.spawn_item(item_to_spawn.item_type, item_to_spawn.collection_identifier, item_to_spawn.item_identifier);
			special_spawned_item.play_particle_effect_in_bucket(m_special_spawn_effect);
			m_can_spawn_next_item = -1;
			return;
		}

		// The piece spawns only after enough total spawns, when none is on the field, and when the
		// puzzle manager has chosen one.
		if ( m_spawns_before_puzzle_piece < spawner_paplinko.get_total_number_of_spawns() && !spawner_paplinko.is_puzzle_piece_spawned() && puzzle_manager.has_puzzle_chosen_piece() )
		{
			ItemPaplinko spawned_puzzle_piece = (ItemPaplinko)puzzle_manager.spawn_puzzle_piece(spawner_paplinko);
			// Only a piece started through forced_spawned_puzzle_piece gets the special effect,
			// and the flag clears once it has been used.
			if ( spawned_puzzle_piece && m_force_spawned_puzzle_piece )
			{
				spawned_puzzle_piece.play_particle_effect_in_bucket(m_special_spawn_effect);
				m_force_spawned_puzzle_piece = false;
			}
			return;
		}

		// Misses need their gate open, room under the cap and an expired cooldown; if no miss
		// qualifies, control continues to the random roll.
		if ( m_can_spawn_miss > 0 && m_current_miss_count < m_max_miss_spawns && m_remaining_miss_cooldown <= 0f )
		{
			m_spawnable_misses.Clear();

			// The multiplier miss is offered only when the multiplier is above 1.
			if ( m_current_score_multiplier > 1f )
			{
				// With more than two misses counted, the in-scene check is skipped; otherwise a
				// prefab already in the scene is not added again.
				if ( m_current_miss_count > 2 || !spawner_paplinko.is_item_in_scene(m_miss_multiplier_prefab) )
				{
					m_spawnable_misses.Add(m_miss_multiplier_prefab);
				}
			}

			if ( m_current_miss_count > 2 || !spawner_paplinko.is_item_in_scene(m_miss_score_prefab) )
			{
				m_spawnable_misses.Add(m_miss_score_prefab);
			}

			if ( m_spawnable_misses.Count > 0 )
			{
				// With both misses eligible, each has an even chance of being picked.
				spawner_paplinko.spawn_from_prefab(m_spawnable_misses[UnityEngine.Random.Range(0, m_spawnable_misses.Count)]);
				m_can_spawn_miss = -1;
				++m_current_miss_count;
				return;
			}
		}

		// The sum of the three weights is the roll range; example with 20 + 20 + 60 = 100.
		int item_chance = m_prize_spawn_chance + m_bonus_spawn_chance + m_currency_spawn_chance;
		
		// In test case "B" at level 5 or below the prize weight is dropped, so a roll of 0 to 79
		// can only give currency or a bonus.
		if ( m_test_mission_case.Equals("B") && player != null && player.get_current_level() <= 5 )
		{
			item_chance = m_bonus_spawn_chance + m_currency_spawn_chance;
		}

		int spawn_chance = UnityEngine.Random.Range(0, item_chance);

		if ( spawn_chance < m_currency_spawn_chance )
		{
			if ( m_currency_spawn_percentages.Length > 0 )
			{
				// The last percentage is the total. The loop picks the first index whose value is
				// above the roll; with {50, 80, 100}, a roll of 65 picks index 1. The entries must
				// therefore rise, and m_currency_values must align with them.
				spawn_chance = UnityEngine.Random.Range(0, m_currency_spawn_percentages[m_currency_spawn_percentages.Length - 1]);
				for ( int i = 0; i < m_currency_spawn_percentages.Length; ++i )
				{
					if ( spawn_chance < m_currency_spawn_percentages[i] )
					{
						spawner_paplinko.spawn_item(ItemBase.ItemType.ITEM_CURRENCY, m_currency_values[i]);
						break;
					}
				}
			}
		}
		else if ( ( spawn_chance = spawn_chance - m_currency_spawn_chance ) < m_bonus_spawn_chance )
		{
			// The test above subtracts the currency weight in place; with the default weights, a
			// roll of 70 becomes 10, which is below 20, so a bonus spawns.
			spawner_paplinko.spawn_random_item_of_type_using_percent_chance(ItemBase.ItemType.ITEM_BONUS);
		}
		else
		{
			// The remaining rolls hand off to the collection manager to create a prize instead of
			// the spawner.
			CollectionSetManager collection_manager = CollectionSetManager.get_instance();
			if ( collection_manager )
			{
				collection_manager.create_random_prize();
			}
		}
	}

	/// <summary>
	/// Ignores null descriptions and descriptions of type ITEM_NONE. With allow_duplicates false, a
	/// description already queued is skipped, matched by the queue's Contains equality.
	/// </summary>
	public void add_item_to_next_item_queue(ItemBase.ItemDescription item_description, bool allow_duplicates)
	{
		if ( item_description != null && item_description.item_type != ItemBase.ItemType.ITEM_NONE )
		{
			if ( !allow_duplicates && m_next_item_to_spawn_list.Contains(item_description) )
			{
				return;
			}

			m_next_item_to_spawn_list.Enqueue(item_description);
		}
	}
	
	/// <summary>
	/// Marks the next puzzle piece spawned in spawn_random_item to play the special spawn effect.
	/// </summary>
	public void forced_spawned_puzzle_piece()
	{
		m_force_spawned_puzzle_piece = true;
	}

	public bool is_item_in_queue(ItemBase.ItemDescription item_description)
	{
		return m_next_item_to_spawn_list.Contains(item_description);
	}

	/// <summary>
	/// Input here only means launch spawning; enabling or disabling it does not touch regeneration
	/// or the simulation.
	/// </summary>
	public override void enable_game_input()
	{
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if ( spawner_paplinko )
		{
			spawner_paplinko.set_consumable_spawning_paused(false);
		}
	}

	public override void disable_game_input()
	{
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if ( spawner_paplinko )
		{
			spawner_paplinko.set_consumable_spawning_paused(true);
		}
	}

	public override void save_instance_data(int scene_number)
	{
		// Skipped until a load has happened, so a save right after init cannot overwrite stored
		// progress with default values.
		if ( m_has_loaded )
		{
			base.save_instance_data(scene_number);

			SaveSystem.SetFloat("GP:score", m_current_score);
			SaveSystem.SetFloat("GP:hi_score", m_high_score);
			SaveSystem.SetFloat("GP:score_mult", m_current_score_multiplier);
			// The key "GP:next_pzl" holds the item spawn countdown, and load_instance_data reads
			// it back from the same key.
			SaveSystem.SetFloat("GP:next_pzl", m_time_to_next_item_spawn);
			SaveSystem.SetInt("GP:scr_rst", m_times_score_reset);
			SaveSystem.SetInt("GP:mlt_rst", m_times_mult_reset);

			SaveSystem.SetFloat("GP:hi_mult", m_high_multiplier);

			SaveSystem.SetFloat("GP:remain_miss_cd", m_remaining_miss_cooldown);

			// Point-value achievements are not saved; load rebuilds them from the high score.
			m_high_score_achievements.save_instance_data("GP:hs_rch");
			m_high_multiplier_achievements.save_instance_data("GP:hm_rch");

			SaveSystem.SetInt("GP:lvl_up_sp_count", m_level_up_spawn_counter);

			// The queue is written as a count followed by one indexed entry per item; CopyTo keeps
			// queue order, so the items load back in the same order.
			SaveSystem.SetInt("GP:num_to_spawn", m_next_item_to_spawn_list.Count);

			ItemBase.ItemDescription[] next_items_to_spawn = new ItemBase.ItemDescription[m_next_item_to_spawn_list.Count];
			m_next_item_to_spawn_list.CopyTo(next_items_to_spawn, 0);
			for ( int i = 0; i < next_items_to_spawn.Length; ++i )
			{
				next_items_to_spawn[i].save_instance_data("GP:to_spawn_" + i);
			}
		}
	}

	public override void load_instance_data(int scene_number)
	{
		base.load_instance_data(scene_number);

		// The test case is read from its own save key, not from this instance's keys.
		m_test_mission_case = SaveSystem.GetString("ABTest::Missions", string.Empty);

		m_current_score = SaveSystem.GetFloat("GP:score", m_current_score);
		m_high_score = SaveSystem.GetFloat("GP:hi_score", m_high_score);
		m_current_score_multiplier = SaveSystem.GetFloat("GP:score_mult", m_current_score_multiplier);
		m_time_to_next_item_spawn = SaveSystem.GetFloat("GP:next_pzl", m_time_to_next_item_spawn);
		m_times_score_reset = SaveSystem.GetInt("GP:scr_rst", m_times_score_reset);
		m_times_mult_reset = SaveSystem.GetInt("GP:mlt_rst", m_times_mult_reset);
		// The high multiplier defaults to 1, not its current value, so a missing key makes the
		// first multiplier increase count as a new high.
		m_high_multiplier = SaveSystem.GetFloat("GP:hi_mult", 1f);
		m_remaining_miss_cooldown = SaveSystem.GetFloat("GP:remain_miss_cd", 0f);

		m_high_score_achievements.load_instance_data("GP:hs_rch", 0);
		m_high_multiplier_achievements.load_instance_data("GP:hm_rch", 0);
		// Point-value achievements start from the integer part of the saved high score.
		m_high_score_point_value_achievements.init((int) m_high_score);

		m_level_up_spawn_counter = SaveSystem.GetInt("GP:lvl_up_sp_count", -1);

		// The displays snap to the loaded values so that no easing animation plays on load.
		m_display_score = m_current_score;
		m_display_multiplier = m_current_score_multiplier;

		// If the loaded score equals the high score, the streak counts as already announced, and
		// matching it again raises no sound or event.
		if ( m_high_score > 0f && m_current_score == m_high_score )
		{
			m_new_high_score_hit = true;
		}

		if ( m_high_multiplier > 1f && m_current_score_multiplier == m_high_multiplier )
		{
			m_new_high_multiplier_hit = true;
		}

		int number_of_spawns = SaveSystem.GetInt("GP:num_to_spawn", 0);
		// The stored count is cleared right after reading, so a later load reads no stale queue
		// unless a save writes it again.
		SaveSystem.SetInt("GP:num_to_spawn", 0);
		for ( int i = 0; i < number_of_spawns; ++i )
		{
			ItemBase.ItemDescription next_spawn = new ItemBase.ItemDescription();
			next_spawn.load_instance_data("GP:to_spawn_" + i);

			m_next_item_to_spawn_list.Enqueue(next_spawn);
		}

		// From here on save_instance_data may write.
		m_has_loaded = true;
	}

	/// <summary>
	/// Handlers receive the new high score each time it rises.
	/// </summary>
	public void register_high_score_gained_delegate(FloatValueChangedDelegate cb)
	{
		m_high_score_gained += cb;
	}

	public void unregister_high_score_gained_delegate(FloatValueChangedDelegate cb)
	{
		if ( m_high_score_gained != null )
		{
			m_high_score_gained -= cb;
		}
	}

	/// <summary>
	/// Handlers receive the amount added, not the running total.
	/// </summary>
	public void register_score_gained_delegate(FloatValueChangedDelegate cb)
	{
		m_score_gained += cb;
	}

	public void unregister_score_gained_delegate(FloatValueChangedDelegate cb)
	{
		if ( m_score_gained != null )
		{
			m_score_gained -= cb;
		}
	}

	/// <summary>
	/// Raised once per high-score streak; reset_score starts a new streak.
	/// </summary>
	public void register_new_high_score_delegate(NoArgumentDelegate cb)
	{
		m_new_high_score += cb;
	}

	public void unregister_new_high_score_delegate(NoArgumentDelegate cb)
	{
		if ( m_new_high_score != null )
		{
			m_new_high_score -= cb;
		}
	}

	/// <summary>
	/// Raised once per high-multiplier streak; reset_multiplier starts a new streak.
	/// </summary>
	public void register_high_multiplier_delegate(NoArgumentDelegate cb)
	{
		m_new_high_score_multiplier += cb;
	}

	public void unregister_high_multiplier_delegate(NoArgumentDelegate cb)
	{
		if ( m_new_high_score_multiplier != null )
		{
			m_new_high_score_multiplier -= cb;
		}
	}

	/// <summary>
	/// Handlers receive the miss type and whether a new high score was reached in the current
	/// streak.
	/// </summary>
	public void register_miss_collected_delegate(IntValueChangedWithBoolDelegate cb)
	{
		m_miss_collected += cb;
	}

	public void unregister_miss_collected_delegate(IntValueChangedWithBoolDelegate cb)
	{
		if ( m_miss_collected != null )
		{
			m_miss_collected -= cb;
		}
	}

	/// <summary>
	/// Handlers receive the amount added to the multiplier.
	/// </summary>
	public void register_multiplier_changed_delegate(FloatValueChangedDelegate cb)
	{
		m_multiplier_changed += cb;
	}

	public void unregister_multiplier_changed_delegate(FloatValueChangedDelegate cb)
	{
		if ( m_multiplier_changed != null )
		{
			m_multiplier_changed -= cb;
		}
	}

	/// <summary>
	/// Registered in init to run on each launch; it uses up one allowance and restarts the
	/// regeneration delay even when the allowance is already below the maximum.
	/// </summary>
	private void decrement_spawnable_consumable(PaplinkoBallBase paplinko_ball)
	{
		if ( m_is_using_current_spawnable_consumables )
		{
			m_spawn_regen_time = m_spawn_regen_start_time; // regenerating
			--m_current_spawnable_consumables;
		}
	}

	/// <summary>
	/// When the allowance is not in use, launches are never limited by it.
	/// </summary>
	public bool can_spawn_consumable()
	{
		if ( m_is_using_current_spawnable_consumables )
		{
			return m_current_spawnable_consumables > 0;
		}

		return true;
	}

	/// <summary>
	/// Takes the lower of the regenerating allowance and the player's owned launches; with 3 slots
	/// and 1 owned it returns 1.
	/// </summary>
	public int get_spawnable_consumables()
	{
		Player player = Player.get_instance();
		if ( player )
		{
			return Mathf.Min(m_current_spawnable_consumables, player.get_current_consumable_count());
		}
		return m_current_spawnable_consumables;
	}

	public void set_using_current_spawnable_consumables(bool use_consumables)
	{
		m_is_using_current_spawnable_consumables = use_consumables;
	}

	/// <summary>
	/// The score is held as a float, and these getters round it down for display and comparison.
	/// </summary>
	public int get_current_score()
	{
		return Mathf.FloorToInt(m_current_score);
	}

	public int get_high_score()
	{
		return Mathf.FloorToInt(m_high_score);
	}

	public float get_current_score_multiplier()
	{
		return m_current_score_multiplier;
	}

	public int get_current_display_score()
	{
		return Mathf.FloorToInt(m_display_score);
	}

	public float get_current_display_multiplier()
	{
		return m_display_multiplier;
	}

	/// <summary>
	/// Adds to the score multiplier.
	/// </summary>
	/// <param name="value_to_add">The amount to be added.</param>
	/// <param name="update_display">If we need to update the display on hit.</param>
	public void add_to_score_multiplier(float value_to_add, bool update_display)
	{
		// The multiplier is stored right away, and the event and display follow.
		m_current_score_multiplier += value_to_add;
		// The high multiplier always tracks the maximum, but the sound-free new-high event fires
		// only on the first rise in a streak.
		if ( m_current_score_multiplier > m_high_multiplier )
		{
			m_high_multiplier = m_current_score_multiplier;

			if ( !m_new_high_multiplier_hit )
			{
				m_new_high_multiplier_hit = true;
				if ( m_new_high_score_multiplier != null )
				{
					m_new_high_score_multiplier();
				}
			}
		}

		SaveSystem.SetFloat("GP:score_mult", m_current_score_multiplier);

		// Handlers receive the change, which may be negative if a caller passes a negative value.
		if ( m_multiplier_changed != null )
		{
			m_multiplier_changed(value_to_add);
		}

		if ( update_display )
		{
			update_multiplier_display();
		}
	}

	/// <summary>
	/// Adds to the current score.
	/// </summary>
	/// <param name="value_to_add">The amount to add.</param>
	/// <param name="update_display">Whether or not to update the display on hit.</param>
	public void add_to_score(int value_to_add, bool update_display)
	{
		// The value added is not multiplied here; callers use get_multiplied_score first. The
		// metrics bucket uses the amount added, not the total: adding 3000 logs "[2.5k-5k)".
		m_current_score += value_to_add;

		if ( value_to_add < 1000 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[0-1k)", 1);
		}
		else if ( value_to_add < 2500 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[1k-2.5k)", 1);
		}
		else if ( value_to_add < 5000 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[2.5k-5k)", 1);
		}
		else if ( value_to_add < 10000 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[5k-10k)", 1);
		}
		else if ( value_to_add < 25000 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[10k-25k)", 1);
		}
		else if ( value_to_add < 50000 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[25k-50k)", 1);
		}
		else if ( value_to_add < 100000 )
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[50k-100k)", 1);
		}
		else
		{
			MetricsManager.log_aggregate_event("Score::BallScore10", "ScoreRange", 10, "[>100k]", 1);
		}

		// Written on every addition, so the score survives a crash between full saves.
		SaveSystem.SetFloat("GP:score", m_current_score);

		if ( m_score_gained != null )
		{
			m_score_gained(value_to_add);
		}

		// Whenever the score passes the high score, the high score moves up and the point-value
		// event fires. The popup, sound and new-high event happen only once per streak.
		if ( m_current_score > m_high_score )
		{
			m_high_score = m_current_score;

			SaveSystem.SetFloat("GP:hi_score", m_high_score);

			// The popup is queued unless one has already shown since the last collected miss.
			if ( !m_high_score_popped_up )
			{
				m_popup_high_score = true;
			}

			if ( !m_new_high_score_hit )
			{
				m_new_high_score_hit = true;
				SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_NEW_HIGH_SCORE);

				if ( m_new_high_score != null )
				{
					m_new_high_score();
				}
			}

			// This fires on every rise above the old high score, unlike the once-per-streak event
			// above.
			if ( m_high_score_gained != null )
			{
				m_high_score_gained(m_high_score);
			}
		}

		if ( update_display )
		{
			update_score_display();
		}
	}

	/// <summary>
	/// Used to see if we just hit a high score.
	/// </summary>
	/// <returns>Whether or not we hit a high score.</returns>
	public bool is_new_high_score()
	{
		return m_new_high_score_hit;
	}

	/// <summary>
	/// Logs the high-score and high-multiplier buckets for the current streaks and posts the high
	/// score, but leaves the streak flags set. A later reset_score or reset_multiplier therefore
	/// logs the same streak again.
	/// </summary>
	public void application_paused_or_quit()
	{
		if ( m_new_high_score_hit )
		{
			Player player = Player.get_instance();
			if ( player )
			{
				if ( m_high_score < 25000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[0-25k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 50000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[25k-50k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 100000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[50k-100k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 250000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[100k-250k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 500000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[250k-500k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 1000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[500k-1000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 2000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[1000k-2000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 3000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[2000k-3000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 4000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[3000k-4000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 5000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[4000k-5000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 10000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[5000k-10000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[>10000k]", "CurrentLevel", string.Empty + player.get_current_level());
				}
			}

			// The posted score is the high score rounded to the nearest integer.
			GCFacebook.post_score(Mathf.RoundToInt(m_high_score));
		}

		if ( m_new_high_multiplier_hit )
		{
			Player player = Player.get_instance();
			if ( player )
			{
				if ( m_high_multiplier < 5 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[1-5)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 10 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[5-10)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 15 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[10-15)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 20 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[15-20)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 25 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[20-25)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 30 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[25-30)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 35 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[30-35)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 40 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[35-40)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 45 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[40-45)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 50 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[45-50)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[>50]", "CurrentLevel", string.Empty + player.get_current_level());
				}
			}
		}
	}

	/// <summary>
	/// Gets the score multiplied by the current_score_multipler.
	/// </summary>
	/// <param name="value">Score to multipler.</param>
	/// <returns>The multiplied value of the score.</returns>
	public float get_multiplied_score(int value)
	{
		// Example: a base of 100 with multiplier 2.5 and bonus 1 gives 250.
		return value * m_current_score_multiplier * m_bonus_score_multiplier;
	}

	/// <summary>
	/// Resets the score to a certain percentage of the score.  Percentage is m_score_to_keep_after_a_miss, and defaults to 50%.
	/// </summary>
	public void reset_score()
	{
		// Before cutting the score, a streak that reached a new high score is logged and posted,
		// and the flag is cleared so that the next high starts a new streak.
		if ( m_new_high_score_hit )
		{
			Player player = Player.get_instance();
			if ( player )
			{
				if ( m_high_score < 25000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[0-25k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 50000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[25k-50k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 100000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[50k-100k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 250000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[100k-250k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 500000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[250k-500k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 1000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[500k-1000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 2000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[1000k-2000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 3000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[2000k-3000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 4000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[3000k-4000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 5000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[4000k-5000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_score < 10000000 )
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[5000k-10000k)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else
				{
					MetricsManager.log_event_with_parameters("Score::HighScore", "ScoreRange", "[>10000k]", "CurrentLevel", string.Empty + player.get_current_level());
				}
			}

			GCFacebook.post_score(Mathf.RoundToInt(m_high_score));

			m_new_high_score_hit = false;
		}
		++m_times_score_reset;

		// Example: 10000 kept at 0.5 gives 5000, and with a minimum of 6000 it becomes 6000. Only
		// the value is saved; no event or display update happens here.
		m_current_score = m_current_score * m_score_to_keep_after_a_miss;
		if ( m_current_score < m_minimum_score )
		{
			m_current_score = m_minimum_score;
		}

		SaveSystem.SetFloat("GP:score", m_current_score);
	}

	public float get_score_to_keep_after_a_miss()
	{
		return m_score_to_keep_after_a_miss;
	}

	public void set_score_to_keep_after_a_miss(float score_to_keep)
	{
		m_score_to_keep_after_a_miss = score_to_keep;
	}

	public void set_minimum_score(float minimum_score)
	{
		m_minimum_score = minimum_score;
	}

	public float get_minimum_score()
	{
		return m_minimum_score;
	}

	/// <summary>
	/// Checks if the score has been reset in this game or not.
	/// </summary>
	/// <returns>Whether or not the score has been reset.</returns>
	public bool has_score_reset()
	{
		return m_times_score_reset > 0;
	}

	/// <summary>
	/// Checks if the multiplier has been reset in this game or not.
	/// </summary>
	/// <returns>Whether or not the multiplier has been reset.</returns>
	public bool has_multiplier_reset()
	{
		return m_times_mult_reset > 0;
	}

	/// <summary>
	/// Checks to see if the game has been started.  This is mostly used to see if the user is coming
	/// from the application being uppaused or starting a game.
	/// </summary>
	/// <returns></returns>
	public static bool has_game_started()
	{
		return s_game_started;
	}

	/// <summary>
	/// Sets the game as started.
	/// </summary>
	public static void set_game_started()
	{
		s_game_started = true;
	}

	/// <summary>
	/// Cuts the multiplier to its kept share, keeps it at or above the floor, saves it, then logs
	/// and ends any high-multiplier streak. Example: 4 kept at 0.5 gives 2.
	/// </summary>
	public void reset_multiplier()
	{
		m_current_score_multiplier = m_current_score_multiplier * m_multiplier_to_keep_after_a_miss;

		if ( m_current_score_multiplier < m_minimum_score_multiplier )
		{
			m_current_score_multiplier = m_minimum_score_multiplier;
		}
		SaveSystem.SetFloat("GP:score_mult", m_current_score_multiplier);

		// Unlike reset_score, this logs the streak but does not post anything.
		if ( m_new_high_multiplier_hit )
		{
			Player player = Player.get_instance();
			if ( player )
			{
				if ( m_high_multiplier < 5 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[1-5)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 10 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[5-10)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 15 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[10-15)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 20 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[15-20)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 25 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[20-25)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 30 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[25-30)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 35 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[30-35)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 40 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[35-40)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 45 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[40-45)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else if ( m_high_multiplier < 50 )
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[45-50)", "CurrentLevel", string.Empty + player.get_current_level());
				}
				else
				{
					MetricsManager.log_event_with_parameters("Score::HighMultiplier", "MultiplierRange", "[>50]", "CurrentLevel", string.Empty + player.get_current_level());
				}
			}

			m_new_high_multiplier_hit = false;
		}

		++m_times_mult_reset;
	}

	public float get_multiplier_to_keep_after_a_miss()
	{
		return m_multiplier_to_keep_after_a_miss;
	}

	public void set_multiplier_to_keep_after_a_miss(float multiplier_to_keep)
	{
		m_multiplier_to_keep_after_a_miss = multiplier_to_keep;
	}

	public float get_minimum_score_multipler()
	{
		return m_minimum_score_multiplier;
	}

	public void set_minimum_score_multiplier(float minimum_multipler)
	{
		m_minimum_score_multiplier = minimum_multipler;
	}

	/// <summary>
	/// Sets the value directly, with no high-multiplier check, save, event or display update.
	/// </summary>
	public void set_current_score_multiplier(float multiplier)
	{
		m_current_score_multiplier = multiplier;
	}

	/// <summary>
	/// Only get_multiplied_score reads this factor.
	/// </summary>
	public void set_bonus_score_multiplier(float multiplier)
	{
		m_bonus_score_multiplier = multiplier;
	}


	/// <summary>
	/// Runs when a miss is collected. It raises the event with the streak flag, allows a new
	/// high-score popup, closes the miss gate for two spawns, lowers the miss count and starts the
	/// cooldown.
	/// </summary>
	public void miss_collected(int type)
	{
		if ( m_miss_collected != null )
		{
			m_miss_collected(type, m_new_high_score_hit);
		}
		m_high_score_popped_up = false;

		// Setting the gate to -1 means the next two spawn_random_item calls cannot spawn a miss.
		m_can_spawn_miss = -1;
		--m_current_miss_count;

		m_remaining_miss_cooldown = m_miss_cooldown;
	}

	/// <summary>
	/// Same bookkeeping as miss_collected but without the event or popup reset; each miss must end
	/// through only one of these two methods, or the count drops twice.
	/// </summary>
	public void miss_destroyed()
	{
		m_can_spawn_miss = -1;
		--m_current_miss_count;

		m_remaining_miss_cooldown = m_miss_cooldown;
	}

	/// <summary>
	/// The count passed is 1 for each streak whose first new high raises the event.
	/// </summary>
	private void check_high_score_reached()
	{
		AchievementSystem.check_achievement(1, m_high_score_achievements);
	}

	private void check_high_multiplier_reached()
	{
		AchievementSystem.check_achievement(1, m_high_multiplier_achievements);
	}

	/// <summary>
	/// The high score is truncated to an integer for the point-value check.
	/// </summary>
	private void check_high_score_point_value_reached(float high_score)
	{
		int value = (int) high_score;
		AchievementSystem.check_achievement(ref value, 0, m_high_score_point_value_achievements);
	}

	/// <summary>
	/// Each call starts a coroutine; if one is already animating, the new one only updates the
	/// target and exits.
	/// </summary>
	public void update_score_display()
	{
		StartCoroutine(change_score(m_current_score));
	}

	private IEnumerator change_score(float target_val)
	{
		// The target is set before the busy check so that a running animation heads to the newest
		// score.
		m_score_target_val = target_val;

		if ( m_changing_score )
		{
			yield break;
		}

		m_changing_score = true;

		while ( true )
		{
			float delta = m_score_target_val - m_display_score;
			// The loop ends once rounding the display value toward the target, down when falling
			// and up when rising, lands on the target rounded the same way.
			if ( ( Mathf.Sign(delta) < 0f && Mathf.FloorToInt(m_display_score) == Mathf.FloorToInt(m_score_target_val) ) ||
				( Mathf.Sign(delta) > 0f && Mathf.CeilToInt(m_display_score) == Mathf.CeilToInt(m_score_target_val) ) )
			{
				break;
			}

			// Each fixed step moves a share of the remaining gap, so the animation eases out. From
			// 0 to 1000 with 0.05, the steps are 50, then 47.5, and so on, until the rounding test
			// stops it. Mathf.Sign returns 1 for zero, so an equal target ends on the rising test.
			m_display_score += Mathf.Sign(delta) * Mathf.Min(m_change_score_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));

			yield return new WaitForFixedUpdate();
		}

		// The high-score popup waits until the count-up has finished.
		if ( m_popup_high_score )
		{
			GameUIManagerPaplinko.get_instance_paplinko().popup_event(PopUpManager.PopUpEvent.High_Score);
			m_high_score_popped_up = true;

			m_popup_high_score = false;
		}

		// Snaps to the exact target, because the loop stops within rounding.
		m_display_score = m_score_target_val;

		m_changing_score = false;
	}

	public void update_multiplier_display()
	{
		StartCoroutine(change_multiplier(m_current_score_multiplier));
	}

	/// <summary>
	/// Works like change_score, applied to the multiplier display, but shows no popup.
	/// </summary>
	private IEnumerator change_multiplier(float target_val)
	{
		m_multiplier_target_val = target_val;

		if ( m_changing_multiplier )
		{
			yield break;
		}

		m_changing_multiplier = true;

		while ( true )
		{
			// The target is read again on each step, so a later update_multiplier_display call
			// redirects the running animation.
			float delta = m_multiplier_target_val - m_display_multiplier;
			if ( ( Mathf.Sign(delta) < 0f && Mathf.FloorToInt(m_display_multiplier) == Mathf.FloorToInt(m_multiplier_target_val) ) ||
				( Mathf.Sign(delta) > 0f && Mathf.CeilToInt(m_display_multiplier) == Mathf.CeilToInt(m_multiplier_target_val) ) )
			{
				break;
			}

			// Example: from 1 to 3 with 0.05, the first step adds 0.1 and the next adds 0.095.
			m_display_multiplier += Mathf.Sign(delta) * Mathf.Min(m_change_multiplier_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));

			yield return new WaitForFixedUpdate();
		}

		// The snap removes the leftover fraction, since the loop stops once the rounded values
		// match.
		m_display_multiplier = m_multiplier_target_val;

		m_changing_multiplier = false;
	}
}
