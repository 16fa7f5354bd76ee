/*
 * Drives a looping sequence of missions. m_mission_loop lists mission types in order; each
 * non-gimmick type maps to one MissionDescription in m_mission_descriptions_sorted, and Gimmick
 * entries are handed to m_gimmick_missions. init must run before load_instance_data, because
 * loading either resumes the saved index, which reads the sorted array, or waits until the player
 * reaches m_level_missions_start. Subclasses report progress through increment_update_mission or
 * set_update_mission, and the gimmick list reports through the callbacks passed in init. Reaching
 * a target calls end_mission, which awards points, advances the index, pauses updates briefly and
 * starts the next mission; skip_mission also advances the index. Listeners subscribe through the
 * register methods.
 */
using UnityEngine;

public abstract class MissionSystemBase : MonoBehaviour
{
	#region Helper Classes and Enums

	/// <summary>
	/// NON_GIMMICK_SIZE counts the types before it and sizes the sorted array. Gimmick and Tutorial
	/// lie outside that range, so the range checks send them to other branches, and a Tutorial
	/// entry in the loop is simply passed over by start_mission.
	/// </summary>
	public enum MissionTypes
	{
		Ball_Score = 0,
		Ball_Hit,
		Coin,
		Multiplier,
		Peg,
		Prize,
		Point,
		Score,

		NON_GIMMICK_SIZE,

		Gimmick = 20,
		Tutorial,
	}

	public delegate void MissionDelegate(MissionTypes mission_type);

	/// <summary>
	/// The serialized fields configure how the target grows with repeated completions. The
	/// NonSerialized fields hold runtime state, and of these only current_amount and
	/// times_completed are saved.
	/// </summary>
	[System.Serializable]
	protected class MissionDescription
	{
		public MissionTypes mission_type = MissionTypes.Gimmick;
		public string mission_description = string.Empty;
		public float start_completion_amount = 1f;
		public float increment_completion_amount = 1f;
		public float maximum_completion_amount = 20f;
		public float reset_completion_amount = 10f;
		
		[System.NonSerialized]
		public float current_completion_amount = 0;
		[System.NonSerialized]
		public float current_amount = 0;
		[System.NonSerialized]
		public float current_display_completion_amount = 0;
		[System.NonSerialized]
		public int times_completed = 0;
		[System.NonSerialized]
		public GameBase.NoArgumentDelegate set_up_mission_callbacks_delegate;

		public void save_instance_data(int scene)
		{
			// Keys are built from the enum member name, for example "Mission::Coin_curr_amount",
			// so renaming a member leaves its saved values unread.
			SaveSystem.SetFloat("Mission::" + mission_type + "_curr_amount", current_amount);
			SaveSystem.SetInt("Mission::" + mission_type + "_times_comp", times_completed); 
		}

		public void load_instance_data(int scene)
		{
			current_amount = SaveSystem.GetFloat("Mission::" + mission_type + "_curr_amount", current_amount);
			times_completed = SaveSystem.GetInt("Mission::" + mission_type + "_times_comp", times_completed);
		}
	}
	#endregion
	#region Serialized Members
	private const float MISSION_VERSION = 1f;
	[SerializeField]
	protected int m_level_missions_start = 5;
	[SerializeField]
	private MissionTypes[] m_mission_loop;
	[SerializeField]
	private MissionDescription[] m_mission_descriptions;
	[SerializeField]
	private int m_missions_before_skip = 5;
	[SerializeField]
	private float m_time_between_missions = 0.5f;
	[SerializeField]
	private int m_mission_points_per_paplinko_bucks = 10;
	[SerializeField]
	private GimmickMissionList m_gimmick_missions;
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_mission_achievements;
	#endregion
	#region Private Members
	private static MissionSystemBase s_instance = null;
	private int m_mission_points = 0;
	private int m_missions_since_skip = 0;

	/// <summary>
	/// Indexed by the MissionTypes value. A slot stays null when no description of that type is
	/// configured, and start and resume pass over such loop entries.
	/// </summary>
	protected MissionDescription[] m_mission_descriptions_sorted;
	private int m_current_mission_index = 0;
	private int m_number_of_missions_completed = 0;

	/// <summary>
	/// Each skip requested with coming_from_mission_init adds one. Each one makes start_mission
	/// skip saving the index and firing the started delegate once.
	/// </summary>
	private int m_missions_skipped_coming_from_init_mission = 0;

	#region Mission Delegates
	private bool m_mission_system_started = false;
	private GameBase.NoArgumentDelegate m_mission_started_delegate;
	private GameBase.NoArgumentDelegate m_mission_resumed_delegate;
	private GameBase.NoArgumentDelegate m_mission_updated_delegate;
	private GameBase.NoArgumentDelegate m_gained_paplinko_buck_delegate;
	private GameBase.NoArgumentDelegate m_mission_system_initialized_delegate;
	protected GameBase.NoArgumentDelegate m_skipped_mission_behavior_delegate;
	private MissionDelegate m_mission_ended_delegate;
	private MissionDelegate m_mission_skipped_delegate;
	#endregion

	/// <summary>
	/// Holds the description that has just met its target until the next mission is started. While
	/// set, further updates to that description are ignored.
	/// </summary>
	private MissionDescription m_last_mission_completed = null;
	/// <summary>
	/// A Time.time value; can_update_mission stays false until the current time passes it.
	/// </summary>
	private float m_time_until_missions_register = 0;
	#endregion
	#region Public Methods and Properties
	/// <summary>
	/// The first instance becomes the shared one. Any later instance only logs an error, and
	/// get_instance keeps returning the first.
	/// </summary>
	public void Awake()
	{
		if (null == s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one MissionSystemBase in scene");
		}
	}
	
	public static MissionSystemBase get_instance()
	{
		return s_instance;
	}
	
	public virtual void init()
	{
		m_mission_descriptions_sorted = new MissionDescription[(int) MissionTypes.NON_GIMMICK_SIZE];
		for (int i = 0; i < m_mission_descriptions.Length; i++)
		{
			if (MathHelper.within((int) m_mission_descriptions[i].mission_type, 0, (int) MissionTypes.NON_GIMMICK_SIZE))
			{
				// If two descriptions share a type, the later one in the array takes the slot.
				m_mission_descriptions_sorted[(int) m_mission_descriptions[i].mission_type] = m_mission_descriptions[i];
			}
		}
		// The gimmick list gets the same end, update and can-update hooks, so gimmick completions
		// also pass through end_mission and the between-missions pause.
		m_gimmick_missions.init(end_mission, call_mission_updated_delegate, can_update_mission);
	}

	/// <summary>
	/// Works from m_current_mission_index, not from its argument, so callers set the index before
	/// calling.
	/// </summary>
	private void start_mission(int index)
	{
		if (MathHelper.within((int) m_mission_loop[m_current_mission_index], 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			MissionDescription description = m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]];
			
			if (null == description)
			{
				go_to_next_mission();
				return;
			}

			// The target is recomputed from times_completed on every start, so each completion
			// raises the next target.
			set_mission_completion_amount(description);
			description.current_amount = 0;
			if (null != description.set_up_mission_callbacks_delegate)
			{
				description.set_up_mission_callbacks_delegate.Invoke();
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			if (false == m_gimmick_missions.start_mission())
			{
				go_to_next_mission();
				return;
			}
			// The gimmick skip is added to the skip delegate here and cleared after one skip
			// invocation or when the gimmick ends, so each started gimmick is skipped at most once.
			m_skipped_mission_behavior_delegate += m_gimmick_missions.skip_current_mission;
		}
		else
		{
			go_to_next_mission();
			return;
		}
		
		// A start that follows a skip requested during mission setup is not saved or announced.
		// Instead, one pending skip is consumed.
		if (0 == m_missions_skipped_coming_from_init_mission)
		{
			SaveSystem.SetInt("Mission::current_index", m_current_mission_index);
			if (null != m_mission_started_delegate)
			{
				m_mission_started_delegate.Invoke();
			}
		}
		else
		{
			--m_missions_skipped_coming_from_init_mission;
		}
		// Clears the guard that set_update_mission sets, so the new mission can accept updates.
		m_last_mission_completed = null;
	}
	
	private void resume_mission(int index)
	{
		// Guards against a saved index beyond a shortened loop. For example, a saved index of 7
		// with a loop of length 5 becomes 4.
		m_current_mission_index = Mathf.Clamp(index, 0, m_mission_loop.Length - 1);
		if (MathHelper.within((int) m_mission_loop[m_current_mission_index], 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			MissionDescription description = m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]];
			// Unlike start_mission, current_amount is kept, so loaded progress survives a resume;
			// a loop entry with no matching description is passed over as in start_mission.
			if (null == description)
			{
				go_to_next_mission();
				return;
			}
			set_mission_completion_amount(description);
			if (null != description.set_up_mission_callbacks_delegate)
			{
				description.set_up_mission_callbacks_delegate.Invoke();
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			if (false == m_gimmick_missions.start_mission())
			{
				go_to_next_mission();
				return;
			}
			m_skipped_mission_behavior_delegate += m_gimmick_missions.skip_current_mission;
		}
		if (null != m_mission_resumed_delegate)
		{
			m_mission_resumed_delegate.Invoke();
		}
	}

	private void set_mission_completion_amount(MissionDescription mission)
	{
		// Example with start 1, increment 1, maximum 20 and reset 10: increments = ceil(19 / 1) +
		// 1 = 20, so completions 0 to 19 give targets from 1 up to 20.
		int increments = Mathf.CeilToInt((mission.maximum_completion_amount - mission.start_completion_amount) / mission.increment_completion_amount) + 1;
		if (mission.times_completed < increments)
		{
			mission.current_completion_amount = Mathf.Min(mission.start_completion_amount + mission.increment_completion_amount * mission.times_completed, mission.maximum_completion_amount);
		}
		else
		{
			// Continuing the example: reset_increments = ceil(9 / 1) + 1 = 10. Completion 20 gives
			// 10 + (0 % 10) = 10, completion 29 gives 19, and completion 30 wraps back to 10, so
			// targets cycle from 10 to 19 and are capped by the maximum.
			int reset_increments = Mathf.CeilToInt((mission.reset_completion_amount - mission.start_completion_amount) / mission.increment_completion_amount) + 1;
			mission.current_completion_amount = Mathf.Min(mission.reset_completion_amount + mission.increment_completion_amount * ((mission.times_completed - increments) % reset_increments), mission.maximum_completion_amount);
		}
	}

	/// <summary>
	/// A skip requested during setup only counts toward the start-time suppression. A player-driven
	/// skip resets the skip counter, runs the one-shot skip behaviour and notifies listeners. Both
	/// kinds clear a non-gimmick mission's progress and advance the index.
	/// </summary>
	public void skip_mission(bool coming_from_mission_init)
	{
		if (coming_from_mission_init)
		{
			m_missions_skipped_coming_from_init_mission++;
		}
		else
		{
			m_missions_since_skip = 0;
			if (null != m_skipped_mission_behavior_delegate)
			{
				m_skipped_mission_behavior_delegate.Invoke();
				m_skipped_mission_behavior_delegate = null;
			}
			if (null != m_mission_skipped_delegate)
			{
				m_mission_skipped_delegate.Invoke(m_mission_loop[m_current_mission_index]);
			}
		}

		if (MathHelper.within((int) m_mission_loop[m_current_mission_index], 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]].current_amount = 0;
		}

		go_to_next_mission();
	}

	protected void end_mission()
	{
		// One point is earned per completion. With 10 points per buck, the completion that raises
		// the points from 9 to 10 grants one premium currency and leaves 0 points.
		if (++m_mission_points >= m_mission_points_per_paplinko_bucks)
		{
			m_mission_points -= m_mission_points_per_paplinko_bucks;
			Player playa = Player.get_instance();
			if (null != playa)
			{
				playa.change_current_premium_currency(1, false);
				MetricsManager.log_aggregate_event("PaplinkoBuck::Gain5", "Type", 5, "Mission", 1);
			}
			if (null != m_gained_paplinko_buck_delegate)
			{
				m_gained_paplinko_buck_delegate.Invoke();
			}
		}
		// m_number_of_missions_completed is passed by ref, so this call can change the stored
		// count.
		AchievementSystem.check_achievement(ref m_number_of_missions_completed, 1, m_mission_achievements);

		if (MathHelper.within((int) m_mission_loop[m_current_mission_index], 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			// Progress is reset and the completion count is saved at once, before the next start
			// reads times_completed to compute the new target.
			m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]].current_amount = 0f;
			m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]].times_completed++;
			m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]].save_instance_data(GameBase.get_scene_number_static());
		}

		// Removing a handler that is not in a delegate has no effect in C#, so this is harmless
		// when the finished mission was not a gimmick.
		m_skipped_mission_behavior_delegate -= m_gimmick_missions.skip_current_mission;
		m_missions_since_skip++;
		SoundManager.play_sound_static(SoundItem.SoundEnum.SOUND_MISSION_COMPLETE);
		if (null != m_mission_ended_delegate)
		{
			m_mission_ended_delegate.Invoke(m_mission_loop[m_current_mission_index]);
		}
		go_to_next_mission();
	}

	protected void call_mission_updated_delegate()
	{
		if (null != m_mission_updated_delegate)
		{
			m_mission_updated_delegate();
		}
	}	

	protected bool increment_update_mission(MissionDescription mission, float amount_gained)
	{
		if (null != mission)
		{
			// The gain is added to the stored progress, then passed through the same checks as
			// setting the amount directly.
			return set_update_mission(mission, mission.current_amount + amount_gained);
		}
		return false;
	}
	
	protected bool set_update_mission(MissionDescription mission, float amount)
	{
		// Updates are dropped during the between-missions pause and for the description that has
		// just completed.
		if (can_update_mission() 
		    && null != mission 
		    && mission != m_last_mission_completed)
		{
			mission.current_amount = amount;
			call_mission_updated_delegate();
			if (mission.current_amount >= mission.current_completion_amount)
			{
				m_last_mission_completed = mission;
				end_mission();
				return true;
			}
		}
		return false;
	}

	public string get_current_mission_string()
	{
		if (MathHelper.within((int) m_mission_loop[m_current_mission_index], 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			MissionDescription description = m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]];
			if (null != description)
			{
				string returned_string = description.mission_description;
				// A display amount above zero overrides the real target in the text only;
				// completion is still checked against current_completion_amount.
				if (description.current_display_completion_amount > float.Epsilon)
				{
					returned_string = returned_string.Replace("\\total", description.current_display_completion_amount.ToString());
				}
				else
				{
					returned_string = returned_string.Replace("\\total", description.current_completion_amount.ToString());
				}
				returned_string = returned_string.Replace("\\amount", description.current_amount.ToString());
				// Example: "Hit \total peg(s)" with a target of 3 becomes "Hit 3 pegs"; with a
				// target of 1 it becomes "Hit 1 peg".
				returned_string = returned_string.Replace("(s)", (Mathf.Approximately(description.current_completion_amount, 1))? string.Empty : "s");
				return returned_string;
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			return m_gimmick_missions.get_mission_description();
		}
		return string.Empty;
	}
	
	public void get_current_mission_values(out float amount, out float display_completion_amount, out float completion_amount)
	{
		if (MathHelper.within((int) m_mission_loop[m_current_mission_index], 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			MissionDescription description = m_mission_descriptions_sorted[(int) m_mission_loop[m_current_mission_index]];
			if (null != description)
			{
				amount = description.current_amount;
				completion_amount = description.current_completion_amount;
				display_completion_amount = description.current_display_completion_amount;
				return;
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			m_gimmick_missions.get_current_mission_values(out amount, out display_completion_amount, out completion_amount);
			return;
		}
		amount = 0f;
		display_completion_amount = 0f;
		completion_amount = 0f;
	}

	private void go_to_next_mission()
	{
		// Wraps to 0 after the last entry, so the loop repeats indefinitely.
		if (++m_current_mission_index >= m_mission_loop.Length)
		{
			m_current_mission_index = 0;
		}
		// The pause is set before the next mission starts, so events within
		// m_time_between_missions of a mission change are not counted toward the new mission.
		set_mission_pause_for_time();
		start_mission(m_current_mission_index);
	}



	public int get_times_mission_type_completed(MissionTypes mission_type)
	{
		if (MathHelper.within((int) mission_type, 0, (int) MissionTypes.NON_GIMMICK_SIZE))
		{
			if (null != m_mission_descriptions_sorted[(int) mission_type])
			{
				return m_mission_descriptions_sorted[(int) mission_type].times_completed;
			}
		}
		else if (mission_type == MissionTypes.Gimmick)
		{
			return m_gimmick_missions.get_times_completed();
		}
		return 0;
	}

	public int get_current_mission_points()
	{
		return m_mission_points;
	}

	public int get_mission_points_to_paplinko_buck()
	{
		return m_mission_points_per_paplinko_bucks;
	}

	public bool can_update_mission()
	{
		return Time.time > m_time_until_missions_register;
	}

	public bool show_skip()
	{
		// True once at least m_missions_before_skip missions have been completed since the last
		// player skip.
		return m_missions_since_skip >= m_missions_before_skip;
	}
	
	public float get_time_between_missions()
	{
		return m_time_between_missions;
	}

	private void set_mission_pause_for_time()
	{
		m_time_until_missions_register = Time.time + m_time_between_missions;
	}

	public void register_mission_started_delegate(GameBase.NoArgumentDelegate mission_started)
	{
		m_mission_started_delegate += mission_started;
	}
	public void unregister_mission_started_delegate(GameBase.NoArgumentDelegate mission_started)
	{
		m_mission_started_delegate -= mission_started;
	}
	public void register_mission_ended_delegate(MissionDelegate mission_ended)
	{
		m_mission_ended_delegate += mission_ended;
	}
	public void unregister_mission_ended_delegate(MissionDelegate mission_ended)
	{
		m_mission_ended_delegate -= mission_ended;
	}
	public void register_mission_skipped_delegate(MissionDelegate mission_skipped)
	{
		m_mission_skipped_delegate += mission_skipped;
	}
	public void unregister_mission_skipped_delegate(MissionDelegate mission_skipped)
	{
		m_mission_skipped_delegate -= mission_skipped;
	}
	public void register_mission_resumed_delegate(GameBase.NoArgumentDelegate mission_resumed)
	{
		m_mission_resumed_delegate += mission_resumed;
	}
	public void unregister_mission_resumed_delegate(GameBase.NoArgumentDelegate mission_resumed)
	{
		m_mission_resumed_delegate -= mission_resumed;
	}
	public void register_mission_updated_delegate(GameBase.NoArgumentDelegate mission_updated)
	{
		m_mission_updated_delegate += mission_updated;
	}
	public void unregister_mission_updated_delegate(GameBase.NoArgumentDelegate mission_updated)
	{
		m_mission_updated_delegate -= mission_updated;
	}
	public void register_mission_gained_paplinko_buck_delegate(GameBase.NoArgumentDelegate gained_paplinko_buck_delegate)
	{
		m_gained_paplinko_buck_delegate += gained_paplinko_buck_delegate;
	}
	public void unregister_mission_gained_paplinko_buck_delegate(GameBase.NoArgumentDelegate gained_paplinko_buck_delegate)
	{
		m_gained_paplinko_buck_delegate -= gained_paplinko_buck_delegate;
	}
	
	
	public void register_mission_system_initialized_delegate(GameBase.NoArgumentDelegate mission_system_initialized)
	{
		m_mission_system_initialized_delegate += mission_system_initialized;
	}

	public void save_instance_data(int scene)
	{
		SaveSystem.SetFloat("Mission::version", MISSION_VERSION);
		SaveSystem.SetInt("Mission::num_miss_completed", m_number_of_missions_completed);
		SaveSystem.SetInt("Mission::current_index", m_current_mission_index);
		SaveSystem.SetInt("Mission::snc_skip", m_missions_since_skip);
		SaveSystem.SetInt("Mission::points", m_mission_points);

		foreach (MissionDescription description in m_mission_descriptions)
		{
			description.save_instance_data(scene);
		}
		m_gimmick_missions.save_instance_data(scene);
	}

	public void load_instance_data(int scene)
	{
		// A missing version key is read as the current version, so no upgrade step runs for fresh
		// saves.
		float version = SaveSystem.GetFloat("Mission::version", MISSION_VERSION);
		if (version < MISSION_VERSION)
		{
			update_version(version);
		}

		m_number_of_missions_completed = SaveSystem.GetInt("Mission::num_miss_completed", m_number_of_missions_completed);
		m_current_mission_index = SaveSystem.GetInt("Mission::current_index", m_current_mission_index);
		m_missions_since_skip = SaveSystem.GetInt("Mission::snc_skip", m_missions_since_skip);
		m_mission_points = SaveSystem.GetInt("Mission::points", m_mission_points);

		foreach (MissionDescription description in m_mission_descriptions)
		{
			description.load_instance_data(scene);
		}
		m_gimmick_missions.load_instance_data(scene);
		m_mission_achievements.init(m_number_of_missions_completed);

		Player playa = Player.get_instance();
		// Below the start level, the system waits for level_gained instead of resuming. If there
		// is no player, it resumes at once.
		if (null != playa && playa.get_current_level() < m_level_missions_start)
		{
			playa.register_level_gain_handler(level_gained);
		}
		else
		{
			resume_mission(m_current_mission_index);
			m_mission_system_started = true;
		}
	}
	public bool is_mission_system_started()
	{
		return m_mission_system_started;
	}
	public int get_mission_points()
	{
		return m_mission_points;
	}
	
	/// <summary>
	/// Points are spent only when enough are held, and listeners are then told through the updated
	/// delegate.
	/// </summary>
	public bool try_spend_mission_points(int points)
	{
		if (points <= m_mission_points)
		{
			m_mission_points -= points;
			if (null != m_mission_updated_delegate)
			{
				m_mission_updated_delegate.Invoke();
			}
			return true;
		}
		return false;
	}

	private void level_gained(int new_level)
	{
		if (new_level >= m_level_missions_start)
		{
			// The mission is started here rather than resumed, so progress at the saved index is
			// zeroed and the start is announced.
			start_mission(m_current_mission_index);
			m_mission_system_started = true;
			GameUIManagerPaplinko gui = GameUIManagerPaplinko.get_instance_paplinko();
			if (null != gui)
			{
				gui.add_star_event(StarManager.HelpItemType.MISSION_TIP);
				MetricsManager.log_event("HelperStar::MissionButtonPoint");
			}
			if (null != m_mission_system_initialized_delegate)
			{
				m_mission_system_initialized_delegate.Invoke();
			}
			Player playa = Player.get_instance();
			if (null != playa)
			{
				playa.unregister_level_gain_handler(level_gained);
			}
		}
	}
	#endregion

	#region Version Updating
	private void update_version(float old_version)
	{
		// Only stamps the current version; no saved values are converted.
		SaveSystem.SetFloat("Mission::version", MISSION_VERSION);
	}
	#endregion
}
