/*
 * Scene entry point that gathers the scene's singleton managers, initialises them in a fixed
 * order, then drives their per-frame updates and saves their state on pause and quit. Start
 * fetches every instance, runs init on each one and loads saved data. It then initialises the UI
 * and post-initialises the game, and only after that sets m_has_inited so the pause handlers act.
 * save_instance_data and load_instance_data walk the same set of managers, each passing
 * m_scene_number, and saving ends with a forced flush of the save queue.
 */
using UnityEngine;

public class Main : MonoBehaviour 
{
	/// <summary>
	/// Passed to the game's init and to every save and load call, so data is kept per scene.
	/// </summary>
	[SerializeField] private int m_scene_number;

	private Player m_player;
	private LevelManager m_level_manager;
	private PaplinkoManager m_paplinko_manager;
	private PeggleManager m_peggle_manager;
	private GamePaplinko m_game_paplinko;
	private SpawnerPaplinko m_spawner_paplinko;
	private BackgroundManager m_background_manager;
	private CollectionSetManager m_collection_set_manager;
	private BonusManagerPaplinko m_bonus_manager_paplinko;
	private PuzzleManager m_puzzle_manager;
	private CameraEffectManager m_camera_effect_manager;
	private ParticleSystemManager m_particle_system_manager;
	private MissionSystemBase m_mission_system;
	private GameUIManagerPaplinko m_game_ui_manager;
	private SoundManager m_sound_manager;
	private PluginManager m_plugin_manager;
	private PurchaseManager m_purchase_manager;
	private MetricsManager m_metrics_manager;
	private DeviceSpecificsManager m_device_specifics_manager;

	/// <summary>
	/// Set at the very end of Start. Until then the pause handler neither saves nor restores, so a
	/// pause during startup does not save half-initialised state.
	/// </summary>
	private bool m_has_inited;

	public void Start()
	{
		RealTimeReplacement.set_start_time();
		PerformanceMonitor.end_load_timer();
		TimeHelper.TimeStruct time = TimeHelper.get_current_time_struct();
		SaveSystem.SetInt("logon_top_half", time.top_half);
		SaveSystem.SetInt("logon_bottom_half", time.bottom_half);

		// Start runs after every Awake in the scene, so singletons that register themselves in
		// Awake, such as LevelManager, are available here.
		m_player = Player.get_instance();
		m_level_manager = LevelManager.get_instance();
		m_collection_set_manager = CollectionSetManager.get_instance();
		m_bonus_manager_paplinko = BonusManagerPaplinko.get_instance_paplinko();
		m_spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		m_game_paplinko = GamePaplinko.get_instance_paplinko();
		m_paplinko_manager = PaplinkoManager.get_instance();
		m_game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		m_background_manager = BackgroundManager.get_instance();
		m_peggle_manager = PeggleManager.get_instance();
		m_puzzle_manager = PuzzleManager.get_instance();
		m_camera_effect_manager = CameraEffectManager.get_instance();
		m_particle_system_manager = ParticleSystemManager.get_instance();
		m_mission_system = MissionSystemBase.get_instance();
		m_sound_manager = SoundManager.get_instance();
		m_plugin_manager = PluginManager.get_instance();
		m_purchase_manager = PurchaseManager.get_instance();
		m_metrics_manager = MetricsManager.get_instance();
		m_device_specifics_manager = DeviceSpecificsManager.get_instance();

		// Platform services (plugins, purchases, device specifics, metrics, messages) are
		// initialised first, and none of them logs an error when absent.
		if(m_plugin_manager)
			m_plugin_manager.init();

		if(m_purchase_manager)
			m_purchase_manager.init();

		if(m_device_specifics_manager)
			m_device_specifics_manager.init();

		if(m_metrics_manager)
			m_metrics_manager.init();

		MessageManager message_manager = MessageManager.get_instance();
		if(message_manager)
			message_manager.init();

		PerformanceMonitor.log_load_time();

		if(m_game_paplinko)
		{
			// The game is initialised before the player and the other managers that receive it or
			// read its run count.
			m_game_paplinko.init(	m_scene_number, m_spawner_paplinko, m_game_ui_manager, m_paplinko_manager);
		}
		else
		{
			Debug.LogError("GamePaplinko not in scene");
		}

		// When no runs are recorded, a mission A/B group is drawn once and stored. A draw below
		// 0.25 gives A1, below 0.5 gives A2, and anything else gives B, so a draw of 0.3 lands in
		// A2 and B gets half of all players.
		if(m_game_paplinko.get_number_of_runs() <= 0)
		{
			float rand = Random.Range(0f, 1f);
			if(rand < 0.25f)
			{
				SaveSystem.SetString("ABTest::Missions", "A1");
				MetricsManager.log_event_with_parameters("ABTest::Missions", 
																					  "Case", "A1");
			}
			else if(rand < 0.5f)
			{
				SaveSystem.SetString("ABTest::Missions", "A2");
				MetricsManager.log_event_with_parameters("ABTest::Missions", 
				                                                                   "Case", "A2");		
			}
			else
			{
				SaveSystem.SetString("ABTest::Missions", "B");
				MetricsManager.log_event_with_parameters("ABTest::Missions", 
				                                          "Case", "B");		
			}
		}

		if(m_player)
		{
			m_player.init(	m_game_ui_manager, 
								m_level_manager, m_game_paplinko );
		}
		else
		{
			Debug.LogError("Player not in scene");
		}

		if(m_level_manager == null)
		{
			Debug.LogError("LevelManager not in scene");
		}

		if(m_paplinko_manager)
		{
			m_paplinko_manager.init(m_game_ui_manager);
		}
		else
		{
			Debug.LogError("PaplinkoManager not in scene");
		}

		if(m_bonus_manager_paplinko)
		{
			m_bonus_manager_paplinko.init(m_collection_set_manager, m_player);
		}
		else
		{
			Debug.LogError("BonusManager not in scene");
		}

		if(m_puzzle_manager)
		{
			m_puzzle_manager.init();
		}
		else
		{
			Debug.LogError("PuzzleManager not in scene");
		}

		if(m_spawner_paplinko)
		{
			m_spawner_paplinko.init(m_paplinko_manager);
		}
		else
		{
			Debug.LogError("SpawnerPaplinko not in scene");
		}

		if(m_sound_manager)
		{
			m_sound_manager.init();
		}
		else
		{
			Debug.LogError("SoundManager not in scene");
		}

		if(m_collection_set_manager)
		{
			m_collection_set_manager.init(	m_spawner_paplinko, m_puzzle_manager	);
		}
		else
		{
			Debug.LogError("CollectionSetManager not in scene");
		}

		if(m_peggle_manager)
		{
			m_peggle_manager.init(m_player);
		}
		else
		{
			Debug.LogError("PeggleManager not in scene");
		}

		if(m_mission_system)
		{
			m_mission_system.init();
		}
		else
		{
			Debug.LogError("MissionSystem not in scene");
		}
		// Unlike the other managers, a missing camera effect manager logs nothing.
		if(m_camera_effect_manager)
		{
			m_camera_effect_manager.init();
		}
		if(m_particle_system_manager)
		{
			m_particle_system_manager.init();
		}
		else
		{
			Debug.LogError ("ParticleSystemManager not in scene");
		}

		// Saved data is loaded after every manager's init but before the UI init and the game's
		// post_init, so those two start from restored state.
		load_instance_data();
		if(m_game_ui_manager)
		{
			m_game_ui_manager.init(	m_game_paplinko, m_player, m_level_manager,
			                        m_puzzle_manager, m_spawner_paplinko, m_bonus_manager_paplinko);
		}
		else
		{
			Debug.LogError("GameUIManager not in scene");
		}

		if(m_game_paplinko)
			m_game_paplinko.post_init(m_spawner_paplinko);

		// On a first run, posts a form with advertiser, device id, app id and platform fields to a
		// remote install tracker.
		if(m_game_paplinko.is_first_run())
		{
			WWWForm adxfrm = new WWWForm();
			adxfrm.AddField("adv_id", "YOUR_ADVERTISER_ID");
			adxfrm.AddField("udid", UnityHelper.get_android_id());
			adxfrm.AddField("app_id", "com.dalratec.Paplinko");
			adxfrm.AddField("platform", "android");

			WWW w = new WWW("http://ma.mkhoj.com/downloads/trackerV1", adxfrm);
		}

		m_has_inited = true;

		// The callback is registered before the server-time check starts, so the result reaches
		// cheat_detection_check.
		CheatDetection.register_server_time_checked_delegate(new System.Action<bool>(cheat_detection_check));

		CheatDetection.check_server_time();
	}

	private void Update()
	{	
		if(m_game_paplinko)
		{
			// The UI updates last each frame, after the game and the paplinko manager have
			// updated.
			m_game_paplinko.update(	m_player, m_game_ui_manager, 
													m_spawner_paplinko, m_puzzle_manager);
		}

		if(m_paplinko_manager)
			m_paplinko_manager.update();

		if(m_game_ui_manager)
		{
			m_game_ui_manager.update(m_game_paplinko, m_player, m_level_manager );
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Going to the background saves everything first, then closes pop-ups, then pauses the
		// game unless this is the first run.
		if(pause)
		{
			if(m_has_inited)
			{
				save_instance_data();

				if(m_game_ui_manager)
					m_game_ui_manager.close_pop_ups();

				if(!m_game_paplinko.is_first_run())
					m_game_paplinko.pause_game();

				// Runs are counted and metrics flushed only once a game has started, so pausing
				// before a game starts adds no run.
				if( GamePaplinko.has_game_started() )
				{
					m_game_paplinko.increment_number_of_runs();
					m_game_paplinko.application_paused_or_quit();
					PerformanceMonitor.log_average_fps();
					MetricsManager.log_metrics();
				}
			}
		}
		else
		{
			if(m_has_inited)
			{
				// On resume the server time is checked again; the puzzle completion check and the
				// UI's return from pause run only after the first run.
				CheatDetection.check_server_time();

				if(m_puzzle_manager!= null && !m_game_paplinko.is_first_run())
					m_puzzle_manager.check_current_puzzle_completed();//if last puzzle completed add to user's collection

				if(m_game_ui_manager!= null&& !m_game_paplinko.is_first_run())
					m_game_ui_manager.return_from_pause(m_player);

				if(m_plugin_manager)
					m_plugin_manager.init_flurry();
			}
		}
	}

	/// <summary>
	/// Quit saves without the m_has_inited check that the pause handler uses.
	/// </summary>
	private void OnApplicationQuit()
	{
		save_instance_data();
		m_game_paplinko.application_paused_or_quit();
		PerformanceMonitor.log_average_fps();
		MetricsManager.log_metrics();
	}

	private void save_instance_data()
	{
		// Log-off time is recorded before any manager saves.
		Player.set_log_off_time(m_scene_number);

		if(m_player)
			m_player.save_instance_data(m_scene_number);

		if(m_game_paplinko)
			m_game_paplinko.save_instance_data(m_scene_number);

		if(m_collection_set_manager)
			m_collection_set_manager.save_instance_data(m_scene_number);

		if(m_puzzle_manager)
			m_puzzle_manager.save_instance_data(m_scene_number);

		if(m_spawner_paplinko)
			m_spawner_paplinko.save_instance_data(m_scene_number);

		if(m_peggle_manager)
			m_peggle_manager.save_instance_data(m_scene_number);

		if(m_mission_system)
			m_mission_system.save_instance_data(m_scene_number);

		if(m_game_ui_manager)
			m_game_ui_manager.save_instance_data(m_scene_number);

		if(m_bonus_manager_paplinko)
			m_bonus_manager_paplinko.save_instance_data(m_scene_number);

		if(m_background_manager)
			m_background_manager.save_instance_data(m_scene_number);

		if(m_paplinko_manager)
			m_paplinko_manager.save_instance_data(m_scene_number);

		if(m_sound_manager)
			m_sound_manager.save_instance_data();

		// Called last, so the flush follows every manager's writes above.
		SaveSystem.force_save_queue();
	}

	private void load_instance_data()
	{
		// The game loads first and the player second; the rest follow close to the save order,
		// with the paplinko manager moved ahead of the spawner.
		if(m_game_paplinko)
			m_game_paplinko.load_instance_data(m_scene_number);

		if(m_player)
			m_player.load_instance_data(m_scene_number);

		if(m_collection_set_manager)
			m_collection_set_manager.load_instance_data(m_scene_number);

		if(m_puzzle_manager)
			m_puzzle_manager.load_instance_data(m_scene_number);

		if(m_paplinko_manager)
			m_paplinko_manager.load_instance_data(m_scene_number);

		if(m_spawner_paplinko)
			m_spawner_paplinko.load_instance_data(m_scene_number);

		if(m_peggle_manager)
			m_peggle_manager.load_instance_data(m_scene_number);

		if(m_mission_system)
			m_mission_system.load_instance_data(m_scene_number);

		if(m_game_ui_manager)
			m_game_ui_manager.load_instance_data(m_scene_number);

		if(m_bonus_manager_paplinko)
			m_bonus_manager_paplinko.load_instance_data(m_scene_number);

		if(m_background_manager)
			m_background_manager.load_instance_data(m_scene_number);

		if(m_sound_manager)
			m_sound_manager.load_instance_data();
	}

	private void cheat_detection_check(bool detected)
	{
		// Only a positive detection is logged; a false result does nothing.
		if(detected)
			MetricsManager.log_cheating_event();
	}
}
