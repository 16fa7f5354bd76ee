/*
 * Collects gameplay and UI metrics and sends them to one of two places. In file mode they go into
 * an in-memory report that is written to Metrics.txt. Once enable_flurry_logging has switched the
 * shared state, they go into a queue that a coroutine drains into Flurry calls. init subscribes
 * handlers to button presses, mission outcomes and item spawns, restores saved aggregate counters
 * and starts that coroutine, so it has to run after Awake has set the singleton. Aggregate
 * counters batch frequent events; log_metrics saves them to AggregateMetrics.dat and the next init
 * reloads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetricsManager : MonoBehaviour
{
	public const string CATEGORY_PAPLINKO_BUCKS = "PaplinkoBuck";

	/// <summary>
	/// One running counter inside an aggregate event: str is the value being counted, such as
	/// "Prize", and val is the part of the count not yet reported.
	/// </summary>
	public class AggregateDescription
	{
		public string str;
		public int val;

		public AggregateDescription(string new_string, int new_int)
		{
			str = new_string;
			val = new_int;
		}
	}

	/// <summary>
	/// Only one destination is active at a time, and the values are always compared by equality,
	/// never combined as flags.
	/// </summary>
	private enum LoggingStates
	{
		LOG_TO_FILE						= 1,
		LOG_TO_FLURRY					= 2,
	}

	[SerializeField] private GameObject m_cheat_menu_object;
	/// <summary>
	/// This is static and starts in file mode, and only enable_flurry_logging changes it. Until
	/// that call, every method that queues for Flurry stays silent.
	/// </summary>
	private static LoggingStates m_logging_state = LoggingStates.LOG_TO_FILE;
	/// <summary>
	/// Guards log_metrics_with_flurry against re-entry while it runs.
	/// </summary>
	private bool m_logging_with_flurry = false;
	private bool m_metrics_enabled = true;
	/// <summary>
	/// Guards write_metrics_to_file against starting a second write while one is in progress.
	/// </summary>
	private bool m_is_writing = false;
	/// <summary>
	/// Set by log_cheating_event and read only when metrics are flushed in Flurry mode. Nothing
	/// here resets it.
	/// </summary>
	private static bool m_cheating_detected = false;

	private static MetricsManager s_instance;
	/// <summary>
	/// The report for file mode, nested as category, then subcategory, then event name, then text.
	/// The text is either appended lines or a running integer kept as a string.
	/// </summary>
	private Dictionary<string, Dictionary<string, Dictionary<string, string>>> m_categories = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
	/// <summary>
	/// Aggregate counters keyed by event name; each list holds the counters for the values counted
	/// under that event.
	/// </summary>
	private Dictionary<string, List<AggregateDescription>> m_aggregate_events = new Dictionary<string, List<AggregateDescription>>();
	/// <summary>
	/// Start times of timed events. Starting the same name again overwrites its time, and
	/// end_timed_event_internal reads the stored time.
	/// </summary>
	private Dictionary<string, TimeHelper.TimeStruct> m_timed_events = new Dictionary<string, TimeHelper.TimeStruct>();

	//Local object class for queueing metrics events
	private class QueuedEvent
	{
		public string name = string.Empty;
		/// <summary>
		/// Stays null for plain events, which is how process_event_queue chooses the Flurry
		/// overload without parameters.
		/// </summary>
		public Dictionary<string, string> parameters;

		public QueuedEvent(string name)
		{
			this.name = name;
		}

		public QueuedEvent(string name, Dictionary<string, string> parameters)
		{
			this.name = name;
			this.parameters = parameters;
		}
	}
	/// <summary>
	/// Filled by the log methods and drained by process_event_queue; every enqueue and dequeue
	/// happens inside m_queue_lock.
	/// </summary>
	private Queue<QueuedEvent> m_event_queue = new Queue<QueuedEvent>();
	private readonly object m_queue_lock = new object();
	/// <summary>
	/// These two fields throttle sending to at most 10 events every 0.5 seconds. A backlog of 25
	/// events is therefore sent as 10, 10 and 5 over about 1.5 seconds.
	/// </summary>
	private int m_max_events_per_update = 10;
	private float m_time_between_updates = 0.5f;

	/// <summary>
	/// The first instance to wake becomes the singleton. A later one only logs an error and is not
	/// destroyed, and static calls never reach it.
	/// </summary>
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one MetricsManager in scene");
		}
	}

	/// <summary>
	/// Handlers are registered only with the mission system and spawner instances that exist at the
	/// moment of this call. A missing one is skipped and not retried.
	/// </summary>
	public void init()
	{
		//Register button delegates
		UIButton.register_button_pressed_delegate(new UIButton.ButtonPressedDelegate(button_pressed));

		MissionSystemPaplinko paplinko_mission_system = MissionSystemPaplinko.get_instance_paplinko();
		if (paplinko_mission_system)
		{
			paplinko_mission_system.register_mission_ended_delegate(new MissionSystemBase.MissionDelegate(mission_ended));
			paplinko_mission_system.register_mission_skipped_delegate(new MissionSystemBase.MissionDelegate(mission_skipped));
		}

		//Register item spawn delegates
		SpawnerBase spawner = SpawnerBase.get_instance();
		if (spawner != null)
		{
			spawner.register_delegate_for_item_spawned(ItemBase.ItemType.ITEM_PRIZE, new ItemBase.ItemCallback(prize_spawned));
			spawner.register_delegate_for_item_spawned(ItemBase.ItemType.ITEM_PUZZLE, new ItemBase.ItemCallback(puzzle_spawned));
			spawner.register_delegate_for_item_spawned(ItemBase.ItemType.ITEM_CURRENCY, new ItemBase.ItemCallback(currency_spawned));
			spawner.register_delegate_for_item_spawned(ItemBase.ItemType.ITEM_BONUS, new ItemBase.ItemCallback(bonus_spawned));
		}

		load_aggregate_events();
		StartCoroutine(process_event_queue());
	}

	/// <summary>
	/// Returns null until some MetricsManager has run Awake.
	/// </summary>
	public static MetricsManager get_instance()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Each item-type handler adds 1 to a counter under Bucket::BucketSpawn10 with a threshold of
	/// 10. One event with Type=Prize is therefore queued per ten prize spawns.
	/// </summary>
	private void prize_spawned(ItemBase item)
	{
		log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "Prize", 1);
	}
	
	private void puzzle_spawned(ItemBase item)
	{
		log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "PuzzlePiece", 1);
	}
	
	/// <summary>
	/// Only item identifiers 5, 10 and 25 are counted; any other currency item produces no metric.
	/// </summary>
	private void currency_spawned(ItemBase item)
	{
		if (item.get_item_identifier() == 5)
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "Coins5", 1);
		}
		else if (item.get_item_identifier() == 10)
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "Coins10", 1);
		}
		else if (item.get_item_identifier() == 25)
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "Coins25", 1);
		}
	}
	
	/// <summary>
	/// Matching uses substrings of the spawned object's name and the first match wins. A name
	/// containing both "MissMultiplier" and "Random" counts as PurpleSlime, and unmatched bonus
	/// items are not counted.
	/// </summary>
	private void bonus_spawned(ItemBase item)
	{
		if (item.gameObject.name.Contains("MissMultiplier"))
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "PurpleSlime", 1);
		}
		else if (item.gameObject.name.Contains("MissScore"))
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "GreenSlime", 1);
		}
		else if (item.gameObject.name.Contains("Extra Balls 02"))
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "Balls2", 1);
		}
		else if (item.gameObject.name.Contains("Extra Balls 03"))
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "Balls3", 1);
		}
		else if (item.gameObject.name.Contains("Random"))
		{
			log_aggregate_event("Bucket::BucketSpawn10", "Type", 10, "BonusBox", 1);
		}
	}

	/// <summary>
	/// Maps the pressed object's name to an event, ignoring TapToSpawnCollider presses entirely.
	/// The ContextButton test uses Contains and runs before the exact-name tests, so any name
	/// containing "ContextButton" is handled there.
	/// </summary>
	public void button_pressed(GameObject button)
	{
		if (m_metrics_enabled && button.name != "TapToSpawnCollider")
		{
			if (button.name == "AchievementButton")
			{
				log_event("Achievement::PopupInteraction");
			}
			else if (button.name.Contains("ContextButton"))
			{
				// Stays empty when none of the four keywords match; the event is still queued,
				// with an empty ButtonType value.
				string button_type = string.Empty;
				if (button.name.Contains("Achievements"))
				{
					button_type = "achievements";
				}
				else if (button.name.Contains("Prizes"))
				{
					button_type = "prize";
				}
				else if (button.name.Contains("MoreGames"))
				{
					button_type = "moregames";
				}
				else if (button.name.Contains("Puzzle"))
				{
					button_type = "puzzle";
				}
				
				log_event_with_parameters("UI::ContextButtonPressed", "ButtonType", button_type);
			}
			else if (button.name == "Achievements")
			{
				log_event("UI::AchievementsButtonPressed");
			}
			else if (button.name == "Shop")
			{
				log_event("UI::ShopButtonPressed");
			}
			else if (button.name == "RespawnFreeBallsButton")
			{
				log_event_with_parameters("UI::FreeBallsButtonPressed", "Type", "OhNoScreen");
			}
			else if (button.name == "FREEConsumables")
			{
				log_event_with_parameters("UI::FreeBallsButtonPressed", "Type", "ShopScreen");
			}
			else if (button.name == "Menu")
			{
				log_event("UI::MenuButtonPressed");
			}
			else if (button.name == "OptionsButton")
			{
				log_event("UI::OptionsButtonPressed");
			}
			else if (button.name == "PrizesButton")
			{
				log_event("UI::PrizeButtonPressed");
			}
			else if (button.name == "PuzzleButton")
			{
				log_event("UI::PuzzleButtonPressed");
			}
			else if (button.name == "HelpButton")
			{
				log_event("UI::HelpButtonPressed");
			}
			else if (button.name == "Tab_07Effects")
			{
				log_event("UI::PowerButtonPressed");
			}
			else if (button.name == "HelpMenuButton")
			{
				log_event("UI::HelpMenuButtonPressed");
			}
			else if (button.name == "Mission")
			{
				log_event("UI::MissionButtonPressed");
			}
			else if (button.name == "MissionButton")
			{
				log_event("Mission::PopupInteraction");
			}
			else if (button.name == "PrizeLineButton")
			{
				log_event("Prize::PrizelineCompletePopupInteraction");
			}
			else if (button.name == "ItemButton")
			{
				// Walks the children of the button's parent, which include the button itself. It
				// logs once for the first child whose name contains BackgroundIcon or BallIcon,
				// and logs nothing if none does.
				foreach (Transform transform in button.transform.parent)
				{
					if (transform.name.Contains("BackgroundIcon"))
					{
						log_event("Shop::BackgroundPopupInteraction");
						break;
					}
					else if (transform.name.Contains("BallIcon"))
					{
						log_event("Shop::BallCharacterPopupInteraction");
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Logs only while the Paplinko mission system instance exists; mission_skipped has no such
	/// check.
	/// </summary>
	public void mission_ended(MissionSystemBase.MissionTypes type)
	{
		MissionSystemPaplinko paplinko_mission_system = MissionSystemPaplinko.get_instance_paplinko();
		if (paplinko_mission_system)
		{
			// Concatenating with string.Empty turns the enum value into its member name for the
			// MissionType parameter.
			log_event_with_parameters_internal("Mission::MissionCompleted", "MissionType", string.Empty + type);
		}
	}

	public void mission_skipped(MissionSystemBase.MissionTypes type)
	{
		log_event_with_parameters_internal("Mission::MissionSkipped", "MissionType", string.Empty + type);
	}

	/// <summary>
	/// Nothing in this class switches back to file mode. The change affects every method that
	/// checks for LOG_TO_FLURRY.
	/// </summary>
	public static void enable_flurry_logging()
	{
		m_logging_state = LoggingStates.LOG_TO_FLURRY;
	}

	/// <summary>
	/// Events of the newer Metrics API join the Flurry queue when their level is within the remote
	/// MetricsLevel setting.
	/// </summary>
	public void track_event(MetricEventData event_data, MetricsLevel level)
	{
		// Queues the event only when its level is less than or equal to ABVariables.MetricsLevel,
		// so raising that setting lets more levels through.
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY && level <= ABVariables.MetricsLevel)
		{
			QueuedEvent queued_event = new QueuedEvent(event_data.get_event_name(), event_data.get_parameters());
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}
		}
	}

	/// <summary>
	/// Only raises the flag. The cheat event itself is queued when log_metrics later runs in Flurry
	/// mode.
	/// </summary>
	public static void log_cheating_event()
	{
		m_cheating_detected = true;
	}

	#region Log Event Methods
	//
	// LOG EVENT
	//
	public static void log_event(string event_name)
	{
		// Every static wrapper in this class forwards to the singleton and does nothing when no
		// instance exists.
		if (s_instance)
		{
			s_instance.log_event_internal(event_name);
		}
	}
	/// <summary>
	/// Queues an event with no parameters; nothing reaches Flurry until process_event_queue
	/// dequeues it.
	/// </summary>
	public void log_event_internal(string event_name)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			QueuedEvent queued_event = new QueuedEvent(event_name);
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}
		}
	}
	public static void log_event(string event_name, bool timed)
	{
		if (s_instance)
		{
			s_instance.log_event_internal(event_name, timed);
		}
	}
	/// <summary>
	/// Only records or restarts the start time, and passing timed as false does nothing. The event
	/// itself is queued by end_timed_event_internal.
	/// </summary>
	public void log_event_internal(string event_name, bool timed)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			if (timed)
			{
				if (m_timed_events.ContainsKey(event_name))
				{
					m_timed_events[event_name] = TimeHelper.get_current_time_struct();
				}
				else
				{
					m_timed_events.Add(event_name, TimeHelper.get_current_time_struct());
				}
			}
		}
	}
	public static void end_timed_event(string event_name)
	{
		if (s_instance)
		{
			s_instance.end_timed_event_internal(event_name);
		}
	}
	/// <summary>
	/// Queues an event named after the timer, with a Time parameter holding TimeHelper's difference
	/// from the stored start as text; a difference of 95 gives Time="95". The start stays stored,
	/// so a later end measures from the same point. Unknown names are ignored.
	/// </summary>
	public void end_timed_event_internal(string event_name)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			if (m_timed_events.ContainsKey(event_name))
			{
				int time_in_seconds = TimeHelper.get_time_difference_in_seconds(m_timed_events[event_name]);

				log_event_with_parameters_internal(event_name, "Time", string.Empty + time_in_seconds);
			}
		}
	}

	/// <summary>
	/// Aggregate events reduce the amount of times we call FlurryLogEvent by counting individual events, and only
	/// calling that method when the total amount passed the aggretate_min parameter that is passed in. For example, 
	/// Using this method to count PurpleSlime spawns - adding 1 each time with an aggregate_min of 10, we will
	/// count up to 9 spawns before we call log_event_with_parameters() once, which is what ultimately logs the metrics
	/// method to Flurry.	
	/// </summary>
	/// <param name="event_name">Category name for the event, e.g. "AggregateBucketPlinko"</param>
	/// <param name="key_name">The key to the event, e.g. "Type"</param>
	/// <param name="aggregate_min">The minimum amount of events before we call log_event_with_parameters()</param>
	/// <param name="value_to_aggregate">Value to aggregate, e.g. "PurpleSlime"</param>
	/// <param name="amount_to_add">Amount to add to the current value, e.g. 1</param>
	public static void log_aggregate_event(string event_name, string key_name, int aggregate_min, string value_to_aggregate, int amount_to_add)
	{
		if (s_instance)
		{
			s_instance.log_aggregate_event_internal(event_name, key_name, aggregate_min, value_to_aggregate, amount_to_add);
		}
	}
	public void log_aggregate_event_internal(string event_name, string key_name, int aggregate_min, string value_to_aggregate, int amount_to_add)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			// A threshold of 0 bypasses counting: the event is queued at once, with an Amount
			// parameter equal to amount_to_add.
			if (aggregate_min == 0)
			{
				log_event_with_parameters_internal(event_name, key_name, value_to_aggregate, "Amount", string.Empty + amount_to_add);
			}
			else
			{
				List<AggregateDescription> queue = null;
				AggregateDescription desc = null;
				// Finds the counter for this value under the event name, creating the event's list
				// or the counter when either is new.
				if (m_aggregate_events.ContainsKey(event_name))
				{
					queue = m_aggregate_events[event_name];

					desc = queue.Find(delegate(AggregateDescription ad)
					{
						return ad.str.Equals(value_to_aggregate);
					});

					// if there's no desc, then a new event of a previously registered type is coming in. ex. BonusUsed:DropZoneRefill.
					// we have to add the desc to the queue, and then add the event.
					if (desc == null)
					{
						desc = new AggregateDescription(value_to_aggregate, 0);
						queue.Add(desc);
					}
				}
				else
				{
					queue = new List<AggregateDescription>();

					desc = new AggregateDescription(value_to_aggregate, 0);
					queue.Add(desc);

					m_aggregate_events.Add(event_name, queue);
				}

				// Each full threshold sends one event and subtracts the threshold, and the
				// remainder is kept. With aggregate_min 10, a counter at 9 plus 3 reaches 12,
				// sends one event and keeps 2. Adding 25 to 0 sends two events and keeps 5.
				desc.val += amount_to_add;

				while (desc.val >= aggregate_min)
				{
					// An empty key or value falls back to a plain event with no parameters.
					if (key_name.Length > 0 && value_to_aggregate.Length > 0)
					{
						// Event names containing "Distribution" also carry Amount set to
						// aggregate_min, so each sent event states how many occurrences it stands
						// for.
						if (event_name.Contains("Distribution"))
						{
							log_event_with_parameters_internal(event_name, key_name, value_to_aggregate, "Amount", string.Empty + aggregate_min);
						}
						else
						{
							log_event_with_parameters_internal(event_name, key_name, value_to_aggregate);
						}
					}
					else
					{
						log_event_internal(event_name);
					}

					desc.val -= aggregate_min;
				}
			}
		}
	}
	public static void log_event_with_parameters(string event_name, string key1, string value1)
	{
		if (s_instance)
		{
			s_instance.log_event_with_parameters_internal(event_name, key1, value1);
		}
	}
	/// <summary>
	/// The one-pair and two-pair overloads pad the call with empty keys. The three-pair version
	/// drops those, so only non-empty keys become parameters.
	/// </summary>
	public void log_event_with_parameters_internal(string event_name, string key1, string value1)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			log_event_with_parameters_internal(event_name, key1, value1, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}
	public static void log_event_with_parameters(string event_name, string key1, string value1, string key2, string value2)
	{
		if (s_instance)
		{
			s_instance.log_event_with_parameters_internal(event_name, key1, value1, key2, value2);
		}
	}
	public void log_event_with_parameters_internal(string event_name, string key1, string value1, string key2, string value2)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			log_event_with_parameters_internal(event_name, key1, value1, key2, value2, string.Empty, string.Empty);
		}
	}
	public static void log_event_with_parameters(string event_name, string key1, string value1, string key2, string value2, string key3, string value3)
	{
		if (s_instance)
		{
			s_instance.log_event_with_parameters_internal(event_name, key1, value1, key2, value2, key3, value3);
		}
	}
	/// <summary>
	/// Non-empty keys must differ from each other, because Dictionary.Add throws on a repeated key.
	/// </summary>
	public void log_event_with_parameters_internal(string event_name, string key1, string value1, string key2, string value2, string key3, string value3)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			// An event whose keys are all empty still gets an empty dictionary, so
			// process_event_queue sends it through the overload with parameters.
			Dictionary<string, string> parameters = new Dictionary<string, string>();

			if (key1.Length > 0)
			{
				parameters.Add(key1, value1);
			}

			if (key2.Length > 0)
			{
				parameters.Add(key2, value2);
			}

			if (key3.Length > 0)
			{
				parameters.Add(key3, value3);
			}

			QueuedEvent queued_event = new QueuedEvent(event_name, parameters);
			lock (m_queue_lock)
			{
				m_event_queue.Enqueue(queued_event);
			}
		}
	}
	#endregion
	#region Category Events
	/// <summary>
	/// Uses Dictionary.Add, which throws if the name already exists, so callers check ContainsKey
	/// first, as the file loggers do.
	/// </summary>
	public void register_category(string category_name)
	{
		m_categories.Add(category_name, new Dictionary<string, Dictionary<string, string>>());
	}
	/// <summary>
	/// Creates the category when needed and leaves an existing subcategory and its events
	/// untouched.
	/// </summary>
	public void register_subcategory(string category_name, string subcategory_name)
	{
		if (!m_categories.ContainsKey(category_name))
		{
			register_category(category_name);
		}

		Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);

		if (subcategories != null && !subcategories.ContainsKey(subcategory_name))
		{
			subcategories.Add(subcategory_name, new Dictionary<string, string>());
		}
	}
	/// <summary>
	/// Returns null for an unknown category rather than throwing.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> get_subcategories_by_category(string category_name)
	{
		if (m_categories.ContainsKey(category_name))
		{
			return m_categories[category_name];
		}

		return null;
	}
	/// <summary>
	/// Returns null when either the category or the subcategory is missing; callers check for null.
	/// </summary>
	private Dictionary<string, string> get_events_by_subcategory(string category_name, string subcategory_name)
	{
		if (m_categories.ContainsKey(category_name))
		{
			Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);

			if (subcategories != null && subcategories.ContainsKey(subcategory_name))
			{
				return subcategories[subcategory_name];
			}

			return null;
		}

		return null;
	}
	#endregion

	#region Local Metrics
	/// <summary>
	/// Logs a string with a timestamp appended
	/// </summary>
	/// <param name="category_name"></param>
	/// <param name="subcategory_name"></param>
	/// <param name="event_name"></param>
	/// <param name="evnt"></param>
	/// <param name="needs_timestamp"></param>
	public static void log_event_to_file(string category_name, string subcategory_name, string event_name, string evnt, bool needs_timestamp)
	{
		if (s_instance)
		{
			s_instance.log_event_to_file_internal(category_name, subcategory_name, event_name, evnt, needs_timestamp);
		}
	}
	/// <summary>
	/// Appends " Timestamp: " and the time since logon, and records only while metrics are enabled
	/// in file mode.
	/// </summary>
	public void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, string evnt, bool needs_timestamp)
	{
		if (m_metrics_enabled && m_logging_state == LoggingStates.LOG_TO_FILE)
		{
			evnt = evnt + " Timestamp: " + TimeHelper.get_timestamp_since_logon();
			log_event_to_file_internal(category_name, subcategory_name, event_name, evnt);
		}
	}

	/// <summary>
	/// Main interface to get data in our Metrics dictionary
	/// </summary>
	/// <param name="category_name"></param>
	/// <param name="subcategory_name"></param>
	/// <param name="event_name"></param>
	/// <param name="evnt"></param>
	public static void log_event_to_file(string category_name, string subcategory_name, string event_name, string evnt)
	{
		if (s_instance)
		{
			s_instance.log_event_to_file_internal(category_name, subcategory_name, event_name, evnt);
		}
	}
	/// <summary>
	/// Records without checking the enabled flag or the logging mode. Each call appends its text
	/// plus a newline and six spaces, so repeated entries under one event line up beneath it in
	/// Metrics.txt, e.g. "a\n      b\n      ".
	/// </summary>
	public void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, string evnt)
	{
		if (!m_categories.ContainsKey(category_name))
		{
			register_category(category_name);
		}

		Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);

		if (subcategories != null)
		{
			if (!subcategories.ContainsKey(subcategory_name))
			{
				register_subcategory(category_name, subcategory_name);
			}

			Dictionary<string, string> events = get_events_by_subcategory(category_name, subcategory_name);
			if (events != null)
			{
				if (events.ContainsKey(event_name))
				{
					events[event_name] += evnt + "\n      ";
				}
				else
				{
					events.Add(event_name, evnt + "\n      ");
				}
			}
		}
	}

	/// <summary>
	/// Logs an int (add_to_total)
	/// </summary>
	/// <param name="category_name"></param>
	/// <param name="subcategory_name"></param>
	/// <param name="event_name"></param>
	/// <param name="add_to_total"></param>
	public static void log_event_to_file(string category_name, string subcategory_name, string event_name, int add_to_total)
	{
		if (s_instance)
		{
			s_instance.log_event_to_file_internal(category_name, subcategory_name, event_name, add_to_total);
		}
	}
	/// <summary>
	/// Keeps a running total as text: an existing "4" plus add_to_total 3 becomes "7". The stored
	/// value must be a number written by this overload, because int.Parse throws on text from the
	/// string overload.
	/// </summary>
	public void log_event_to_file_internal(string category_name, string subcategory_name, string event_name, int add_to_total)
	{
		if (!m_categories.ContainsKey(category_name))
		{
			register_category(category_name);
		}

		Dictionary<string, Dictionary<string, string>> subcategories = get_subcategories_by_category(category_name);

		if (subcategories != null)
		{
			if (!subcategories.ContainsKey(subcategory_name))
			{
				register_subcategory(category_name, subcategory_name);
			}

			Dictionary<string, string> events = get_events_by_subcategory(category_name, subcategory_name);
			if (events != null)
			{
				if (events.ContainsKey(event_name))
				{
					events[event_name] = string.Empty + (int.Parse(events[event_name]) + add_to_total);
				}
				else
				{
					events.Add(event_name, string.Empty + add_to_total);
				}
			}
		}
	}

	private string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}

	public static void log_metrics()
	{
		if (s_instance)
		{
			s_instance.log_metrics_internal();
		}
	}
	/// <summary>
	/// Flushes according to the current mode and then saves the aggregate counters in either mode,
	/// so partial counts carry into the next session.
	/// </summary>
	public void log_metrics_internal()
	{
		if (m_logging_state == LoggingStates.LOG_TO_FILE)
		{
			write_metrics_to_file();
		}
		else if (m_logging_state == LoggingStates.LOG_TO_FLURRY)
		{
			log_metrics_with_flurry();
		}

		save_aggregate_events();
	}

	/// <summary>
	/// Replaces Metrics.txt with a full dump of the report. Each category line is followed by its
	/// subcategories indented two spaces and their events indented four spaces as "name :: value",
	/// with a blank line after each subcategory and each category. The report is never cleared, so
	/// later writes repeat earlier entries.
	/// </summary>
	private void write_metrics_to_file()
	{
		if (!m_is_writing)
		{
			m_is_writing = true;

			// The file sits in Unity's persistent data folder, as does AggregateMetrics.dat.
			string uri = GetDocumentsPath() + "/Metrics.txt";
			if (System.IO.File.Exists(uri))
			{
				System.IO.File.Delete(uri);
			}

			System.IO.TextWriter message = System.IO.File.CreateText(uri);
			message.WriteLine("::METRICS::");

			foreach (KeyValuePair<string, Dictionary<string, Dictionary<string, string>>> category in m_categories)
			{
				message.WriteLine(category.Key);
				foreach (KeyValuePair<string, Dictionary<string, string>> subcategory in category.Value)
				{
					message.WriteLine("  " + subcategory.Key);
					foreach (KeyValuePair<string, string> evnt in subcategory.Value)
					{
						message.WriteLine("    " + evnt.Key + " :: " + evnt.Value);
					}
					message.WriteLine();
				}
				message.WriteLine();
			}

			message.Close();

			m_is_writing = false;
		}
	}

	/// <summary>
	/// Saves the counters, queues the cheat event when the static flag is set, and then calls
	/// Flurry.on_end_session. The flag stays set, so every later flush queues the cheat event
	/// again.
	/// </summary>
	private void log_metrics_with_flurry()
	{
		if (!m_logging_with_flurry)
		{
			m_logging_with_flurry = true;

			save_aggregate_events();

			if (m_cheating_detected)
			{
				log_event("Cheats::TimeForwardCheat");
			}

			Flurry.on_end_session();

			m_logging_with_flurry = false;
		}
	}

	/// <summary>
	/// The file holds an Int32 count, then that many length-prefixed BinaryWriter strings of the
	/// form "event,value,count", for example "Bucket::BucketSpawn10,Prize,7". The count is only
	/// known once the loop ends, so a 0 placeholder is written first and overwritten after seeking
	/// back. Any exception is logged and not rethrown.
	/// </summary>
	private void save_aggregate_events()
	{
		string uri = GetDocumentsPath() + "/AggregateMetrics.dat";
		if (System.IO.File.Exists(uri))
		{
			System.IO.File.Delete(uri);
		}

		try
		{
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.Create(uri));

			//First, write an empty int to the stream. We'll overwrite this value with the substring count at the end (after writing all values)
			int pos = (int)writer.BaseStream.Position;
			int num_substrings = 0;
			writer.Write(num_substrings);

			//Next, write event data to the file
			foreach (KeyValuePair<string, List<AggregateDescription>> aggregate_events in m_aggregate_events)
			{
				// Empty lists and null entries are skipped without being counted, so the header
				// matches the number of strings actually written.
				if (aggregate_events.Value != null && aggregate_events.Value.Count > 0)
				{
					foreach (AggregateDescription ad in aggregate_events.Value)
					{
						if (ad != null)
						{
							num_substrings++;
							writer.Write(aggregate_events.Key + "," + ad.str + "," + ad.val);
						}
					}
				}
			}

			//Back at the beginning of the file, write the substring count
			writer.Seek(pos, System.IO.SeekOrigin.Begin);
			writer.Write(num_substrings);
			
			writer.Close();
		}
		catch(Exception e)
		{
			Debug.Log("MetricsManager::save_aggregate_events - " + e);
		}
	}

	/// <summary>
	/// Reads the layout written by save_aggregate_events and appends counters to
	/// m_aggregate_events, splitting each string on commas into event name, value and count.
	/// Records with fewer than two fields are skipped. A read or parse error is logged as a warning
	/// and ends loading, keeping the counters read so far.
	/// </summary>
	private void load_aggregate_events()
	{
		string uri = GetDocumentsPath() + "/AggregateMetrics.dat";
		if (!System.IO.File.Exists(uri))
		{
			return;
		}

		System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.Open(uri, System.IO.FileMode.Open));
		int num_substrings = 0;
		
		try
		{
			num_substrings = reader.ReadInt32();
			
			for (int i = 0; i < num_substrings; i++)
			{
				string[] substring = reader.ReadString().Split(',');
				
				if (substring.Length > 1)
				{
					List<AggregateDescription> aggregate_substrings;
					if (m_aggregate_events.ContainsKey(substring[0]))
					{
						aggregate_substrings = m_aggregate_events[substring[0]];
					}
					else
					{
						aggregate_substrings = new List<AggregateDescription>();
						m_aggregate_events.Add(substring[0], aggregate_substrings);
					}

					AggregateDescription ad = new AggregateDescription(substring[1], int.Parse(substring[2]));

					aggregate_substrings.Add(ad);
				}
			}
			
			reader.Close();
		}
		catch (Exception e)
		{
			Debug.LogWarning("MetricsManager::load_aggregate_events - " + e);
		}
	}
	#endregion Local Metrics
	#region Metrics Helper Methods
	/// <summary>
	/// Loops for as long as the component runs. Each pass holds m_queue_lock for the whole batch,
	/// so callers that enqueue wait instead of interleaving with it.
	/// </summary>
	public IEnumerator process_event_queue()
	{
		while (true)
		{
			yield return new WaitForSeconds(m_time_between_updates);

			lock (m_queue_lock)
			{
				if (m_event_queue.Count > 0)
				{
					int num_events_to_log = Mathf.Min(m_event_queue.Count, m_max_events_per_update);

					for (int i = 0; i < num_events_to_log; i++)
					{
						if (m_event_queue.Peek() != null)
						{
							QueuedEvent queued_event = m_event_queue.Dequeue();
							// Null parameters mean a plain event. Any dictionary, even an empty
							// one, goes through the overload with parameters.
							if (queued_event.parameters == null)
							{
								Flurry.log_event(queued_event.name);
							}
							else
							{
								Flurry.log_event(queued_event.name, queued_event.parameters);
							}
						}
					}
				}
			}
		}
	}
	#endregion
}
