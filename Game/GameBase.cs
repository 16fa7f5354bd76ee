using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public abstract class GameBase : MonoBehaviour 
{
	protected const string CONSUMABLE_NAME = "Ball";

	public enum TimeUnits
	{
		second,
		minute,
		hour
	}

	public enum GameVersion
	{
		BOTH,
		RED,
		BLUE
	}

	public delegate bool GetBoolDelegate();
	public delegate int GetIntDelegate();
	public delegate float GetFloatDelegate();
	public delegate string GetStringDelegate();

	public delegate void BoolValueChangedDelegate(bool new_value);
	public delegate void IntValueChangedDelegate(int new_value);
	public delegate void Int3ValueChangedDelegate(int new_value, int new_value2, int new_value3);
	public delegate void FloatValueChangedDelegate(float new_value);
	public delegate void IntValueChangedWithBoolDelegate(int new_value, bool toggle);
	public delegate void NoArgumentDelegate();
	public delegate void UpdateVersionDelegate(float from_version, float to_version);

	[SerializeField]
	protected string m_game_name;

	//in game time is stopped when game physics are stopped. 
	//we use in game time to determine when powerups, ect, end.
	private static float s_in_game_time;
	private static GameBase.TimeUnits s_online_time_unit;
	private static float s_online_time_per_consumable = 60f;
	private static float s_offline_time_per_consumable = 15f;
	private static GameBase.TimeUnits s_offline_time_unit = TimeUnits.minute;
	protected static float s_version = 1.3f;
	private static float s_in_game_delta_time = -1f;
	private static float s_cached_inverse_time_dilation = 1.0f;

	[SerializeField]
	private GameObject m_parent_while_running;
	[SerializeField]
	private AchievementSystem m_achievement_manager;
	private float m_online_regen_rate = 60f;
	private float m_offline_regen_rate = 15f;
	[SerializeField]
	protected int m_consumable_limit = 40;
	[SerializeField]
	protected int m_consumable_start = 80;

	protected Camera m_main_camera;
	protected float m_consumable_timer;
	protected float m_consumable_timer_start_val;
	protected int m_number_of_runs;
	protected static int s_scene_number;

	protected bool m_is_paused = false;
	protected System.Action<bool> m_paused_delegate;
	protected int[] m_currency_values;
	protected int[] m_currency_spawn_percentages;
	protected UpdateVersionDelegate m_update_version_event;


	private static GameBase s_instance;

	public void Awake()
	{
		// The first GameBase to wake becomes the singleton. Any later ones are only reported as
		// errors.
		if (!s_instance)
			s_instance = this;
		else
			Debug.LogError("More than one GameBase in scene");
	}

	public static GameBase get_instance()
	{
		return s_instance;
	}

	public abstract void enable_game_input();
	public abstract void disable_game_input();
	protected abstract void pause_game_simulation(bool pause, bool hide_game_objs);

	public virtual void init(int scene_number)
	{
		// These keys use the scene number passed in to this init.
		m_online_regen_rate = SaveSystem.GetFloat("scene_" + scene_number + "::consumable_online_regen_rate", get_default_online_time_per_consumable());
		m_offline_regen_rate = SaveSystem.GetFloat("scene_" + scene_number + "::consumable_offline_regen_rate", get_default_offline_time_per_consumable());
		s_scene_number = scene_number;
		
		// The online timer period depends on the regen rate just loaded. The default is 60
		// minutes, which gives 3600 seconds.
		m_consumable_timer_start_val =  calulate_online_consumable_rate_in_seconds();
		m_consumable_timer = m_consumable_timer_start_val;
		m_number_of_runs = SaveSystem.GetInt("GameBase::number_of_runs", 0);
		// The saved value is the count before this run plus one. is_first_run stays true for this
		// whole session.
		SaveSystem.SetInt("GameBase::number_of_runs", m_number_of_runs + 1);
		m_main_camera = gameObject.GetComponent<Camera>();

		if (m_parent_while_running)
		{
			transform.parent = m_parent_while_running.transform;
		}
		if (m_achievement_manager)
		{
			m_achievement_manager.init();
		}
		// Setting this to 0 ends the fallback to Time.deltaTime in get_in_game_delta_time.
		s_in_game_delta_time = 0.0f;
	}

	public virtual void post_init(SpawnerBase spawner_base)
	{
		//cache off some commonly used values.
		//like currency amounts and drop percentages.
		if (spawner_base)
		{
			ItemBase[] currency_values = spawner_base.get_item_base_array_of_type(ItemBase.ItemType.ITEM_CURRENCY);

			if (currency_values != null)
			{
				//currency items are in the order that we want them.
				m_currency_values = new int[currency_values.Length];
				m_currency_spawn_percentages = new int[currency_values.Length];
				//add the percentages because they are relative.
				for (int i = 0; i < currency_values.Length; i++)
				{
					m_currency_values[i] = currency_values[i].get_item_identifier();
					m_currency_spawn_percentages[i] = currency_values[i].get_percent_chance();
					// The percentages are relative, so they are stored as running totals. For
					// example, inputs of 50, 30 and 20 become 50, 80 and 100, ready for a
					// cumulative roll.
					if (i > 0)
						m_currency_spawn_percentages[i] += m_currency_spawn_percentages[i - 1];
				}
			}
		}
	}

	public void increment_number_of_runs()
	{
		m_number_of_runs++;
		SaveSystem.SetInt("GameBase::number_of_runs", m_number_of_runs + 1);
	}

	//game's update manager, changes to the vaiables of the game its self dont happen here
	//change the variables in GameSimulatorBase
	public virtual void update(Player player, GameUIManager game_ui_mgr)
	{
		//make sure the timer only ticks is the game is running
		if (Time.timeScale >= 0.01)
		{
			//ticks down
			m_consumable_timer -= get_real_delta_time();

			if (m_consumable_timer <= 0f)
			{
				//resets the timer to the default start value
				m_consumable_timer = m_consumable_timer_start_val;

				// The regen sound and animation play only when a ball was actually added, for
				// example when the player is not already at the cap.
				if (player && player.increment_current_consumable(1, true, true) && game_ui_mgr)
				{
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "OnlineRegen10", 1);
					if (GameUIManagerPaplinko.get_instance_paplinko() != null && GameUIManagerPaplinko.get_instance_paplinko().is_main_panel_current_and_active())
					{
						SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_CONSUMABLE_REGENERATED);
					}
					game_ui_mgr.play_regen_animation();
					game_ui_mgr.pulsate_text_of_type(GameUIManager.TextMeshType.CONSUMABLE_COUNT, 1.0f);
				}
			}
		}
		// In-game time only advances while the main panel is current and active. Any other panel
		// freezes powerup timers.
		if (game_ui_mgr && game_ui_mgr.is_main_panel_current_and_active())
		{
			s_in_game_delta_time = Time.deltaTime;
			s_in_game_time += s_in_game_delta_time;
		}
		else
		{
			s_in_game_delta_time = 0.0f;
		}
	}

	public void pause_game()
	{
		pause_game(false);
	}

	public void pause_and_hide_game()
	{
		pause_game(true);
	}

	public void unpause_game()
	{
		unpause_game(true);
	}

	public void pause_game(bool hide_game_objs)
	{
		m_is_paused = true;
		if (m_paused_delegate != null)
		{
			m_paused_delegate(true);
		}
		pause_game_simulation(true, hide_game_objs);
	}

	public void unpause_game(bool hide_game_objs)
	{
		m_is_paused = false;
		if (m_paused_delegate != null)
		{
			m_paused_delegate(false);
		}
		pause_game_simulation(false, hide_game_objs);
	}

	public bool is_paused()
	{
		return m_is_paused;
	}

	public void register_paused_delegate(System.Action<bool> paused_delegate)
	{
		m_paused_delegate += paused_delegate;
	}

	public void unregister_paused_delegate(System.Action<bool> paused_delegate)
	{
		m_paused_delegate -= paused_delegate;
	}

	public static float get_in_game_time()
	{
		return s_in_game_time;
	}

	/// <summary>
	/// Gets the in game delta time, falling back to the frame delta time before the game is initialized
	/// </summary>
	public static float get_in_game_delta_time()
	{
		return (s_in_game_delta_time < 0) ? Time.deltaTime : s_in_game_delta_time;
	}

	public static void set_game_time_dilation(float new_scale) 
	{
		if (!MathHelper.ApproxEqual(new_scale, 0.0f))
		{
			// The inverse is cached so get_real_delta_time can undo dilation with a single
			// multiply. Zero is rejected because it would divide by zero.
			s_cached_inverse_time_dilation = 1.0f/new_scale;
			Time.timeScale = new_scale;
		}
		else
		{
			Debug.LogError("Attempting to change time scale to zero");
		}
	}

	/// <summary>
	/// Gets the real delta time for frame independent calculations, taking into account time dilation
	/// </summary>
	public static float get_real_delta_time()
	{
		return Time.deltaTime * s_cached_inverse_time_dilation;
	}

	public IEnumerator wait_for_in_game_seconds(float how_long)
	{
		float end_timestamp = s_in_game_time + how_long;
		while(s_in_game_time < end_timestamp)
		{
			// The wait is driven by in-game time, so it stalls for as long as the main panel is
			// not active.
			yield return new WaitForEndOfFrame();
		}
	}

	public float calulate_online_consumable_rate_in_seconds()
	{
		return calculate_consumable_rate_in_seconds(get_online_time_per_consumable(), get_online_time_unit());
	}

	public float calulate_offline_consumable_rate_in_seconds()
	{
		return calculate_consumable_rate_in_seconds(get_offline_time_per_consumable(), get_offline_time_unit());
	}

	public static float calculate_consumable_rate_in_seconds(float rate, TimeUnits unit)
	{
		// The enum order is second = 0, minute = 1, hour = 2, so 60 raised to the unit gives the
		// seconds per unit. For example, 15 minutes gives 60^1 * 15 = 900 seconds.
		float unit_conversion = Mathf.Pow(MathHelper.NUM_SECONDS_IN_A_MINUTE, (int)unit);
		return  (unit_conversion * rate);
	}

	public float get_online_time_per_consumable()
	{
		return m_online_regen_rate;
	}

	public static float get_default_online_time_per_consumable()
	{
		return s_online_time_per_consumable;
	}

	public static TimeUnits get_online_time_unit()
	{
		return s_online_time_unit;
	}

	public float get_offline_time_per_consumable()
	{
		return m_offline_regen_rate;
	}

	public static float get_default_offline_time_per_consumable()
	{
		return s_offline_time_per_consumable;
	}

	public static TimeUnits get_offline_time_unit()
	{
		return s_offline_time_unit;
	}

	public string get_game_name()
	{
		return m_game_name;
	}

	public static string get_consumable_name()
	{
		return CONSUMABLE_NAME;
	}

	public int get_consumable_limit()
	{
		return m_consumable_limit;
	}

	public int get_consumable_start()
	{
		return m_consumable_start;
	}

	public float get_consumable_timer()
	{
		return m_consumable_timer;
	}

	public int get_consumable_timer_int()
	{
		return Mathf.CeilToInt(m_consumable_timer);
	}

	public Camera get_main_camera()
	{
		return m_main_camera;
	}

	public int get_number_of_runs()
	{
		return m_number_of_runs;
	}

	public static int get_scene_number_static()
	{
		return s_scene_number;
	}

	public bool is_first_run()
	{
		return m_number_of_runs == 0;
	}

	public virtual void save_instance_data(int scene_number)
	{
		if (m_achievement_manager)
			m_achievement_manager.save_instance_data(scene_number);
	}
	
	public virtual void load_instance_data(int scene_number)
	{
		if (m_achievement_manager)
			m_achievement_manager.load_instance_data(scene_number);
	}

	public void check_versioning()
	{
		//find our version.
		float previous_version = SaveSystem.GetFloat("game_version", 0f);
		//do an update if needed.
		if (previous_version != s_version)
		{
			update_version(previous_version, s_version);
			//update our version.
			SaveSystem.SetFloat("game_version", s_version);
		}
	}

	public void register_update_version_delegate(UpdateVersionDelegate callback)
	{
		m_update_version_event += callback;
	}

	protected virtual void update_version(float from_version, float to_version)
	{
		//for derived games to handle.
		if (m_update_version_event != null)
		{
			m_update_version_event(from_version, to_version);
		}
	}

	/// <summary>
	/// Takes last logoff time and checks that against the offline regen rate.
	/// Applies any regenerated consumables to the game and outputs then into out param regened_consumables
	/// Relatively expensive to run because we only need regened_consuampbles
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="regened_consumables">Regened consumables.</param>
	public static int regen_consumables(Player player, int scene, out int regened_consumables)
	{
		TimeHelper.TimeStruct logoff_time = new TimeHelper.TimeStruct();
		TimeHelper.TimeStruct current_time = TimeHelper.get_current_time_struct();
		logoff_time.top_half = SaveSystem.GetInt("scene" + scene + "::last_logoff_top", 0);
		logoff_time.bottom_half = SaveSystem.GetInt("scene" + scene + "::last_logoff_bot", 0);

		//haven't logged off in this scene.
		if (logoff_time.top_half == 0 && logoff_time.bottom_half == 0)
		{
			// With no saved logoff for this scene, the elapsed time is zero, so nothing
			// regenerates.
			logoff_time = current_time;
		}

		float time_difference = TimeHelper.get_time_difference_in_seconds(logoff_time);
		float consumable_rate = SaveSystem.GetFloat("scene_" + scene + "::consumable_offline_regen_rate", get_default_offline_time_per_consumable());
		consumable_rate = calculate_consumable_rate_in_seconds(consumable_rate, get_offline_time_unit());

		// A negative difference, for example when the clock was set back, is clamped to 0. For
		// example, 2000 seconds at a 900-second rate gives 2 balls.
		regened_consumables = Mathf.Max(0, (int)(time_difference / consumable_rate));

		int consumable_count = SaveSystem.GetInt("scene" + scene + "::m_current_consumable_count", -1);

		int max_consumables = SaveSystem.GetInt("scene" + scene + "::max_consumables", 0);
		// Regen only applies below the saved maximum. A count of -1 means no count has been saved
		// for this scene yet.
		if (consumable_count >= 0 && consumable_count < max_consumables)
		{
			if (player)
			{
				//player will increment and save into SaveSystem.
				player.increment_current_consumable(regened_consumables, true, true);
				if (regened_consumables > 0)
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "OfflineRegen", Mathf.Min(max_consumables - consumable_count, regened_consumables));
				consumable_count = player.get_current_consumable_count();
			}
			else
			{
				//check cap, the player is not doing this for us and we don't want to store the value past the cap
				//because the prefabs for plinko hoppers tend to cap at 0 if negative.  We don't want to give ball spammmerz
				consumable_count += Mathf.Min(max_consumables - consumable_count, regened_consumables); 
				SaveSystem.SetInt("scene" + scene + "::m_current_consumable_count", consumable_count);
			}
		}

		//reset the logoff time
		SaveSystem.SetInt("scene" + scene + "::last_logoff_top", current_time.top_half);
		SaveSystem.SetInt("scene" + scene + "::last_logoff_bot", current_time.bottom_half);

		return consumable_count;
	}
}
