/*
 * Runs the game's shared UI layer on top of UIPanelManager as a single scene-wide instance. init
 * wires the HUD, shop, help, options, prizes, pop-up and timer screens, and update drives them
 * each frame. Panel navigation ends in switched_to_panel or switched_to_sub_panel. These match
 * panel names against descriptions supplied by the subclass and fire delegates registered per
 * PanelChange slot, which is how timers and game input get toggled. Text meshes are bound to value
 * delegates, refreshed every frame, and can pulse in scale through coroutines. The class also
 * relays pop-ups and help tips, manages the ad banner and the no-network notice, and saves and
 * loads its screens' data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class GameUIManager : UIPanelManager
{
	/// <summary>
	/// Length in seconds of a pulse started by pulsate_text without a duration. At the pulse rate
	/// set further down, this is exactly one swell and return.
	/// </summary>
	private const float DEFAULT_PULSATING_DURATION = 0.5f;
	/// <summary>
	/// Seconds the main panel must stay in front after being entered before
	/// is_main_panel_current_and_active reports it; see switching_to_main_active.
	/// </summary>
	private const float DELAY_BEFORE_CONSIDER_MAIN_ACTIVE = 0.5f;
	/// <summary>
	/// Layer given to objects, and all their children, that make_object_into_popup turns into
	/// pop-ups.
	/// </summary>
	private const int INTERFACE_LAYER = 8;
	
	/// <summary>
	/// Set by the first Awake; get_instance returns null before that.
	/// </summary>
	private static GameUIManager s_instance = null;
	
	[SerializeField]
	protected SubPanelManagerBase[] m_sub_panel_managers;
	
	[SerializeField]
	protected PopUpManager m_pop_up_manager;
	
	[SerializeField]
	protected LevelUpHUD m_level_up_hud;
	
	[SerializeField]
	protected ShopScreen m_shop_screen;
	
	[SerializeField]
	protected PrizesScreen m_prizes_screen;
	
	[SerializeField]
	protected HelpScreen m_help_screen;
	
	[SerializeField]
	protected HelpTipManager m_help_tip_manager;
	
	[SerializeField]
	protected OptionsScreen m_options_screen;
	
	[SerializeField]
	protected PopOutMenu m_pop_up_menu;
	
	[SerializeField]
	protected CircleMesh m_regen_timer;
	
	[SerializeField]
	private PackedSprite[] m_regen_animations;
	
	[SerializeField]
	protected TextMeshEnumPair[] m_text_mesh_hookups;
	
	[SerializeField]
	protected PackedSprite m_bonus_currency_sprite;
	
	[SerializeField]
	protected TimerSystem m_timer_system;
	
	[SerializeField]
	protected GameObject m_ad_banner;
	
	[SerializeField]
	protected GameObject m_adwhirl_prefab;

	[SerializeField]
	protected GameObject[] m_list_hud_items_to_move;
	
	[SerializeField]
	protected GameObject m_no_internet_connection_popup_prefab;
	
	/// <summary>
	/// Live copy of the no-network prefab. It is non-null while the notice is up, which stops a
	/// second one from being created.
	/// </summary>
	protected GameObject m_no_internet_connection_popup_instance = null;
	
	/// <summary>
	/// Filled by the subclass's init_panel_descriptions and indexed by PanelChange. Each entry is a
	/// substring looked for in a panel's name. Entries up to PANEL_SUB_MISSION_MENU are read, so
	/// the array needs at least 12.
	/// </summary>
	protected string[] m_panel_description_array;
	
	[SerializeField]
	protected float m_hud_item_move_delta;
	
	private bool testing_in_editor;
	
	/// <summary>
	/// Values 0 through 8 tag hookups. NONE is the default of an unset pair, and SIZE equals the
	/// number of real types, 9.
	/// </summary>
	public enum TextMeshType
	{
		NONE = -1,
		CURRENT_SCORE_COUNT,
		HIGH_SCORE_COUNT,
		SCORE_MULTIPLIER,
		CURRENCY_COUNT,
		CURRENCY_COUNT_NON_PULSING,
		MANA_COUNT,
		CONSUMABLE_COUNT,
		REGEN_TIMER,
		PREMIUM_CURRENCY_COUNT,
		PREMIUM_CURRENCY_COUNT_NON_PULSING,
		SIZE
	}
	
	/// <summary>
	/// Each value indexes one delegate slot. MAIN through SOCIAL (0 to 8) fire from
	/// switched_to_panel, and SUB_MENU through SUB_MISSION_MENU (9 to 11) fire from
	/// switched_to_sub_panel. The three ALL values fire on every switch of their kind, while
	/// PANEL_SIZE (15) is the slot count and cannot be registered.
	/// </summary>
	public enum PanelChange
	{
		PANEL_MAIN,
		PANEL_PRIZE,
		PANEL_PUZZLE,
		PANEL_PUZZLE_MENU,
		PANEL_SHOP,
		PANEL_HELP,
		PANEL_ACHIEVEMENTS,
		PANEL_QUIT_TO_MAIN,
		PANEL_SOCIAL,
		PANEL_SUB_MENU,
		PANEL_OPTIONS,
		PANEL_SUB_MISSION_MENU,
		PANEL_ALL_NOT_SUB,
		PANEL_ALL_SUB,
		PANEL_ALL,
		PANEL_SIZE
	}
	
	[Serializable]
	protected class TextMeshEnumPair
	{
		public TextMeshType text_mesh_type = TextMeshType.NONE;
		public TextMesh text_mesh;
		public string prefix;
		public string postfix;
	}
	
	/// <summary>
	/// The first instance to wake becomes the singleton; any later one only logs an error and
	/// leaves the first in place. Unity's bool conversion treats a destroyed earlier instance as
	/// absent, so a replacement can take over.
	/// </summary>
	public void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one GameUIManager in scene");
		}
	}
	
	public static GameUIManager get_instance()
	{
		return s_instance;
	}
	
	protected GameUIManager()
	{
	}
	
	/// <summary>
	/// Wires every assigned sub-screen, then fills the panel-change slots for the timer system and
	/// game input. Must run before update, the pulse-by-type calls or any panel switch.
	/// </summary>
	public virtual void init(GameBase game, Player player, LevelManager level_manager)
	{
		// Must come first, because the panel switch handlers read m_panel_description_array.
		init_panel_descriptions();
		
		// initialPanel comes from the base panel manager and becomes the panel that update and
		// is_main_panel_current_and_active treat as main.
		m_main_panel = initialPanel;
		
		if (m_pop_up_manager)
		{
			m_pop_up_manager.init();
		}
		
		if (m_pop_up_menu)
		{
			m_pop_up_menu.init(game, this);
		}
		
		if (m_level_up_hud)
		{
			// player must be non-null whenever the level-up HUD is assigned.
			m_level_up_hud.init(player.get_current_xp(), player.get_current_level(), level_manager);
		}
		else
		{
			Debug.LogError("LevelUpHUD is not connected to GameUIManager");
		}
		
		if (m_shop_screen)
		{
			m_shop_screen.init(this, level_manager);
		}
		else
		{
			Debug.LogError("ShopScreen is not connected to GameUIManager");
		}
		
		if (m_help_screen)
		{
			m_help_screen.init(this);
		}
		
		// The help tip manager is initialized before the options and prizes screens, which both
		// receive it.
		if (m_help_tip_manager)
		{
			m_help_tip_manager.init();
		}
		
		if (m_options_screen)
		{
			m_options_screen.init(game, m_help_tip_manager);
		}
		
		if (m_prizes_screen)
		{
			m_prizes_screen.init(this, m_help_tip_manager);
		}
		
		if (m_sub_panel_managers != null)
		{
			foreach (SubPanelManagerBase sub_panel in m_sub_panel_managers)
			{
				sub_panel.init(this);				
			}
		}
		
		// Timers show only on the main panel, and every other listed panel hides them.
		// PANEL_OPTIONS fires only from switched_to_sub_panel, so that entry runs when options
		// opens as a sub panel.
		if (m_timer_system)
		{
			m_timer_system.init();
			
			register_panel_change_delegate(m_timer_system.show_timers, PanelChange.PANEL_MAIN);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_SHOP);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_PRIZE);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_PUZZLE);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_PUZZLE_MENU);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_HELP);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_OPTIONS);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_ACHIEVEMENTS);
			register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_SOCIAL);
		}
		
		testing_in_editor = (SystemInfo.deviceUniqueIdentifier == "UnityEditor");
		
		// Sized from the hookups as they stand now, so m_text_mesh_hookups must be non-null here.
		// Hookups added later grow this array through add_ui_text_mesh_hookup.
		m_type_pulsating_data_set = new PulsatingTextCoroutineDataSet[m_text_mesh_hookups.Length];
		
		// Game input is on only while the main panel is in front. Switching to any other listed
		// panel turns it off, PANEL_QUIT_TO_MAIN included.
		if (game)
		{
			register_panel_change_delegate(game.enable_game_input, PanelChange.PANEL_MAIN);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_SHOP);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_PRIZE);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_PUZZLE);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_PUZZLE_MENU);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_HELP);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_OPTIONS);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_QUIT_TO_MAIN);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_ACHIEVEMENTS);
			register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_SOCIAL);
		}
	}
	
	/// <summary>
	/// Per-frame driver: it tracks whether main is in front, ticks the timer, prizes and level-up
	/// HUD, refreshes bound text and handles the two hardware keys.
	/// </summary>
	public virtual void update(GameBase game, Player player, LevelManager lvl_mgr)
	{
		if (m_main_panel)
		{
			m_main_panel_active = (CurrentPanel == m_main_panel);
		}
		
		// Entering main starts a delayed confirmation. Leaving main clears the confirmed flag at
		// once, so is_main_panel_current_and_active turns false on that same frame.
		if (m_main_panel_active)
		{
			if (!m_main_panel_active_last_frame)
			{
				StartCoroutine(switching_to_main_active());
			}
		}
		else
		{
			m_consider_main_panel_active = false;
		}
		
		m_main_panel_active_last_frame = m_main_panel_active;
		
		if (m_timer_system)
		{
			m_timer_system.update();
		}
		
		if (m_prizes_screen)
		{
			m_prizes_screen.update();
		}
		
		if (m_level_up_hud && player)
		{
			m_level_up_hud.update(lvl_mgr, player.get_current_level());
		}
		
		if (m_regen_timer != null)
		{
			// Example: a consumable timer of 30 with 120 per consumable gives 1 - 30/120 = 0.75.
			// game is dereferenced here whenever the regen timer is assigned.
			float percent_full = 1f - (game.get_consumable_timer() / game.get_online_time_per_consumable());
			m_regen_timer.set_percent_complete(percent_full);
		}
		
		// Every text info registered through the add_ui_text_mesh methods rewrites its mesh from
		// its delegate on every frame.
		foreach (GameUITextInfo.TextInfoBase text_info_ref in m_text_info_refs)
		{
			text_info_ref.update_text_mesh();
		}
		
		// Unity reports the Android back button as Escape. Both handlers are empty virtual methods
		// that subclasses can override.
		if (Input.GetKeyDown(KeyCode.Menu))
		{
			android_menu_logic();
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			android_back_logic();
		}
	}
	
	public virtual void android_menu_logic()
	{
	}
	
	public virtual void android_back_logic()
	{
	}
	
	/// <summary>
	/// The subclass must fill m_panel_description_array here, since init calls it before anything
	/// else.
	/// </summary>
	public abstract void init_panel_descriptions();
	public abstract void pause_hide_game_ui_logic(bool pause);
	public abstract void pause_game_ui_logic(bool pause);
	
	/// <summary>
	/// The new info is kept in m_text_info_refs and refreshed by update every frame. The returned
	/// object is that same instance.
	/// </summary>
	public GameUITextInfo.TextInfoBase add_ui_text_mesh(TextMesh text_mesh, string prefix, string postfix, GameBase.GetFloatDelegate float_delegate)
	{
		GameUITextInfo.TextInfoBase new_text_info = new GameUITextInfo.TextInfoFloat(text_mesh, prefix, postfix, float_delegate);
		m_text_info_refs.Add(new_text_info);
		return new_text_info;
	}
	
	public GameUITextInfo.TextInfoBase add_ui_text_mesh(TextMesh text_mesh, string prefix, string postfix, GameBase.GetIntDelegate int_delegate)
	{
		GameUITextInfo.TextInfoBase new_text_info = new GameUITextInfo.TextInfoInt(text_mesh, prefix, postfix, int_delegate);
		m_text_info_refs.Add(new_text_info);
		return new_text_info;
	}
	
	public GameUITextInfo.TextInfoBase add_ui_text_mesh(TextMesh text_mesh, string prefix, string postfix, GameBase.GetStringDelegate string_delegate)
	{
		GameUITextInfo.TextInfoBase new_text_info = new GameUITextInfo.TextInfoString(text_mesh, prefix, postfix, string_delegate);
		m_text_info_refs.Add(new_text_info);
		return new_text_info;
	}
	
	/// <summary>
	/// Makes one info per hookup whose type matches, all reading the same delegate, so one value
	/// can feed several meshes. Returns an empty array when no hookup matches.
	/// </summary>
	public GameUITextInfo.TextInfoBase[] add_ui_text_mesh_from_enum(TextMeshType text_mesh_type, GameBase.GetFloatDelegate float_delegate)
	{
		List<GameUITextInfo.TextInfoBase> new_text_infos = new List<GameUITextInfo.TextInfoBase>();
		foreach (TextMeshEnumPair text_mesh_enum_pair in m_text_mesh_hookups)
		{
			if (text_mesh_enum_pair.text_mesh_type == text_mesh_type)
			{
				GameUITextInfo.TextInfoBase new_text_info = new GameUITextInfo.TextInfoFloat(text_mesh_enum_pair.text_mesh, text_mesh_enum_pair.prefix, text_mesh_enum_pair.postfix, float_delegate);
				m_text_info_refs.Add(new_text_info);
				new_text_infos.Add(new_text_info);
			}
		}
		return new_text_infos.ToArray();
	}
	
	/// <summary>
	/// Same matching as the float version, with integer values.
	/// </summary>
	public GameUITextInfo.TextInfoBase[] add_ui_text_mesh_from_enum(TextMeshType text_mesh_type, GameBase.GetIntDelegate int_delegate)
	{
		List<GameUITextInfo.TextInfoBase> new_text_infos = new List<GameUITextInfo.TextInfoBase>();
		foreach (TextMeshEnumPair text_mesh_enum_pair in m_text_mesh_hookups)
		{
			if (text_mesh_enum_pair.text_mesh_type == text_mesh_type)
			{
				GameUITextInfo.TextInfoBase new_text_info = new GameUITextInfo.TextInfoInt(text_mesh_enum_pair.text_mesh, text_mesh_enum_pair.prefix, text_mesh_enum_pair.postfix, int_delegate);
				m_text_info_refs.Add(new_text_info);
				new_text_infos.Add(new_text_info);
			}
		}
		return new_text_infos.ToArray();
	}
	
	/// <summary>
	/// Same matching as the float version, with string values.
	/// </summary>
	public GameUITextInfo.TextInfoBase[] add_ui_text_mesh_from_enum(TextMeshType text_mesh_type, GameBase.GetStringDelegate string_delegate)
	{
		List<GameUITextInfo.TextInfoBase> new_text_infos = new List<GameUITextInfo.TextInfoBase>();
		foreach (TextMeshEnumPair text_mesh_enum_pair in m_text_mesh_hookups)
		{
			if (text_mesh_enum_pair.text_mesh_type == text_mesh_type)
			{
				GameUITextInfo.TextInfoBase new_text_info = new GameUITextInfo.TextInfoString(text_mesh_enum_pair.text_mesh, text_mesh_enum_pair.prefix, text_mesh_enum_pair.postfix, string_delegate);
				m_text_info_refs.Add(new_text_info);
				new_text_infos.Add(new_text_info);
			}
		}
		return new_text_infos.ToArray();
	}
	
	/// <summary>
	/// Text from a panel that arrives later joins the scene's hookups, so pulsing by type reaches it
	/// too.
	/// </summary>
	public void add_ui_text_mesh_hookup(TextMesh text_mesh, string prefix, string postfix, TextMeshType text_mesh_type)
	{
		TextMeshEnumPair hookup = new TextMeshEnumPair();
		hookup.text_mesh = text_mesh;
		hookup.prefix = prefix;
		hookup.postfix = postfix;
		hookup.text_mesh_type = text_mesh_type;
		Array.Resize(ref m_text_mesh_hookups, m_text_mesh_hookups.Length + 1);
		m_text_mesh_hookups[m_text_mesh_hookups.Length - 1] = hookup;
		
		// The pulsing data sets run in parallel with the hookups once init has made them.
		if (m_type_pulsating_data_set != null)
		{
			Array.Resize(ref m_type_pulsating_data_set, m_text_mesh_hookups.Length);
		}
	}
	
	/// <summary>
	/// Calls are dropped when no timer system is assigned.
	/// </summary>
	public void addTimer(float time, string title)
	{
		if (m_timer_system)
		{
			m_timer_system.add_timer(time, title);
		}
	}
	
	public void addTimer(GameBase.GetFloatDelegate get_time_delegate, string title)
	{
		if (m_timer_system)
		{
			m_timer_system.add_timer(get_time_delegate, title);
		}
	}
	
	/// <summary>
	/// Coroutine to yield on before acting. It waits one frame at a time until the main panel is in
	/// front and its settle delay has passed.
	/// </summary>
	public IEnumerator wait_until_main_panel_is_active()
	{
		while (!is_main_panel_current_and_active())
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Waits on the same test as wait_until_main_panel_is_active.
	/// </summary>
	public IEnumerator wait_until_main_panel_is_active_and_no_arrow_menus()
	{
		while (!is_main_panel_current_and_active())
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void play_regen_animation()
	{
		if (m_regen_animations != null)
		{
			foreach (PackedSprite anim in m_regen_animations)
			{
				if (anim)
				{
					anim.PlayAnim(0);
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored when no level-up HUD is connected.
	/// </summary>
	public void gain_xp(float added_xp, LevelManager level_mgr, int current_level)
	{
		if (m_level_up_hud)
		{
			m_level_up_hud.update_xp_progress(added_xp, level_mgr, current_level);
		}
	}
	
	public ShopScreen get_shop_screen()
	{
		return m_shop_screen;
	}
	
	/// <summary>
	/// Both conditions are needed. CurrentPanel says main is in front, and
	/// m_consider_main_panel_active says it has stayed there for the delay.
	/// </summary>
	public bool is_main_panel_current_and_active()
	{
		return (CurrentPanel == m_main_panel && m_consider_main_panel_active);
	}
	
	/// <summary>
	/// Reports the flag only while main is in front. On any other panel it is false, whatever
	/// set_pop_up_open stored.
	/// </summary>
	public bool is_pop_up_open()
	{
		return (CurrentPanel == m_main_panel && m_pop_up_open);
	}
	
	/// <summary>
	/// Sets the settled flag directly. The next switching_to_main_active to finish, or leaving
	/// main, replaces it again.
	/// </summary>
	public void set_consider_main_panel_active(bool new_val)
	{
		m_consider_main_panel_active = new_val;
	}
	
	public void set_pop_up_open(bool new_val)
	{
		m_pop_up_open = new_val;
	}
	
	/// <summary>
	/// Duration-driven pulse using a data set owned by the caller. The data set must be non-null
	/// because the coroutine writes to it.
	/// </summary>
	public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use)
	{
		StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, DEFAULT_PULSATING_DURATION, null));
	}
	
	public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, float duration)
	{
		StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, duration, null));
	}
	
	/// <summary>
	/// Pulses for as long as the delegate returns true, starting from the transform's current scale
	/// and a phase that begins now.
	/// </summary>
	public void pulsate_text(Transform pulsatee, GameBase.GetBoolDelegate is_pulsing_delegate)
	{
		StartCoroutine(pulsate_text_coroutine(pulsatee, null, 0f, is_pulsing_delegate));
	}
	
	/// <summary>
	/// Starts a delegate-driven pulse on every hookup of the type. No data set is used, so each
	/// mesh scales from its own current size.
	/// </summary>
	public void pulsate_text_of_type(TextMeshType text_mesh_type, GameBase.GetBoolDelegate is_pulsing_delegate)
	{
		foreach (TextMeshEnumPair text_mesh_pair in m_text_mesh_hookups)
		{
			if (text_mesh_pair.text_mesh_type == text_mesh_type)
			{
				StartCoroutine(pulsate_text_coroutine(text_mesh_pair.text_mesh.transform, null, 0f, is_pulsing_delegate));
			}
		}
	}
	
	/// <summary>
	/// Only types whose integer value passes the MathHelper.within check are handled. Each matching
	/// hookup gets a data set at its own index, created on first use and reused afterwards.
	/// </summary>
	public void pulsate_text_of_type(TextMeshType text_mesh_type, float duration)
	{
		if (MathHelper.within((int)text_mesh_type, 0, 10))
		{
			for (int i = 0; i < m_text_mesh_hookups.Length; i++)
			{
				if (m_text_mesh_hookups[i].text_mesh_type == text_mesh_type)
				{
					if (m_type_pulsating_data_set[i] == null)
					{
						m_type_pulsating_data_set[i] = new PulsatingTextCoroutineDataSet();
					}
					// A call made while that mesh is still pulsing ends at once at the transform
					// check in the coroutine, so it does not lengthen the running pulse.
					StartCoroutine(pulsate_text_coroutine(m_text_mesh_hookups[i].text_mesh.transform, m_type_pulsating_data_set[i], duration, null));
				}
			}
		}
	}
	
	/// <summary>
	/// Scales a transform up and back in a ping-pong between 1 and 1 + 2 × 0.2 × 0.5 = 1.2 times
	/// its base scale, then restores it. With a positive duration, the data set carries the base
	/// scale and timing. Otherwise the delegate decides how long the pulse runs.
	/// </summary>
	private IEnumerator pulsate_text_coroutine(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, float pulsating_duration, GameBase.GetBoolDelegate is_pulsing)
	{
		// A transform that is already pulsing is left to its running coroutine, and this one exits
		// without touching the scale.
		if (m_active_pulsating_objects.Contains(pulsatee))
		{
			yield break;	
		}
		
		m_active_pulsating_objects.Add(pulsatee);
		
		// A positive duration requires a non-null data set.
		if (pulsating_duration > 0f)
		{
			data_set_to_use.m_pulsating_coroutines_active++;
			// Only the first coroutine on a data set animates. A later one on the same set, for
			// another transform, adds its duration to the shared end time and finishes at once.
			// The first coroutine then runs on to the extended end.
			if (data_set_to_use.m_pulsating_coroutines_active == 1)
			{			
				data_set_to_use.m_pulsating_base_scale = pulsatee.localScale;
			
				data_set_to_use.m_pulse_start = RealTimeReplacement.real_time_since_startup;
				data_set_to_use.m_pulse_end = RealTimeReplacement.real_time_since_startup + pulsating_duration;
			
				while (RealTimeReplacement.real_time_since_startup < data_set_to_use.m_pulse_end)
				{
					yield return new WaitForEndOfFrame();
					
					// With frequency 2, PingPong's input climbs by 2 per second and turns back at
					// 0.5, so one swell and return takes 0.5 s. At 0.125 s in, PingPong gives 0.25
					// and the factor is 1 + 0.4 × 0.25 = 1.1.
					float ping_pong_value = 1f + 2f * m_pulsating_amplitude * Mathf.PingPong((RealTimeReplacement.real_time_since_startup - data_set_to_use.m_pulse_start) * m_pulsating_frequency, 0.5f);
					pulsatee.localScale = ping_pong_value * data_set_to_use.m_pulsating_base_scale;
				}
			}
			else
			{
				data_set_to_use.m_pulse_end += pulsating_duration;
			}
			
			// Only the animating coroutine puts the scale back, using the base scale it captured
			// before the first frame.
			if (data_set_to_use.m_pulsating_coroutines_active == 1)
			{
				pulsatee.localScale = data_set_to_use.m_pulsating_base_scale;
			}
			
			data_set_to_use.m_pulsating_coroutines_active--;
		}
		else
		{
			// The scale at the start is the one restored afterwards. With no delegate the loop
			// never runs and the scale is reset at once.
			Vector3 original_scale = pulsatee.localScale;
			// A data set here would let the pulse continue an earlier pulse's phase. The
			// delegate-driven callers in this class pass null, so their phase starts now.
			float pulse_start = (data_set_to_use != null) ? data_set_to_use.m_pulse_start : RealTimeReplacement.real_time_since_startup;
			
			while (is_pulsing != null && is_pulsing())
			{
				yield return new WaitForEndOfFrame();
				
				float ping_pong_value = 1f + 2f * m_pulsating_amplitude * Mathf.PingPong((RealTimeReplacement.real_time_since_startup - pulse_start) * m_pulsating_frequency, 0.5f);
				pulsatee.localScale = ping_pong_value * original_scale;
			}
			
			pulsatee.localScale = original_scale;
		}
		
		// Removing the transform lets a later call pulse it again.
		m_active_pulsating_objects.Remove(pulsatee);
	}
	
	/// <summary>
	/// Shared state for duration pulses: how many coroutines are using it, the scale to return to,
	/// and the start and end of the current pulse on RealTimeReplacement's clock.
	/// </summary>
	public class PulsatingTextCoroutineDataSet
	{
		public int m_pulsating_coroutines_active = 0;
		public Vector3 m_pulsating_base_scale;
		public float m_pulse_start = 0f;
		public float m_pulse_end = 0f;
	}
	
	/// <summary>
	/// Starts animation 0 only if it is not already running, so repeated calls do not restart it.
	/// false returns the sprite to its static frame.
	/// </summary>
	public void set_currency_sprite_animating(bool animating)
	{
		if (m_bonus_currency_sprite)
		{
			if (animating)
			{			
				if (m_bonus_currency_sprite && !m_bonus_currency_sprite.IsAnimating())
				{
					m_bonus_currency_sprite.PlayAnim(0);
				}
			}
			else
			{
				m_bonus_currency_sprite.RevertToStatic();
			}
		}
	}
	
	/// <summary>
	/// Only a coroutine that finishes while it is the sole one waiting may set the flag. Example:
	/// enter main at 0 s, leave at 0.2 s and re-enter at 0.3 s. The first coroutine ends at 0.5 s
	/// with a count of 2 and changes nothing. The second ends at 0.8 s with a count of 1 and
	/// confirms main.
	/// </summary>
	private IEnumerator switching_to_main_active()
	{
		m_switching_coroutines_active++;
		
		yield return new WaitForSeconds(DELAY_BEFORE_CONSIDER_MAIN_ACTIVE);
		
		if (m_switching_coroutines_active == 1)
		{
			m_consider_main_panel_active = m_main_panel_active;
		}
		m_switching_coroutines_active--;
	}
	
	/// <summary>
	/// The slot array is created on the first registration, sized to PanelChange.PANEL_SIZE.
	/// Delegates combine with +=, so registering the same method twice makes it run twice per
	/// switch.
	/// </summary>
	public void register_panel_change_delegate(GameBase.NoArgumentDelegate panel_delegate, PanelChange panel_that_activates_call)
	{
		if (m_change_panel_delegates == null)
		{
			m_change_panel_delegates = new GameBase.NoArgumentDelegate[(int)PanelChange.PANEL_SIZE];
		}
		
		if (panel_that_activates_call != PanelChange.PANEL_SIZE)
		{
			m_change_panel_delegates[(int)panel_that_activates_call] += panel_delegate;
		}
	}
		
	/// <summary>
	/// -= removes one registration of the method. A method that was never registered leaves the
	/// slot unchanged.
	/// </summary>
	public void unregister_panel_change_delegate(GameBase.NoArgumentDelegate panel_delegate, PanelChange panel_that_activates_call)
	{
		if (m_change_panel_delegates != null && panel_that_activates_call != PanelChange.PANEL_SIZE)
		{
			m_change_panel_delegates[(int)panel_that_activates_call] -= panel_delegate;
		}		
	}
	
	/// <summary>
	/// Values past the last slot are clamped to PANEL_ALL, so passing PANEL_SIZE (15) fires slot
	/// 14. Empty slots are skipped.
	/// </summary>
	public void activate_panel_change_delegate(PanelChange panel_that_activates_call)
	{
		int array_index = Mathf.Min((int)panel_that_activates_call, (int)PanelChange.PANEL_SIZE - 1);
		if (m_change_panel_delegates != null && m_change_panel_delegates[array_index] != null)
		{
			m_change_panel_delegates[array_index]();
		}
	}
	
	/// <summary>
	/// One multicast delegate per PanelChange value, null until the first registration.
	/// </summary>
	private GameBase.NoArgumentDelegate[] m_change_panel_delegates = null;
	
	/// <summary>
	/// The panel init takes from initialPanel; comparing CurrentPanel with it defines "main is in
	/// front".
	/// </summary>
	protected UIPanelBase m_main_panel = null;
	
	/// <summary>
	/// All three start true, so before the first update the main panel counts as in front and
	/// settled.
	/// </summary>
	private bool m_main_panel_active = true;
	private bool m_main_panel_active_last_frame = true;
	private bool m_consider_main_panel_active = true;
	
	/// <summary>
	/// Set only through set_pop_up_open and read by is_pop_up_open.
	/// </summary>
	private bool m_pop_up_open = false;
	
	private bool [] m_inPanel;
	
	#region Type Pulsating Text
	
	/// <summary>
	/// Every text info made by the add_ui_text_mesh methods, refreshed in order by update.
	/// </summary>
	private List<GameUITextInfo.TextInfoBase> m_text_info_refs = new List<GameUITextInfo.TextInfoBase>();
	
	[SerializeField]
	private Transform m_playhaven_button_transform;
	private UIActionBtn m_playhaven_button;
	private ForceDeactivate[] m_playhaven_force_deactivate_objects;
	
	/// <summary>
	/// Amplitude 0.2 and frequency 2 give pulses that peak at 1.2 times the base scale, twice per
	/// second.
	/// </summary>
	private float m_pulsating_amplitude = 0.2f;
	private float m_pulsating_frequency = 2f;
	
	/// <summary>
	/// Parallel to m_text_mesh_hookups. Entries are created lazily by pulsate_text_of_type(type,
	/// duration).
	/// </summary>
	private PulsatingTextCoroutineDataSet[] m_type_pulsating_data_set = null;
	
	/// <summary>
	/// Count of switching_to_main_active coroutines that are still waiting.
	/// </summary>
	private int m_switching_coroutines_active = 0;
	
	/// <summary>
	/// Set by set_ads_permanently_disabled or from the saved purchase in load_instance_data.
	/// </summary>
	private bool m_ads_removed = false;
	
	/// <summary>
	/// Set at the end of load_instance_data; save_instance_data does nothing until then.
	/// </summary>
	private bool m_has_loaded = false;
	
	/// <summary>
	/// Transforms with a pulse coroutine running. Guards against two coroutines scaling the same
	/// transform.
	/// </summary>
	private List<Transform> m_active_pulsating_objects = new List<Transform>();
	
	#endregion
	
	/// <summary>
	/// Fires the catch-all slots first, then every slot from MAIN through SOCIAL whose description
	/// is a substring of the panel's name, so several may fire for one name. For example, a
	/// description "Shop" matches a panel named "ShopPanel" and fires PANEL_SHOP's delegates.
	/// </summary>
	private void switched_to_panel(UIPanelBase new_panel)
	{
		activate_panel_change_delegate(PanelChange.PANEL_ALL_NOT_SUB);
		activate_panel_change_delegate(PanelChange.PANEL_ALL);
		
		for (PanelChange i = PanelChange.PANEL_MAIN; i < PanelChange.PANEL_SUB_MENU; ++i)
		{
			if (new_panel.name.Contains(m_panel_description_array[(int)i]))
			{
				activate_panel_change_delegate(i);
			}
		}
	}
	
	/// <summary>
	/// A null sub panel means none is open, so the handlers for the top-level panel in front fire
	/// again. Otherwise the sub catch-alls fire, followed by slots 9 to 11 whose descriptions the
	/// name contains.
	/// </summary>
	public void switched_to_sub_panel(UIPanelBase new_panel)
	{
		if (new_panel == null)
		{
			switched_to_panel(curPanel);
			return;
		}
		activate_panel_change_delegate(PanelChange.PANEL_ALL_SUB);
		activate_panel_change_delegate(PanelChange.PANEL_ALL);
		
		for (PanelChange i = PanelChange.PANEL_SUB_MENU; i < PanelChange.PANEL_ALL_NOT_SUB; ++i)
		{
			if (new_panel.name.Contains(m_panel_description_array[(int)i]))
			{
				activate_panel_change_delegate(i);
			}
		}
	}
	
	#region PopUps
	
	/// <summary>
	/// Forwards to the pop-up manager when one is assigned. The shorter overloads below fill
	/// missing destinations and motions with NONE and the completion callback with null.
	/// </summary>
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, Action complete_delegate)
	{
		if (m_pop_up_manager)
		{
			m_pop_up_manager.display_text_pop_up(display_message,
			                                 font_color,
			                                 initial_position,
			                                 first_motion,
			                                 first_destination,
			                                 second_motion,
			                                 second_destination,
			                                 complete_delegate);
		}
	}
	
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, Action complete_delegate)
	{
		display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, second_destination, complete_delegate);
	}
	
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination)
	{
		display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, second_destination, null);
	}
	
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion)
	{
		display_text_pop_up(display_message, font_color, initial_position, first_motion, first_destination, second_motion, PopUpDescriptions.DestinationLocations.NONE, null);
	}
	
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.PopUpMotions second_motion)
	{
		display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, PopUpDescriptions.DestinationLocations.NONE, null);
	}
	
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination)
	{
		display_text_pop_up(display_message, font_color, initial_position, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, null);
	}
	
	public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion)
	{
		display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, null);
	}
	
	/// <summary>
	/// The target and all its children move onto the interface layer before the pop-up manager
	/// takes it.
	/// </summary>
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate, SoundItem.SoundEnum popup_sound, bool queue, bool skip_to_front_of_queue = false)
	{
		if (m_pop_up_manager)
		{
			UnityHelper.set_layer_recursively(target, INTERFACE_LAYER);
			m_pop_up_manager.display_game_object_pop_up(target,
			                                        first_motion,
			                                        first_destination,
			                                        second_motion,
			                                        second_destination,
			                                        should_destroy_after_delegate_logic,
			                                        complete_delegate,
			                                        popup_sound,
			                                        queue,
			                                        skip_to_front_of_queue);
		}
	}
	
	/// <summary>
	/// Overloads without a sound pass SOUND_NONE, and those without queue flags pass false for
	/// both.
	/// </summary>
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate, bool queue, bool skip_to_front_of_queue)
	{
		make_object_into_popup(target, first_motion, first_destination, second_motion, second_destination, should_destroy_after_delegate_logic, complete_delegate, SoundItem.SoundEnum.SOUND_NONE, queue, skip_to_front_of_queue);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		make_object_into_popup(target, first_motion, first_destination, second_motion, second_destination, should_destroy_after_delegate_logic, complete_delegate, false, false);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		make_object_into_popup(target, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, second_destination, should_destroy_after_delegate_logic, complete_delegate);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		make_object_into_popup(target, first_motion, first_destination, second_motion, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.PopUpMotions second_motion, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		make_object_into_popup(target, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate, SoundItem.SoundEnum popup_sound, bool queue, bool skip_to_front_of_queue)
	{
		make_object_into_popup(target, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate, popup_sound, queue, skip_to_front_of_queue);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate, bool queue, bool skip_to_front_of_queue)
	{
		make_object_into_popup(target, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate, queue, skip_to_front_of_queue);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		make_object_into_popup(target, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
	}
	
	public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, Func<GameObject, bool> should_destroy_after_delegate_logic, Action complete_delegate)
	{
		make_object_into_popup(target, first_motion, PopUpDescriptions.DestinationLocations.NONE, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
	}
	
	/// <summary>
	/// Passed straight to the pop-up manager when one is assigned.
	/// </summary>
	public void pause_popup_queue(bool pause)
	{
		if (m_pop_up_manager != null)
		{
			m_pop_up_manager.pause_popup_queue(pause);
		}
	}
	
	#endregion
	
	#region HelpTips
	
	/// <summary>
	/// These three calls use m_help_tip_manager without a check, so it must be assigned.
	/// </summary>
	public bool helptips_enabled()
	{
		return m_help_tip_manager.helptips_enabled();
	}
	
	public void display_help_message(HelpTipManager.HelpItemTypes help_item_type, bool add_to_front)
	{
		m_help_tip_manager.bring_in_help_tip(help_item_type, add_to_front);
	}
	
	public void display_help_message(HelpTipManager.HelpItemTypes help_item_type, StarManager.Destinations destination, bool add_to_front)
	{
		m_help_tip_manager.bring_in_help_tip(help_item_type, destination, add_to_front);
	}
	
	#endregion
	
	/// <summary>
	/// While ads are removed, a current panel whose lowercase name contains "main" keeps the banner
	/// off. Otherwise the banner is switched on if it is not already active.
	/// </summary>
	private void enable_ads()
	{
		if (m_ads_removed && curPanel.name.ToLower().Contains("main"))
		{
			return;
		}
		
		if (m_ad_banner && !m_ad_banner.active)
		{
			m_ad_banner.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Switches the banner off only if it is currently active.
	/// </summary>
	private void disable_ads()
	{
		if (m_ad_banner && m_ad_banner.active)
		{
			m_ad_banner.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Swaps the main-panel handler from enable_ads to disable_ads, hides the banner if main is in
	/// front, stores the purchase in SaveSystem and sets the flag. Each call also raises the listed
	/// HUD items by m_hud_item_move_delta again.
	/// </summary>
	public void set_ads_permanently_disabled()
	{
		unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_MAIN);
		unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_QUIT_TO_MAIN);
		
		register_panel_change_delegate(disable_ads, PanelChange.PANEL_MAIN);
		
		// curPanel must be set, and when it is main, m_ad_banner must be assigned.
		if (curPanel.name.ToLower().Contains("main"))
		{
			m_ad_banner.SetActiveRecursively(false);
		}
		
		SaveSystem.SetInt("ADS_DISABLED_PURCHASED", 1);
		
		m_ads_removed = true;
		
		foreach (GameObject list_hud_items_to_move in m_list_hud_items_to_move)
		{
			Vector3 new_pos = list_hud_items_to_move.transform.localPosition + Vector3.up * m_hud_item_move_delta;
			list_hud_items_to_move.transform.localPosition = new_pos;
		}
	}
	
	public bool are_ads_permanently_removed()
	{
		return m_ads_removed;
	}
	
	public void save_instance_data(int scene)
	{
		// Until load_instance_data has run, nothing is saved, so state that was never read back
		// does not overwrite the stored values.
		if (m_has_loaded)
		{
			if (m_shop_screen)
			{
				m_shop_screen.save_instance_data(scene);				
			}
			
			if (m_help_screen)
			{
				m_help_screen.save_instance_data(scene);
			}
			
			if (m_help_tip_manager)
			{
				m_help_tip_manager.save_instance_data();
			}
		}
	}
	
	public void load_instance_data(int scene)
	{
		// The stored purchase is read first so the shop screen can be given it. When it is set,
		// set_ads_permanently_disabled runs to apply the banner handlers and HUD offset.
		m_ads_removed = (SaveSystem.GetInt("ADS_DISABLED_PURCHASED", 0) != 0);
		
		if (m_ads_removed)
		{
			set_ads_permanently_disabled();
		}
		
		if (m_shop_screen)
		{
			m_shop_screen.load_instance_data(scene, m_ads_removed);
		}
		
		if (m_help_screen)
		{
			m_help_screen.load_instance_data(scene);
		}
		
		if (m_help_tip_manager)
		{
			m_help_tip_manager.load_instance_data();
		}
		
		// Set last, so save_instance_data starts writing only after every screen has read its
		// data.
		m_has_loaded = true;
	}
	
	/// <summary>
	/// After the base navigation, fires the panel-change delegates for whichever panel is now
	/// current, whether or not the move succeeded.
	/// </summary>
	public override bool MoveForward()
	{
		bool rv = base.MoveForward();
		
		switched_to_panel(curPanel);
		
		return rv;
	}
	
	public override bool MoveBack()
	{
		bool rv = base.MoveBack();
		
		switched_to_panel(curPanel);
		
		return rv;
	}
	
	/// <summary>
	/// Chooses delegates from the panel passed in rather than from curPanel.
	/// </summary>
	public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		
		switched_to_panel(panel);
	}
	
	/// <summary>
	/// Logs the metric event, then shows the no-network notice if the device is offline.
	/// </summary>
	public void facebook_button_pushed()
	{
		MetricsManager.log_event("Social::FacebookButton");
		display_no_internet_connection_message();
	}
	
	public bool display_no_internet_connection_message()
	{
		// Creates the notice only if none is up, a prefab is assigned and the device reports no
		// network. Returns true only when it made one.
		if (m_no_internet_connection_popup_instance == null && m_no_internet_connection_popup_prefab && Application.internetReachability == NetworkReachability.NotReachable)
		{
			m_no_internet_connection_popup_instance = (GameObject)Instantiate(m_no_internet_connection_popup_prefab);
			m_no_internet_connection_popup_instance.transform.localPosition = new Vector3(0f, 0f, -7f);
			
			UIButton ok_button = m_no_internet_connection_popup_instance.GetComponentInChildren<UIButton>();
			if (ok_button)
			{
				// The button invokes its method on this manager. When a SoundManager exists, the
				// button's click sound is replaced by the audio source that manager returns for
				// it.
				ok_button.scriptWithMethodToInvoke = this;
				SoundManager sound_manager = SoundManager.get_instance();
				if (sound_manager)
				{
					ok_button.soundOnClick = sound_manager.get_audio_source_from_prefab(ok_button.soundOnClick);
				}
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True when the device reports no network; the notice is then shown unless one is up already.
	/// </summary>
	public bool check_and_display_no_internet_connection_message()
	{
		display_no_internet_connection_message();
		return Application.internetReachability == NetworkReachability.NotReachable;
	}
	
	/// <summary>
	/// A panel scene such as "Shop_Panel" holds the panel "ShopPanel". If that panel is already in
	/// front when its scene arrives, it gets the callbacks a switch to it fires.
	/// </summary>
	public void invoke_panel_scene_loaded(string panel_scene_name)
	{
		// Exact, case-sensitive comparison after every underscore is removed.
		if (curPanel != null && curPanel.name == panel_scene_name.Replace("_", string.Empty))
		{
			switched_to_panel(curPanel);
		}
	}
	
	public void hide_no_internet_connection_message()
	{
		if (m_no_internet_connection_popup_instance != null)
		{
			// Unity destroys the object at the end of the frame. After that the field compares
			// equal to null, so display_no_internet_connection_message can create a new notice.
			Destroy(m_no_internet_connection_popup_instance);
		}
	}
}
