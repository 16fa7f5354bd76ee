/*
 * Shows the welcome panel with the player's current consumable count, the saved maximum and the
 * offline and online regen rates, plus a login button that is hidden while a session is valid.
 * init turns the panel on, can add a logo instance under a given parent, fills in the counts and
 * rates, keeps the star manager and subscribes the button to login and logout events.
 * display_welcome_screen refreshes the same fields but can return early when nothing regenerated.
 * dismiss_welcome_screen turns the panel off and hands control back to the main panel, using the
 * star manager kept by init.
 */
using UnityEngine;

public class WelcomeScreen : MonoBehaviour 
{
	[SerializeField]    private string       	m_consumable_name;
	[SerializeField]	private UIProgressBar	m_consumable_progress_bar;
	[SerializeField]	private TextMesh		m_text_consumable_max_display;
	[SerializeField]	private TextMesh		m_text_consumable_regen_display;
	[SerializeField]	private TextMesh		m_text_consumable_regen_rate_offline_display;
	[SerializeField]	private TextMesh		m_text_consumable_regen_rate_online_display;
	
	[SerializeField]	private PackedSprite 	m_sprite_animated_logo;
	[SerializeField]	private GameObject		m_unity_animated_logo_prefab;
	[SerializeField]	private Transform		m_unity_animated_logo_prefab_parent;

	[SerializeField]    private UIButton		m_facebook_login_button;
	
    /// <summary>
    /// Fallback maximum, used only when nothing is saved under the scene-0 max key; a maximum of
    /// zero or less is drawn as a full bar.
    /// </summary>
    [SerializeField]    private int          	m_max_consumables = 20;

	/// <summary>
	/// Assigned in init and read only in dismiss_welcome_screen; if it is null, the star display
	/// step is skipped.
	/// </summary>
	private StarManager m_star_manager_hookup;

	public void init(Player player, StarManager star)
	{
		gameObject.SetActiveRecursively ( true );

		// Both references must be set, and each call to init creates one more logo instance under
		// the parent.
		if(m_unity_animated_logo_prefab && m_unity_animated_logo_prefab_parent)
		{
			GameObject temp = Instantiate(m_unity_animated_logo_prefab) as GameObject;
			temp.transform.parent = m_unity_animated_logo_prefab_parent;
            temp.transform.localPosition = new Vector3( 3.525829f, 14.45409f, -1.03129f );
            temp.transform.localScale = new Vector3( 0.01925944f, 0.01925944f, 0.01925944f );
		}		

		// Passing true forces the labels and bar to fill even when nothing regenerated, so the
		// return value can be ignored here.
		calculate_and_display_comsumables_regen(player, true);		
		calculate_and_display_consumables_regen_rate();

		m_star_manager_hookup = star;
		if(m_star_manager_hookup == null)
		{
			Debug.LogWarning("Star manager not hooked up in Welcome Screen");
		}

        GCFacebook.add_login_event( hide_facebook_login_button );
        GCFacebook.add_logout_event( show_facebook_login_button );
        // Hide(true) when the session is valid, so the button shows only to players who are not
        // logged in; the two handlers above keep it in step later.
        m_facebook_login_button.Hide( GCFacebook.is_session_valid( ) );

        PluginManager plugin_mgr = PluginManager.get_instance( );
        if( plugin_mgr != null )
        {
            plugin_mgr.show_ads( );
        }
	}

	/// <summary>
	/// Sets the consumables on screen based on regen rates. Returns true if regen has been found or the screen should be shown anyway, returns false other wize
	/// </summary>
	/// <returns><c>true</c> if this instance calculate and display comsumables regen; otherwise, <c>false</c>.</returns>
	/// <param name="player">Player.</param>
	/// <param name="show_screen_if_no_regen">If set to <c>true</c> show_screen_if_no_regen.</param>
	private bool calculate_and_display_comsumables_regen(Player player, bool show_screen_if_no_regen)
	{
		int items_to_regen;		
		// The returned count feeds the text and bar, while items_to_regen counts the newly
		// regenerated items and decides whether the panel is worth showing.
		int consumable = GameBase.regen_consumables(player, 0, out items_to_regen);
		
		if(items_to_regen > 0 || show_screen_if_no_regen) 
		{
			int max_consumables = SaveSystem.GetInt("scene" + 0 + "::max_consumables", m_max_consumables);

			if(m_text_consumable_max_display)
			{
                m_text_consumable_max_display.text = "" + max_consumables;
			}
			if(m_text_consumable_regen_display)
			{
				m_text_consumable_regen_display.text = "" + consumable;
			}
			if(m_consumable_progress_bar)
			{
				m_consumable_progress_bar.gameObject.SetActiveRecursively(true);
				if(max_consumables > 0)
				{		
					// Clamping keeps the bar at most full: with a count of 25 and a max of 20 it
					// gives 20/20 = 1.0, and with a count of 5 it gives 5/20 = 0.25.
					m_consumable_progress_bar.Value = (float) Mathf.Min((int)consumable, (int)max_consumables ) / (float) max_consumables;
				}
				else
				{
					// infinite consumables, dislay max bar
					m_consumable_progress_bar.Value = 1;
				}
			}			
		}
		// Returns the same condition that gated the update, so callers know whether the fields
		// were refreshed.
		return items_to_regen > 0 || show_screen_if_no_regen;
	}

	/// <summary>
	/// Returns false without activating anything when a player is given, nothing regenerated and
	/// showing is not forced. With a null player the counts are not refreshed but the screen is
	/// still shown.
	/// </summary>
	public bool display_welcome_screen(Player player, GameUIManager game_ui_manager, bool show_screen_if_no_regen)
	{
		if(player)
		{
			if(!calculate_and_display_comsumables_regen(player, show_screen_if_no_regen))
			{
				return false;
			}

			calculate_and_display_consumables_regen_rate();
		}

		gameObject.SetActiveRecursively ( true );

		if(game_ui_manager)
		{
			// The main panel is marked inactive while this screen is up; dismiss_welcome_screen
			// sets it back to true.
			game_ui_manager.set_consider_main_panel_active(false);
		}

		if(m_sprite_animated_logo)
		{
			m_sprite_animated_logo.PlayAnim(0);
		}

        m_facebook_login_button.Hide( GCFacebook.is_session_valid( ) );

        PluginManager plugin_mgr = PluginManager.get_instance( );
        if( plugin_mgr != null )
        {
            plugin_mgr.show_ads( );
        }

		return true;
	}

    public void dismiss_welcome_screen()
    {
        gameObject.SetActiveRecursively( false );
        GamePaplinko.set_game_started();
        if (m_star_manager_hookup)
        {
            m_star_manager_hookup.display_star(true);
        }

        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
        if (ui_mgr)
        {
            ui_mgr.set_consider_main_panel_active(true);
            ui_mgr.BringIn("MainPanel");
            ui_mgr.display_daily_bonus_screen();
        }
    }
	
	private void calculate_and_display_consumables_regen_rate()
	{				
		int scene = 0;
		// Rates come from save data, with GameBase defaults when no value is stored.
		float offline_time_per_consumable = SaveSystem.GetFloat("scene_" + scene + "::consumable_offline_regen_rate", GameBase.get_default_offline_time_per_consumable());
		float online_time_per_consumable = SaveSystem.GetFloat("scene_" + scene + "::consumable_online_regen_rate", GameBase.get_default_online_time_per_consumable());
		
		// With a rate of 5 the label reads "1 <consumable name> every 5 <unit>s", where the unit
		// is the text form of GameBase.get_offline_time_unit().
		m_text_consumable_regen_rate_offline_display.text = "1 " + GameBase.get_consumable_name() + " every " + offline_time_per_consumable + " " + GameBase.get_offline_time_unit() + "s";
		m_text_consumable_regen_rate_online_display.text = "1 " + GameBase.get_consumable_name() + " every " + online_time_per_consumable + " " + GameBase.get_online_time_unit() + "s";
	}

	private string get_offline_time_unit()
	{
		// System.Enum.GetName returns the member name, or null if the value is not a defined
		// member of TimeUnits.
		return System.Enum.GetName(typeof(GameBase.TimeUnits), GameBase.get_offline_time_unit());
	}

	public void facebook_login( )
	{
        GameUIManager game_ui_mgr = GameUIManager.get_instance( );
        // Login goes ahead only when a UI manager exists and its no-internet check returns false.
        // The metrics event is logged before the plugin call.
        if( game_ui_mgr != null &&
            !game_ui_mgr.display_no_internet_connection_message( ) )
        {
            PluginManager plugin_mgr = PluginManager.get_instance( );
            if( plugin_mgr )
            {
                MetricsManager.log_event_with_parameters( "Social::FacebookLogin", "Source", "WelcomeBack" );
                plugin_mgr.facebook_login( );
            }
        }
	}

    /// <summary>
    /// Registered as the logout handler in init.
    /// </summary>
    public void show_facebook_login_button( )
    {
        m_facebook_login_button.Hide( false );
    }

    /// <summary>
    /// Registered as the login handler in init.
    /// </summary>
    public void hide_facebook_login_button( )
    {
        m_facebook_login_button.Hide( true );
    }
}
