/*
 * Scene-wide singleton that owns the current peg board and spawns, replaces and removes pegs on
 * it. init hooks player level gains to check_special_peggle_unlocks, which adds each special
 * prefab whose unlock level is reached to a weighted unlocked list. The
 * instantiate_special_peggles coroutine then adds special pegs one per cooldown, up to
 * m_special_peggles_in_scene. When a normal peg is destroyed, a replacement comes from the board
 * pool. When a special peg is turned off, its type count drops, the collected delegates (including
 * the achievement check) fire and the spawn coroutine restarts. Scene save and load persist
 * per-type achievement progress.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PeggleManager : MonoBehaviour
{
	/// <summary>
	/// SIZE is a count rather than a peg type; it sizes m_number_of_peggle_in_scene.
	/// </summary>
	public enum SpecialPeggleTypes
	{
		BOMB = 0,
		BONUS,
		CHOP,
		GRAVITY,
		MULTIPLIER,
		PHANTOM,
		SPONGE,
		TREASURE,
		SHIELD,
		PORTAL,
		TURRET,
		BUBBLE,
		SIZE
	}

	[SerializeField] private PeggleBoard m_default_peggle_board = null;
	[SerializeField] private PeggleBase m_default_peggle_prefab = null;
	[SerializeField] private PeggleSpecialBubble m_bubble_peggle_prefab = null;
	/// <summary>
	/// All configurable special types; an entry joins m_unlocked_special_peggle_prefabs once the
	/// player level reaches its prefab's unlock level.
	/// </summary>
	[SerializeField] private SpecialPegglePrefab[] m_peggle_prefabs = null;
	/// <summary>
	/// Indexed by hit count, with counts past the end clamped to the last entry.
	/// </summary>
	[SerializeField] private Material[] m_peg_materials_healthy_to_broken = null;
	[SerializeField] private Material m_indestructable_peg = null;
	/// <summary>
	/// Upper bound the automatic spawn coroutine works toward.
	/// </summary>
	[SerializeField] private int m_special_peggles_in_scene = 3;
	[SerializeField] private float m_special_peggle_cooldown = 1.0f;
	/// <summary>
	/// Live number of special pegs per type, indexed by the enum value; create_peggle raises it and
	/// destroy_peggle_special lowers it.
	/// </summary>
	private int[] m_number_of_peggle_in_scene = new int[(int)SpecialPeggleTypes.SIZE];
	private List<SpecialPegglePrefab> m_unlocked_special_peggle_prefabs = null;
	/// <summary>
	/// Sum of the spawn chances of all unlocked prefabs; it is the random range when uniqueness is
	/// not required.
	/// </summary>
	private float m_total_percent_chance = 0;
	private float m_starting_special_peggle_cooldown = 0;
	/// <summary>
	/// switch_peggle_boards sets this to -1 and selects the default board, whatever index is
	/// passed.
	/// </summary>
	private int m_current_peggle_board_index = -1;
	private PeggleBoard m_current_peggle_board = null;
	/// <summary>
	/// Help item types, stored as ints, already seen since init; used to flag a special peg's first
	/// appearance.
	/// </summary>
	private List<int> m_peggles_already_run = null;
	private PeggleCollectedDelegate m_peggle_collected_delegate = null;
	private GameBase.NoArgumentDelegate m_peggle_hit_delegate = null;
	private static PeggleManager s_instance = null;
	private PeggleSpecialBubble m_current_bubble = null;
	private bool m_has_loaded = false;
	/// <summary>
	/// While set, further starts of the automatic spawn coroutine return at once, so only one runs.
	/// </summary>
	private bool m_instantiating_special_peggles = false;
	private List<PeggleSpecialBase> m_instantiated_special_peggles = new List<PeggleSpecialBase>(6);
	private PopUpManager.FontColors m_forced_score_font_color = PopUpManager.FontColors.NONE;
	[SerializeField] 
	private PeggleAchievementDescription[] m_peggle_achievements = null;

	[Serializable]
	private class SpecialPegglePrefab
	{
		public PeggleSpecialBase peggle_prefab = null;
		public SpecialPeggleTypes peggle_type = SpecialPeggleTypes.MULTIPLIER;
		/// <summary>
		/// When set, non-unique random spawning still skips this type while one is already in the
		/// scene.
		/// </summary>
		public bool only_allow_one_during_peg_explosion = false;
		/// <summary>
		/// Runtime only; set once the prefab is in the unlocked list, so later level gains don't
		/// add it again.
		/// </summary>
		[NonSerialized] public bool added_to_list = false;
		/// <summary>
		/// Lowered on each unique spawn pass; the type becomes eligible only when it drops below
		/// zero. Set from the peg's cooldown when that peg is turned off.
		/// </summary>
		[NonSerialized] public int wait_to_spawn = 0;
	}

	[Serializable]
	private class PeggleAchievementDescription
	{
		public AchievementSystem.AchievementCallDescription achievement_description = null;
		public SpecialPeggleTypes peggle_type = SpecialPeggleTypes.BONUS;
	}

	/// <summary>
	/// The first instance becomes the singleton; any later one logs an error and is not registered.
	/// </summary>
	public void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one PeggleManager in scene");
		}
	}

	public static PeggleManager get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Hooks level gains, then shortens the spawn cooldown to 0.5 s and restores the configured
	/// value after 5 s. Next it allocates the lists, adds the achievement check and sets up the
	/// board. The unlocked list must exist before a level gain or load_instance_data reaches
	/// check_special_peggle_unlocks.
	/// </summary>
	public void init(Player player)
	{
		if(player)
		{
			//register as a callback
			player.register_level_gain_handler(new GameBase.IntValueChangedDelegate(check_special_peggle_unlocks));
		}

		//initial Peggle turn on speed
		m_starting_special_peggle_cooldown = m_special_peggle_cooldown;
		m_special_peggle_cooldown = 0.5f;
		Invoke("reset_special_peggle_cooldown", 5.0f);

		//peggle prefabs that have already been unlocked
		m_unlocked_special_peggle_prefabs = new List<SpecialPegglePrefab>(m_peggle_prefabs.Length);

		//peggles that have already run
		m_peggles_already_run = new List<int>(m_peggle_prefabs.Length);

		//add achievement checker
		register_peggle_collected_delegate(check_peggle_achievement);

		switch_peggle_boards(m_current_peggle_board_index);
	}

	public void reset_special_peggle_cooldown()
	{
		m_special_peggle_cooldown = m_starting_special_peggle_cooldown;
	}

	/// <summary>
	/// Selects the default board. Only if that board is not yet instantiated does it fill it with
	/// the default prefab and restart special peg spawning.
	/// </summary>
	public void switch_peggle_boards(int index)
	{
		m_current_peggle_board_index = -1;
		m_current_peggle_board = m_default_peggle_board;
		if(m_default_peggle_board && (m_default_peggle_board.is_instantiated() == false))
		{
			m_current_peggle_board.set_up_peggles(m_default_peggle_prefab);
			reset_special_peggles();
		}
	}

	private void reset_special_peggles()
	{
		m_instantiated_special_peggles.Clear();
		for(int i = 0; i < m_number_of_peggle_in_scene.Length; i++)
		{
			m_number_of_peggle_in_scene[i] = 0;
		}
		StartCoroutine(instantiate_special_peggles());
	}

	/// <summary>
	/// Weighted pick: a number in [0, total) is drawn, and each entry's chance is subtracted until
	/// one fits. With chances 10 and 30 and a draw of 25, 25 is not below 10, so 15 remains; 15 is
	/// below 30, so the second entry spawns. With uniques, only types absent from the scene whose
	/// wait has run out are eligible, and the total is rebuilt from them.
	/// </summary>
	public void turn_on_random_peggle(bool only_allow_uniques)
	{
		//create percentage
		List<SpecialPegglePrefab> which_list;
		float total_chance = 0;
		if(only_allow_uniques)
		{
			which_list = new List<SpecialPegglePrefab>(m_unlocked_special_peggle_prefabs.Count);
			//check the prefabs that are already unlocked and only turn on ones that are allowed
			foreach(SpecialPegglePrefab peggle_description in m_unlocked_special_peggle_prefabs)
			{
				if(peggle_description.peggle_prefab && (m_number_of_peggle_in_scene[(int)peggle_description.peggle_type] == 0))
				{
					// With a wait of 2, passes take it to 1 and then 0 without spawning; the third
					// pass reaches -1 and the type becomes eligible. A fresh entry at 0 becomes
					// eligible on its first pass.
					if((--peggle_description.wait_to_spawn) < 0)
					{
						which_list.Add(peggle_description);
						total_chance += peggle_description.peggle_prefab.get_chance_to_spawn();
					}
				}
			}
		}
		else
		{
			which_list = m_unlocked_special_peggle_prefabs;
			total_chance = m_total_percent_chance;
		}

		// An empty list gives a zero range and the loop below spawns nothing.
		float random_number = UnityEngine.Random.Range(0.0f, total_chance);
		foreach(SpecialPegglePrefab peggle in which_list)
		{
			if((only_allow_uniques || peggle.only_allow_one_during_peg_explosion) && (m_number_of_peggle_in_scene[(int)peggle.peggle_type] > 0))
			{
				//one of this type is already in the scene, skip it
				continue;
			}

			//spawn the new one
			if(random_number < peggle.peggle_prefab.get_chance_to_spawn())
			{
				create_peggle(peggle.peggle_prefab, peggle.peggle_type);
				break;
			}
			random_number -= peggle.peggle_prefab.get_chance_to_spawn();
		}
	}

	/// <summary>
	/// Uses the first configured prefab for the type, whether or not it is unlocked. Returns null
	/// if no prefab is configured or no free board location is found.
	/// </summary>
	public PeggleSpecialBase turn_on_random_peggle_of_type(SpecialPeggleTypes type)
	{
		PeggleSpecialBase peggle_prefab = find_special_peggle(type);
		if(peggle_prefab)
		{
			return create_peggle(peggle_prefab, type);
		}
		return null;
	}

	/// <summary>
	/// Copies the peg's cooldown into its unlocked entry before removal. The loop breaks right away
	/// because destroy_peggle_special removes the peg from the list being iterated.
	/// </summary>
	public void turn_off_peggle(PeggleSpecialBase peggle_to_turn_off)
	{
		foreach(PeggleSpecialBase peggle in m_instantiated_special_peggles)
		{
			PeggleSpecialBase peggle_special = peggle as PeggleSpecialBase;
			if(peggle_special == peggle_to_turn_off)
			{
				SpecialPegglePrefab found_prefab = m_unlocked_special_peggle_prefabs.Find(
					(peggle_description) =>
					{
						return (peggle_description.peggle_type == peggle_special.get_peggle_type());
					}
				);
				found_prefab.wait_to_spawn = peggle_special.get_spawn_cool_down();
				destroy_peggle_special(peggle_special);
				break;
			}
		}
	}

	/// <summary>
	/// The new instance is placed on a random free board location and discarded if none is found.
	/// It is then flagged as a first appearance by help item type, initialised, logged as a metric,
	/// tracked and counted per type.
	/// </summary>
	private PeggleSpecialBase create_peggle(PeggleSpecialBase peggle_prefab, SpecialPeggleTypes type)
	{
		if(peggle_prefab)
		{
			PeggleSpecialBase peggle = Instantiate(peggle_prefab) as PeggleSpecialBase;
			if(m_current_peggle_board)
			{
				bool has_set_peggle = m_current_peggle_board.init_peggle_to_random_location(peggle, m_forced_score_font_color);
				if(!has_set_peggle)
				{
					Destroy(peggle.gameObject);
					return null;
				}
			}

			//set first appearance
			bool first_appearance = false;
			if(!m_peggles_already_run.Contains((int)peggle.get_help_item_type()))
			{
				m_peggles_already_run.Add((int)peggle.get_help_item_type());
				first_appearance = true;
			}

			peggle.init(type, first_appearance);
			MetricsManager.log_aggregate_event("Pegs::PegSpawned10", "PegType", 10, "" + type, 1);

			m_instantiated_special_peggles.Add(peggle);
			++m_number_of_peggle_in_scene[(int)type];
			return peggle;
		}
		return null;
	}

	/// <summary>
	/// Takes one normal peg from the board pool; if it cannot be placed, it goes straight back to
	/// the pool.
	/// </summary>
	private void create_peggle_base()
	{
		if(m_current_peggle_board)
		{
			PeggleBase peggle = m_current_peggle_board.get_peggle_from_pool();
			
			bool has_set_peggle = m_current_peggle_board.init_peggle_to_random_location(peggle, m_forced_score_font_color);
			if(!has_set_peggle)
			{
				m_current_peggle_board.return_peggle_to_pool(peggle.gameObject);
			}
		}
	}

	/// <summary>
	/// Only slots holding a destructible peg of exactly the default prefab's class qualify. The new
	/// instance takes that slot's position and index and is made destructible. It gets no pool from
	/// init, and the given callback fires when it is destroyed. The old peg's destroy runs before
	/// the slot is overwritten.
	/// </summary>
	public PeggleBase replace_random_existing_peg(PeggleBase peggle_to_replace, GameBase.NoArgumentDelegate peggle_destroy_callback)
	{
		if(m_current_peggle_board && peggle_to_replace)
		{
			//get a random existing peg
			PeggleBase[] peggle_array = m_current_peggle_board.get_peggle_list();
			int random_index = UnityEngine.Random.Range(0, peggle_array.Length);
			// Probes forward from a random index, wrapping around. If no slot holds a normal
			// destructible peg nothing is replaced and null is returned.
			int probes = 0;
			while(probes < peggle_array.Length && (peggle_array[random_index] == null || peggle_array[random_index].GetType() != m_default_peggle_prefab.GetType() || !peggle_array[random_index].is_destructible_peggle()))
			{
				//if the Peggle we picked it null, or not a destructible normal Peggle, try the next one
				random_index = (random_index + 1) % peggle_array.Length;
				++probes;
			}
			if(probes >= peggle_array.Length)
			{
				return null;
			}

			//create the new Peggle and replace the random existing one
			PeggleBase new_peggle = Instantiate(peggle_to_replace) as PeggleBase;
			new_peggle.transform.parent = m_current_peggle_board.transform;
			new_peggle.transform.localPosition = peggle_array[random_index].transform.localPosition;
			new_peggle.set_destructible_peggle(true);
			new_peggle.init(random_index, m_forced_score_font_color, null);
			new_peggle.register_peggle_destroyed_callback(peggle_destroy_callback);

			//tell the other Peggle to go away
			peggle_array[random_index].destroy();

			//set new Peggle in the array
			peggle_array[random_index] = new_peggle;

			return new_peggle;
		}
		return null;
	}

	/// <summary>
	/// The slot is found by the given peg's id, not by searching. A pooled normal peg is placed at
	/// that slot's position, and the occupant is removed with Object.Destroy rather than its own
	/// destroy method.
	/// </summary>
	public void return_peg_to_peggle_base(PeggleBase peggle_to_replace)
	{
		if(m_current_peggle_board && peggle_to_replace)
		{
			//get the existing pegs
			PeggleBase[] peggle_array = m_current_peggle_board.get_peggle_list();
			int peggle_id = peggle_to_replace.get_peggle_id();

			//create the new Peggle and replace the existing one
			PeggleBase new_peggle = m_current_peggle_board.instantiate_peggle_from_pool(
				peggle_array[peggle_id].transform.localPosition, 
				peggle_id, true, m_forced_score_font_color);

			//DO NOT CALL DELEGATE TO HAVE THIS GO AWAY
			//tell the other Peggle to go away
			Destroy(peggle_array[peggle_id].gameObject);

			//set new Peggle in the array
			peggle_array[peggle_id] = new_peggle;
		}
	}

	public void register_peggle_collected_delegate(PeggleCollectedDelegate peggle_collected_delegate)
	{
		m_peggle_collected_delegate += peggle_collected_delegate;
	}

	public void unregister_peggle_collected_delegate(PeggleCollectedDelegate peggle_collected_delegate)
	{
		m_peggle_collected_delegate -= peggle_collected_delegate;
	}

	public void register_peggle_hit_delegate(GameBase.NoArgumentDelegate peggle_hit_delegate)
	{
		m_peggle_hit_delegate += peggle_hit_delegate;
	}

	public void unregister_peggle_hit_delegate(GameBase.NoArgumentDelegate peggle_hit_delegate)
	{
		m_peggle_hit_delegate -= peggle_hit_delegate;
	}

	public void call_peggle_hit_delegate()
	{
		if(m_peggle_hit_delegate != null)
		{
			m_peggle_hit_delegate();
		}
	}

	/// <summary>
	/// Kept for pegs created later and pushed to every current peg; NONE makes each peg fall back
	/// to its prefab colour.
	/// </summary>
	public void set_peggle_score_text_color(PopUpManager.FontColors new_color)
	{
		//set a forced color for this peggle board
		m_forced_score_font_color = new_color;

		//set all existing pegs
		foreach(PeggleBase peggle in m_current_peggle_board.get_peggle_list())
		{
			if(peggle)
			{
				peggle.set_peggle_score_text_color(new_color);
			}
		}
	}

	/// <summary>
	/// Keeps one bubble at a time: any previous bubble is destroyed before the new one is parented
	/// to the manager at the given world position.
	/// </summary>
	public void create_bubble_at(Vector3 spawn_position)
	{
		if(m_bubble_peggle_prefab)
		{
			if(m_current_bubble)
			{
				m_current_bubble.destroy();
			}

			m_current_bubble = Instantiate(m_bubble_peggle_prefab) as PeggleSpecialBubble;
			m_current_bubble.transform.parent = transform;
			m_current_bubble.transform.position = spawn_position;
		}
	}

	/// <summary>
	/// Clears the board slot and destroys the peg, then always tries to place a normal replacement,
	/// even when the argument is null.
	/// </summary>
	public void destroy_peggle_base(PeggleBase peggle)
	{
		if(peggle)
		{
			if(m_current_peggle_board)
			{
				m_current_peggle_board.remove_peggle(peggle.get_peggle_id());
			}
			peggle.destroy();
		}

		//replace a peggle base when a peggle base goes away
		create_peggle_base();
	}

	/// <summary>
	/// Mirrors create_peggle's bookkeeping: it untracks the peg and lowers its type count before
	/// destroying it. It then tells collected delegates the type and restarts the spawn coroutine
	/// to refill.
	/// </summary>
	private void destroy_peggle_special(PeggleSpecialBase peggle)
	{
		if(peggle)
		{
			m_instantiated_special_peggles.Remove(peggle);
			--m_number_of_peggle_in_scene[(int)peggle.get_peggle_type()];

			if(m_current_peggle_board)
			{
				m_current_peggle_board.remove_peggle(peggle.get_peggle_id());
			}

			peggle.destroy();
			if(m_peggle_collected_delegate != null)
			{
				m_peggle_collected_delegate(peggle.get_peggle_type());
			}

			StartCoroutine(instantiate_special_peggles());
		}
	}

	/// <summary>
	/// Searches every configured prefab, unlocked or not, and returns the first whose type matches.
	/// </summary>
	private PeggleSpecialBase find_special_peggle(SpecialPeggleTypes type)
	{
		foreach(SpecialPegglePrefab peggle in m_peggle_prefabs)
		{
			if(type == peggle.peggle_type)
			{
				return peggle.peggle_prefab;
			}
		}
		return null;
	}

	public int get_current_index()
	{
		return m_current_peggle_board_index;
	}

	public PeggleBase[] get_peggle_list()
	{
		if(m_current_peggle_board)
		{
			return m_current_peggle_board.get_peggle_list();
		}
		return null;
	}

	/// <summary>
	/// Skipped until load_instance_data has run. Keys combine scene and type, e.g. scene 2 and BOMB
	/// give "s2::PegMgr::BOMB_hit".
	/// </summary>
	public void save_instance_data(int scene)
	{
		if(m_has_loaded)
		{
			foreach(PeggleAchievementDescription description in m_peggle_achievements)
			{
				description.achievement_description.save_instance_data("s" + scene + "::PegMgr::" + description.peggle_type + "_hit");
			}
		}
	}

	/// <summary>
	/// Unlocks prefabs for the current level before loading progress; the keys match
	/// save_instance_data, with 0 as the default.
	/// </summary>
	public void load_instance_data(int scene)
	{
		Player player = Player.get_instance();
		if(player)
		{
			check_special_peggle_unlocks(player.get_current_level());
		}

		//load achievements
		foreach(PeggleAchievementDescription description in m_peggle_achievements)
		{
			description.achievement_description.load_instance_data("s" + scene + "::PegMgr::" + description.peggle_type + "_hit", 0);
		}
		m_has_loaded = true;
	}

	/// <summary>
	/// Adds each prefab once and adds its chance to m_total_percent_chance. At level 3, prefabs
	/// unlocking at 2 and 3 join and one at 4 waits. Always restarts the spawn coroutine.
	/// </summary>
	private void check_special_peggle_unlocks(int new_level)
	{
		foreach(SpecialPegglePrefab peggle_description in m_peggle_prefabs)
		{
			//skip ones already added to the list
			if(peggle_description.added_to_list)
			{
				continue;
			}

			if(peggle_description.peggle_prefab && (peggle_description.peggle_prefab.get_level_unlocked() <= new_level))
			{
				m_total_percent_chance += peggle_description.peggle_prefab.get_chance_to_spawn();
				m_unlocked_special_peggle_prefabs.Add(peggle_description);
				peggle_description.added_to_list = true;
			}
		}
		StartCoroutine(instantiate_special_peggles());
	}

	/// <summary>
	/// Spawns until every unlocked type has a tracked peg or the count reaches
	/// m_special_peggles_in_scene. The count starts from the pegs present, so with a limit of 3 and
	/// one peg present, at most two attempts are made. Every attempt counts, even if
	/// turn_on_random_peggle spawns nothing.
	/// </summary>
	private IEnumerator instantiate_special_peggles()
	{
		if(!m_instantiating_special_peggles)
		{
			m_instantiating_special_peggles = true;

			int current_number_of_peggles = m_instantiated_special_peggles.Count;
			while(m_instantiated_special_peggles.Count < m_unlocked_special_peggle_prefabs.Count && current_number_of_peggles < m_special_peggles_in_scene)
			{
				yield return new WaitForSeconds(m_special_peggle_cooldown);
				turn_on_random_peggle(true);
				++current_number_of_peggles;
			}

			m_instantiating_special_peggles = false;
		}
	}

	/// <summary>
	/// Unlike the automatic spawner, this is not blocked by m_instantiating_special_peggles and
	/// waits the given time rather than the cooldown.
	/// </summary>
	public void instantiate_special_peggles(int count, float time)
	{
		StartCoroutine(instantiate_special_peggles_coroutine(count, time));
	}

	/// <summary>
	/// Makes count minus the current tracked pegs attempts, using the non-unique pick over all
	/// unlocked types.
	/// </summary>
	private IEnumerator instantiate_special_peggles_coroutine(int count, float time)
	{
		int current_number_of_peggles = m_instantiated_special_peggles.Count;
		while(current_number_of_peggles < count)
		{
			yield return new WaitForSeconds(time);
			turn_on_random_peggle(false);
			++current_number_of_peggles;
		}
	}

	public int get_special_peggles_in_scene()
	{
		return m_special_peggles_in_scene;
	}

	public void set_special_peggles_in_scene(int special_peggles_in_scene)
	{
		m_special_peggles_in_scene = special_peggles_in_scene;
	}

	public Material get_indestructable_material()
	{
		return m_indestructable_peg;
	}

	/// <summary>
	/// Clamps, so hit counts past the end reuse the last material; returns null when the list is
	/// empty.
	/// </summary>
	public Material get_broken_material_at_hit_number(int hit_number)
	{
		if(m_peg_materials_healthy_to_broken.Length > 0)
		{
			hit_number = Mathf.Clamp(hit_number, 0, m_peg_materials_healthy_to_broken.Length - 1);
			return m_peg_materials_healthy_to_broken[hit_number];
		}
		return null;
	}

	/// <summary>
	/// Adds one step of progress to the first description whose type matches the collected peg.
	/// </summary>
	private void check_peggle_achievement(SpecialPeggleTypes peggle_type)
	{
		foreach(PeggleAchievementDescription description in m_peggle_achievements)
		{
			if(description.peggle_type == peggle_type)
			{
				AchievementSystem.check_achievement(1, description.achievement_description);
				break;
			}
		}
	}

	//special peggles
	public delegate void PeggleCollectedDelegate(SpecialPeggleTypes special_peg);
}
