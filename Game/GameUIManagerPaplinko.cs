using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameUIManagerPaplinko : GameUIManager
{

	public static GameUIManagerPaplinko get_instance_paplinko()
	{
		return GameUIManager.get_instance() as GameUIManagerPaplinko;
	}
	
	public enum TopMenuButtonType
	{
		PRIZES,
		PUZZLES,
		ACHIEVEMENTS,
		MOREGAMES,
		
	}

	[SerializeField] private PuzzleUIManager m_puzzle_ui_manager;
	[SerializeField] private PuzzleMenuScreen m_puzzle_menu_screen;
	[SerializeField] private RespawnPopupScreen	m_respawn_screen;
	[SerializeField] private WelcomeScreen m_welcome_screen;
	[SerializeField] private DailyBonusManager m_daily_bonus_manager;
	[SerializeField] private StarManager	m_star_manager;
	[SerializeField] private EffectsScreen	m_effects_screen;
	[SerializeField] private ExitPopup m_exit_popup;
	[SerializeField] private MissionScreen m_mission_screen;
	[SerializeField] private SocialScreen m_social_screen;
	[SerializeField] private PackedSprite[] m_available_spawn_dots;
	[SerializeField] private GameObject m_ball_icon_spawn;
	[SerializeField] private PackedSprite m_high_score_background;
	[SerializeField] private UIBtnChangePanel m_top_menu_prize_button;
	[SerializeField] private UIBtnChangePanel m_top_menu_puzzle_button;
	[SerializeField] private UIButton m_top_menu_achievement_button;
	[SerializeField] private UIButton m_top_menu_more_games_button;
	[SerializeField] private PopUpManager.EventPopUp[] m_event_pop_ups;
	[SerializeField] private StartupTutorialPopUp m_start_up_tutorial_prefab;
	[SerializeField] private GameUIManager.PanelChange[] m_panels_to_show_ads;
	[SerializeField] private GameUIManager.PanelChange[] m_panels_to_hide_ads;
	[SerializeField] private AspectRatio[] m_main_panel_ad_aspect_ratios;
	[SerializeField] private AudioSource m_back_button_sound;
	[SerializeField] private float m_more_games_timeout = 10.0f;
	
	private GameBase.GetIntDelegate m_get_current_available_spawns = null;
	private GameObject m_current_ball_icon;
	private GameObject m_current_top_menu_item = null;
	private int m_last_available_spawns = -1;
	private float m_quit_availability_timer = 2.0f;
	private bool m_more_games_enabled = true;
	private float m_more_games_timer = 0.0f;
	private StartupTutorialPopUp m_tutorial_pop_up = null;
	
	public void init( GamePaplinko game, Player player, LevelManager level_manager, PuzzleManager puzzle_manager, SpawnerPaplinko spawner, BonusManagerPaplinko bonus_manager )
	{
		base.init( game, player, level_manager );
		
		reset_high_score_animation( 0, false );

		if( game )
		{
			game.register_miss_collected_delegate( new GameBase.IntValueChangedWithBoolDelegate( reset_high_score_animation ) );
			game.register_new_high_score_delegate( new GameBase.NoArgumentDelegate( play_high_score_animation ) );
			game.register_multiplier_changed_delegate( new GameBase.FloatValueChangedDelegate( pulsate_multiplier_text ) );
			
			if( ( game.get_high_score() > 0 ) &&
				( game.get_high_score() == game.get_current_score() ) &&
				m_high_score_background )
			{
				m_high_score_background.transform.set_renderer_recursively( true );
				m_high_score_background.PlayAnim( 0 );
			}
			
			if( game.get_number_of_runs() == 0 &&
				m_start_up_tutorial_prefab )
			{
				m_tutorial_pop_up = (StartupTutorialPopUp)GameObject.Instantiate( m_start_up_tutorial_prefab );
				m_tutorial_pop_up.init( this );
			}
		}
		
		if( m_puzzle_ui_manager )
		{
			m_puzzle_ui_manager.init( this, puzzle_manager, m_help_tip_manager, m_shop_screen );
		}
		else
		{
			Debug.LogWarning( "Puzzle manager is not in scene" );
		}
		
		if( m_puzzle_menu_screen )
		{
			m_puzzle_menu_screen.init( puzzle_manager, m_puzzle_ui_manager );
		}
		else
		{
			Debug.LogWarning( "Puzzle menu screen is not in scene" );
		}

		if( m_respawn_screen ) 
		{
			m_respawn_screen.init( spawner, game, player );
		} 
		else 
		{
			Debug.LogWarning( "Respawn screen is not in scene" );
		}
		
		if( m_welcome_screen && m_star_manager )
		{
			if( !game.is_first_run() ) 
			{
				m_welcome_screen.init( player, m_star_manager );
			}
			
			m_star_manager.init( game, spawner, m_level_up_hud );
		}
		else
		{
			Debug.LogWarning( "Welcome screen (" + m_welcome_screen + ") or star manager (" + m_star_manager + ") is not in scene" );
		}
		
		if( !m_ball_icon_spawn )
		{
			Debug.LogWarning( "Ball Icon spawn point object not attached on GameUIManagerPaplinko" );
		}

		if( m_effects_screen )
		{
			m_effects_screen.init( bonus_manager, player, this );
		}
		else
		{
			Debug.LogWarning( "Effects Screen is not in scene" );
		}
		
		if( m_mission_screen )
		{
			m_mission_screen.init();
		}
		
		if( m_social_screen )
		{
			m_social_screen.init();
		}
		
		if( m_exit_popup )
		{
			StartCoroutine( quit_availability_countdown() );
		}
		else
		{
			Debug.LogWarning( "Exit Popup is not in scene" );
		}
		
		bool enough_os_version = false;
		#if UNITY_ANDROID
		enough_os_version = UnityHelper.IsOSVersionIsGreaterOrEqualToThisVersion( "2.2" );
		#endif
		
		if( enough_os_version &&
			UnityHelper.get_android_id() != "9774d56d682e549c" )
		{
			swap_top_menu_button( GameUIManagerPaplinko.TopMenuButtonType.MOREGAMES, null );
		}
		else 
		{
			m_more_games_enabled = false;
			swap_top_menu_button( GameUIManagerPaplinko.TopMenuButtonType.PRIZES, null );
		}

		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_shop_pop_ups ), GameUIManager.PanelChange.PANEL_MAIN );
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_SHOP);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_PRIZE);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_PUZZLE);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_HELP);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_OPTIONS);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
		register_panel_change_delegate( new GameBase.NoArgumentDelegate( close_misc_pop_ups ), GameUIManager.PanelChange.PANEL_SOCIAL);
		
		init_panel_ad_visibility();

		player.register_level_gain_handler( new GameBase.IntValueChangedDelegate( check_for_display_rate_us_dialog ) );
		
		m_last_available_spawns = -1;
	}
	
	public override void init_panel_descriptions()
	{
		m_panel_description_array = new string[12];
		
		m_panel_description_array[0] = "Main";
		
		m_panel_description_array[1] = "Prize";
		m_panel_description_array[2] = "Puzzle";
		m_panel_description_array[3] = "PuzzleMenu";
		m_panel_description_array[4] = "Shop";
		m_panel_description_array[5] = "Help";
		m_panel_description_array[6] = "Achievement";
		m_panel_description_array[7] = "Quit";
		m_panel_description_array[11] = "Mission";
		m_panel_description_array[10] = "Options";
		m_panel_description_array[9] = "PopOut";
		m_panel_description_array[8] = "Social";
	}
	
	public void init_panel_ad_visibility()
	{
		bool found_main_panel = false;
		foreach( AspectRatio ratio in m_main_panel_ad_aspect_ratios )
		{
			if( AspectRatios.GetAspectRatio() == ratio )
			{
				found_main_panel = true;
				break;
			}
		}
		
		if( found_main_panel )
		{
			register_panel_change_delegate( new GameBase.NoArgumentDelegate( show_ad_banner ), GameUIManager.PanelChange.PANEL_MAIN );
		}
		else
		{
			register_panel_change_delegate( new GameBase.NoArgumentDelegate( hide_ad_banner ), GameUIManager.PanelChange.PANEL_MAIN );
		}
		
		foreach( GameUIManager.PanelChange panel in m_panels_to_show_ads )
		{
			register_panel_change_delegate( new GameBase.NoArgumentDelegate( show_ad_banner ), panel );
		}
		
		foreach( GameUIManager.PanelChange panel in m_panels_to_hide_ads )
		{
			register_panel_change_delegate( new GameBase.NoArgumentDelegate( hide_ad_banner ), panel );
		}
	}
	
	public override void update( GameBase game, Player player, LevelManager lvl_mgr )
	{
		base.update( game, player, lvl_mgr );
		
		if( m_puzzle_ui_manager )
		{
			m_puzzle_ui_manager.update();
		}
		
		if( m_respawn_screen )
		{
			m_respawn_screen.update();
		}
		
		if( m_star_manager )
		{
			m_star_manager.update();
		}
		
		if( m_social_screen )
		{
			m_social_screen.update();
		}
		
		if( m_get_current_available_spawns != null &&
			m_last_available_spawns != m_get_current_available_spawns() )
		{
			m_last_available_spawns = m_get_current_available_spawns();
			
			int i = 0;
			for( ; i < m_get_current_available_spawns() && i < m_available_spawn_dots.Length; ++i )
			{
				if( m_available_spawn_dots[i] )
				{
					m_available_spawn_dots[i].renderer.enabled = true;
				}
			}
			
			for( ; i < m_available_spawn_dots.Length; ++i )
			{
				if( m_available_spawn_dots[i] )
				{
					m_available_spawn_dots[i].renderer.enabled = false;
				}
			}
		}
		
		// runs in cycles of every m_more_games_timeout
		if( m_more_games_enabled )
		{
			if( m_more_games_timer > 0.0f )
			{
				m_more_games_timer -= Time.deltaTime;
			}
			else if( m_top_menu_more_games_button.IsHidden() )
			{
				swap_top_menu_button( GameUIManagerPaplinko.TopMenuButtonType.MOREGAMES, null );
			}
		}
		
		if( is_main_panel_current_and_active() )
		{
			//update the performance monitor
			PerformanceMonitor.update();
		}
	}
	
	public bool is_main_panel_current_and_popups_closed()
	{
		bool are_panels_closed = false;
		if( CurrentPanel != m_main_panel )					{ are_panels_closed = true; }
		else if( is_exit_popup_displaying() )				{ are_panels_closed = true; }
		else if( is_mission_screen_displaying() )			{ are_panels_closed = true; }
		else if( is_welcome_popup_displaying() )			{ are_panels_closed = true; }
		else if( is_daily_popup_displaying() )				{ are_panels_closed = true; }
		else if( m_social_screen.is_social_popup_displaying() ) { are_panels_closed = true; }
		else if( is_tutorial_popup_displaying() )			{ are_panels_closed = true; }
		return !are_panels_closed;
	}
	
	public override void pause_hide_game_ui_logic( bool pause )
	{
		if( m_pop_up_manager )
		{
			m_pop_up_manager.pause_hide_pop_ups( pause );
		}
	}
	
	public override void pause_game_ui_logic( bool pause )
	{
		if( m_star_manager )
		{
			m_star_manager.set_layer_to( pause ? 9 : 8 );
		}
	}
	
	public override void android_menu_logic()
	{
		if( is_main_panel_current_and_popups_closed() )
		{
			m_pop_up_menu.toggle_menu( true );
		}
	}
	
	public override void android_back_logic()
	{
		if( m_exit_popup.check_for_quit() )
		{
			return;
		}
		else if( close_startup_tutorial() ||
				 m_tutorial_pop_up )
		{
			return;
		}
		
		if( curPanel.name.Contains( "Puzzle" ) )
		{
			if( close_open_puzzle_pop_ups() ||
				( m_puzzle_ui_manager != null &&
				  m_puzzle_ui_manager.check_selected_puzzle_complete() ) )
			{
				return;
			}
		}
		
		if( close_pop_ups() ||
			close_open_welcome_screen() )
		{
			m_back_button_sound.Play();
		}
		else if( is_main_panel_current_and_active() )
		{
			if( !dismiss_pop_up_menu() )
			{
				m_exit_popup.show_popup();
			}
		}
		else
		{
			m_back_button_sound.Play();
			BringIn( "MainPanel" );
		}
	}
	
	public bool close_pop_ups()
	{
		bool at_least_one_been_closed = false;
		
		if( close_open_shop_pop_ups() )
		{
			at_least_one_been_closed = true;
		}
		
		if( close_open_prize_pop_ups() )
		{
			at_least_one_been_closed = true;
		}

		if( close_open_puzzle_pop_ups() )
		{
			at_least_one_been_closed = true;
		}
		
		if( close_open_social_pop_ups() )
		{
			at_least_one_been_closed = true;
		}
		
		if( close_open_misc_pop_ups() )
		{
			at_least_one_been_closed = true;
		}
		
		return at_least_one_been_closed;
	}

	public bool is_daily_popup_displaying()
	{
		return m_daily_bonus_manager.gameObject.active;
	}
	
	public bool is_exit_popup_displaying()
	{
		return m_exit_popup.gameObject.active;
	}

	public bool is_mission_screen_displaying()
	{
		return m_mission_screen.gameObject.active;
	}
	
	public bool is_welcome_popup_displaying()
	{
		return m_welcome_screen.gameObject.active;
	}
	
	public bool is_tutorial_popup_displaying()
	{
		//special case as m_tutorial_pop_up is instantiated and getting disabled kind of like pop up
		if( m_tutorial_pop_up != null &&
			m_tutorial_pop_up.gameObject.active )
		{
			return true;
		}
		return false;
	}
	
	public void close_exit_popup()
	{
		if( m_exit_popup )
		{
			m_exit_popup.dismiss_popup();
		}
	}

	void close_shop_pop_ups()
	{
		close_open_shop_pop_ups();
	}
	
	bool close_open_shop_pop_ups()
	{
		if( m_shop_screen )
		{
			return m_shop_screen.close_open_pop_ups();
		}
		
		return false;
	}
	
	bool close_startup_tutorial()
	{
		if( m_tutorial_pop_up )
		{
			return m_tutorial_pop_up.close_tutorial();
		}
		
		return false;
	}
	
	bool close_open_prize_pop_ups()
	{
		if( m_prizes_screen )
		{
			return m_prizes_screen.close_open_pop_ups();
		}
		
		return false;
	}
	
	bool close_open_puzzle_pop_ups()
	{
		if( m_puzzle_ui_manager != null )
		{
			return m_puzzle_ui_manager.close_open_pop_ups();
		}
		
		return false;
	}
	
	bool close_open_social_pop_ups()
	{
		if( m_social_screen != null )
		{
			return m_social_screen.hide_facebook_dialog();
		}
		
		return false;
	}
	
	bool close_open_welcome_screen()
	{
		bool is_welcome_screen_closed = false;
		if( m_welcome_screen.gameObject.active )
		{
			m_welcome_screen.dismiss_welcome_screen();
			is_welcome_screen_closed = true;
		}
		return is_welcome_screen_closed;
	}
	
	void close_misc_pop_ups()
	{
		close_open_misc_pop_ups();

		if( GameBase.get_instance() )
		{
			GameBase.get_instance().pause_game();
		}
	}
	bool close_open_misc_pop_ups()
	{
		bool at_least_one_dismissed = false;
		
		if( m_no_internet_connection_popup_instance != null &&
			m_no_internet_connection_popup_instance.gameObject.active )
		{
			hide_no_internet_connection_message();
			at_least_one_dismissed = true;
		}
		
		if( m_options_screen.gameObject.active )
		{
			m_options_screen.close_options_menu();
			at_least_one_dismissed = true;
		}
		
		if( m_daily_bonus_manager.gameObject.active )
		{
			m_daily_bonus_manager.hide_daily_bonus_manager();
			at_least_one_dismissed = true;
		}
		
		if( m_respawn_screen.gameObject.active )
		{
			m_respawn_screen.dismiss_respawn_popup();
			at_least_one_dismissed = true;
		}
		
		if( m_mission_screen.gameObject.active )
		{
			m_mission_screen.close_mission_screen();
			at_least_one_dismissed = true;
		}
		
		if( m_exit_popup.gameObject.active )
		{
			m_exit_popup.dismiss_popup();
			at_least_one_dismissed = true;
		}
	
		return at_least_one_dismissed;
	}
	
	public bool dismiss_pop_up_menu()
	{
		if( m_pop_up_menu.is_menu_open() )
		{
			m_pop_up_menu.dismiss_menu();
			return true;
		}
		return false;
	}
	
	public void return_from_pause( Player player )
	{
		PaplinkoManager pccm = PaplinkoManager.get_instance();
		if( pccm != null )
		{
			pccm.return_ball();
		}
		if( m_mission_screen )
		{
			m_mission_screen.return_from_pause();
		}

		if( m_pop_up_menu )
		{
			m_pop_up_menu.return_from_pause();
		}

		if( m_welcome_screen &&
			!m_welcome_screen.display_welcome_screen( player, this, false ) )
		{
			// show the daily bonus screen if coming back to the main screen and no pop ups showing
			if( is_main_panel_current_and_active() && !is_welcome_popup_displaying() )
			{
				GamePaplinko gpaplinko = GamePaplinko.get_instance_paplinko();
				if( gpaplinko != null )
				{
					gpaplinko.unpause_game();
				}
				display_daily_bonus_screen();
			}
			return;
		}
		
		close_pop_ups();
		
		if( m_daily_bonus_manager &&
			m_daily_bonus_manager.gameObject.active )
		{
			m_daily_bonus_manager.hide_daily_bonus_manager();
		}
	}
	
	public void display_daily_bonus_screen()
	{
		if( m_daily_bonus_manager )
		{
			m_daily_bonus_manager.init();
			m_daily_bonus_manager.display_daily_bonus_manager( this );
		}
	}
	
	private IEnumerator quit_availability_countdown()
	{
		while( m_quit_availability_timer > 0.0f )
		{
			m_quit_availability_timer -= Time.deltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		
		if( m_exit_popup != null )
		{
			m_exit_popup.set_can_quit( true );
		}
	}
	
	public void register_get_current_available_spawns_delegate( GameBase.GetIntDelegate get_current_available_spawns)
	{
		m_get_current_available_spawns = get_current_available_spawns;
	}
	
	public void switch_ball_icons( GameObject prefab )
	{
		if( prefab != null &&
			m_ball_icon_spawn != null )
		{
			if( m_current_ball_icon != null )
			{
				GameObject.Destroy( m_current_ball_icon );
			}
			
			m_current_ball_icon = (GameObject)GameObject.Instantiate( prefab );
			m_current_ball_icon.transform.parent = m_ball_icon_spawn.transform;
			m_current_ball_icon.transform.localPosition = Vector3.zero;
			m_current_ball_icon.transform.localRotation = Quaternion.identity;
		}
	}
	
	public void play_high_score_animation()
	{
		if( m_high_score_background )
		{
			m_high_score_background.transform.set_renderer_recursively( true );
			m_high_score_background.PlayAnim( 0 );
		}
		
		pulsate_text_of_type( GameUIManager.TextMeshType.CURRENT_SCORE_COUNT, 1.0f );
	}
	
	public void reset_high_score_animation( int miss_type, bool toggle )
	{
		if( miss_type == 0 ||
			miss_type == 2 )
		{		
			if( m_high_score_background )
			{
				m_high_score_background.RevertToStatic();
				m_high_score_background.transform.set_renderer_recursively( false );
			}
		}
	}
	
	public void pulsate_multiplier_text( float new_value )
	{		
		if( new_value > 0.0f )
		{
			pulsate_text_of_type( GameUIManager.TextMeshType.SCORE_MULTIPLIER, 1.0f );
		}
	}
	
	public StarManager get_star_manager()
	{
		return m_star_manager;
	}
	
	public void add_star_event( StarManager.HelpItemType type )
	{
		if( m_star_manager )
		{
			m_star_manager.add_star_event( type );
		}
	}

	public void swap_top_menu_button( GameUIManagerPaplinko.TopMenuButtonType type, GameObject item )
	{
		if( m_current_top_menu_item != null &&
			m_current_top_menu_item != m_top_menu_more_games_button )
		{
			GameObject.Destroy( m_current_top_menu_item );
		}
		
		m_current_top_menu_item = item;
		
		if( item )
		{
			item.transform.parent = initialPanel.transform;
			item.transform.position = m_top_menu_prize_button.transform.position - Vector3.forward;
		}

		m_top_menu_prize_button.Hide( type != GameUIManagerPaplinko.TopMenuButtonType.PRIZES );
		m_top_menu_puzzle_button.Hide( type != GameUIManagerPaplinko.TopMenuButtonType.PUZZLES );	
		m_top_menu_achievement_button.Hide( type != GameUIManagerPaplinko.TopMenuButtonType.ACHIEVEMENTS );
		m_top_menu_more_games_button.Hide( type != GameUIManagerPaplinko.TopMenuButtonType.MOREGAMES );
		m_top_menu_more_games_button.transform.set_renderer_recursively( type == GameUIManagerPaplinko.TopMenuButtonType.MOREGAMES );
		
		// restart the more games menu close button timer
		m_more_games_timer = m_more_games_timeout;
		
		if( type == GameUIManagerPaplinko.TopMenuButtonType.MOREGAMES )
		{
			m_star_manager.turn_off_context_button_fx();
		}
	}
	
	public void show_ad_banner()
	{
		PluginManager plugin_manager = PluginManager.get_instance();
		if( plugin_manager != null )
		{
			plugin_manager.show_ads();
		}
	}
	
	public void hide_ad_banner()
	{
		PluginManager plugin_manager = PluginManager.get_instance();
		if( plugin_manager != null )
		{
			plugin_manager.hide_ads();
		}
	}

	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event )
	{
		return popup_event( pop_up_event, null, null );
	}

	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event, PackedSprite pop_up_icon )
	{
		return popup_event( pop_up_event, pop_up_icon, null );
	}
	
	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event, PackedSprite pop_up_icon, Func<GameObject, bool> destroy_action )
	{
		return popup_event( pop_up_event, pop_up_icon, destroy_action, SoundItem.SoundEnum.SOUND_NONE );
	}

	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event, PackedSprite pop_up_icon, Func<GameObject, bool> destroy_action, SoundItem.SoundEnum popup_sound )
	{
		GameObject popup = null;
		
		if( pop_up_event != PopUpManager.PopUpEvent.None )
		{
			foreach( PopUpManager.EventPopUp event_pop_up in m_event_pop_ups)
			{
				if( event_pop_up.popup_event == pop_up_event )
				{
					popup = (GameObject)GameObject.Instantiate( event_pop_up.popup_prefab );
					popup.transform.localPosition += new Vector3( 0, 0, 8 );
					
					if( pop_up_icon != null )
					{
						PackedSprite icon = (PackedSprite) GameObject.Instantiate( pop_up_icon );
						icon.transform.parent = popup.transform;
						icon.transform.localPosition = Vector3.back * 0.05f;
						icon.transform.localScale = new Vector3( 0.6f, 0.6f, 0.6f );
					}
					
					if( event_pop_up.long_popup )
					{
						make_object_into_popup( popup,
											    PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
											    PopUpDescriptions.DestinationLocations.CENTER_EVENT_LONG_WAIT,
												destroy_action,
												null,
												popup_sound,
												true,
												event_pop_up.skip_to_front_of_queue );
					}
					else
					{
						make_object_into_popup( popup,
											    PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
											    PopUpDescriptions.DestinationLocations.CENTER_EVENT,
												destroy_action,
												null,
												popup_sound,
												true,
												event_pop_up.skip_to_front_of_queue );
					}
					break;
				}
			}
		}
		
		return popup;
	}
	
	public void destroy_active_popup( GameObject popup )
	{
		m_pop_up_manager.destroy_active_popup( popup );
	}
	
	public void add_popup_queue_empty_delegate( Action queue_empty )
	{
		m_pop_up_manager.add_popup_queue_empty_delegate( queue_empty );
	}
	
	public void remove_popup_queue_empty_delegate( Action queue_empty )
	{
		m_pop_up_manager.remove_popup_queue_empty_delegate( queue_empty );
	}
	
	private void check_for_display_rate_us_dialog( int current_level )
	{
		if( current_level >= 10 )
		{
			add_popup_queue_empty_delegate( display_rate_us_dialog );
		}
	}
	
	private void display_rate_us_dialog()
	{
		PluginManager plugin_manager = PluginManager.get_instance();
		if( plugin_manager != null )
		{
			plugin_manager.show_rate_us_dialog();
		}
		remove_popup_queue_empty_delegate( display_rate_us_dialog );
	}
}
