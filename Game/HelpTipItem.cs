/*
 * Shows one help tip that stays hidden until the StarManager signals it. init stores the text and
 * settings and hides the object. activate_logic then queues a star event and waits either for the
 * star button to be touched (tap-here tips) or for the star to reach this tip's destination, and
 * both paths call activate. Tapping dismiss or the lifetime running out report the dismissal to
 * StarManager and call the owner's delegate. In HelpTipManager that delegate calls destroy, which
 * undoes the registrations and pauses and removes the object.
 */
using UnityEngine;

public class HelpTipItem : MonoBehaviour
{
    [SerializeField]
    TextMesh m_help_text_mesh;

    [SerializeField]
    UIButton m_dismiss_button;

    /// <summary>
    /// Where the star is sent; destination_reached ignores arrivals at any other destination.
    /// </summary>
    StarManager.Destinations m_star_destination;

    bool m_wait_for_tap = false;

    /// <summary>
    /// Set once help_tip_dismissed has been reported, so a tap, the timeout and destroy report it
    /// only once between them.
    /// </summary>
    bool m_dismissed_tip = false;

    bool m_pause_on_activate = false;

    GameBase.NoArgumentDelegate m_button_delegate;

    /// <summary>
    /// Seconds the tip stays up after activation; zero or less means it waits for a tap.
    /// </summary>
    float m_time_to_live = -1.0f;

    StarManager m_star_manager_ref;

    
    public void init( string help_text, StarManager.Destinations star_destination, bool wait_for_tap, bool pause_on_display, float time_to_live, GameBase.NoArgumentDelegate button_delegate )
    {
        if ( m_help_text_mesh )
        {
            m_help_text_mesh.text = help_text;
        }

        // The delegate is stored only when there is a dismiss button, and the button stays hidden
        // until activate.
        if ( m_dismiss_button )
        {
            m_button_delegate = button_delegate;
            m_dismiss_button.AddInputDelegate( help_tip_dismiss );
            m_dismiss_button.Hide( true );
        }

        m_star_destination = star_destination;
        m_wait_for_tap = wait_for_tap;
        m_pause_on_activate = pause_on_display;

        // Renderers are disabled and the object deactivated so the tip is invisible until
        // activate.
        transform.set_renderer_recursively( false );
        gameObject.SetActiveRecursively( false );
        
        m_time_to_live = time_to_live;
    }


    public void activate_logic()
    {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if ( game_ui_manager )
        {
            m_star_manager_ref = game_ui_manager.get_star_manager();
            if ( m_star_manager_ref )
            {
                // Tap-here tips queue a HELP_ANIMATION event and wait for the star button; others
                // queue a HELP event and wait for the star to arrive.
                if ( m_wait_for_tap )
                {
                    m_star_manager_ref.add_star_event( StarManager.HelpItemType.HELP_ANIMATION, m_star_destination );
                    m_star_manager_ref.register_star_button_touched( help_tip_show_tip );
                }
                else
                {
                    m_star_manager_ref.add_star_event( StarManager.HelpItemType.HELP, m_star_destination );
                    m_star_manager_ref.register_star_destination_reached( destination_reached );
                }
            }
        }
    }


    void destination_reached( StarManager.Destinations destinations )
    {
        if ( destinations == m_star_destination )
        {
            // Unregistering here stops later arrivals at the same destination from activating the
            // tip again.
            m_star_manager_ref.help_tip_displayed();
            m_star_manager_ref.unregister_star_destination_reached( destination_reached );
            activate();
        }
    }


    void activate()
    {
        if ( gameObject )
        {
            gameObject.SetActiveRecursively( true );
            transform.set_renderer_recursively( true );


            // Pause the game upon tip occurring.
            if ( m_pause_on_activate )
            {
                GamePaplinko game_instance = GamePaplinko.get_instance_paplinko();
                if ( game_instance != null )
                {
                    // This pause is undone by the unpause_game call in destroy when
                    // m_pause_on_activate is set.
                    game_instance.pause_game( false );
                }
            }
            
            if ( m_dismiss_button )
            {
                m_dismiss_button.Hide( false );
                // The button is shown with Hide(false), but its renderer is then disabled, so the
                // button itself isn't drawn.
                m_dismiss_button.renderer.enabled = false;
            }

            if ( m_time_to_live > 0 )
            {
                // Invoke finds the method by its name string, so renaming timed_destroy would stop
                // the timer from reaching it.
                Invoke( "timed_destroy", m_time_to_live );
            }

            if ( m_star_manager_ref )
            {
                // The star stays paused while the tip is up; destroy unpauses it.
                m_star_manager_ref.set_star_paused();
            }
        }
    }




    public void destroy()
    {

        if ( m_star_manager_ref )
        {
            // For seperate display and dismissal logic.
            if ( !m_dismissed_tip )
            {
                m_star_manager_ref.help_tip_dismissed();
                m_dismissed_tip = true;
            }

            // Both callbacks are unregistered whichever mode was used, so neither can reach a
            // destroyed tip.
            m_star_manager_ref.unregister_star_destination_reached( destination_reached );
            m_star_manager_ref.unregister_star_button_touched( help_tip_show_tip );
            m_star_manager_ref.dismiss_star_button();
            m_star_manager_ref.set_star_unpaused();
        }

        if ( m_pause_on_activate )
        {
            GamePaplinko game_instance = GamePaplinko.get_instance_paplinko();
            if ( game_instance != null )
            {
                game_instance.unpause_game( false );
            }
        }
        Destroy( gameObject );
    }


    void help_tip_show_tip()
    {
        if ( m_star_manager_ref )
        {
            m_star_manager_ref.help_tip_displayed();

            m_star_manager_ref.unregister_star_button_touched( help_tip_show_tip );
        }

        activate();
    }
        

    /// <summary>
    /// A tap reports the dismissal and hands over to the delegate; this tip doesn't destroy itself.
    /// </summary>
    void help_tip_dismiss( ref POINTER_INFO ptr )
    {
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            if ( ( m_star_manager_ref != null ) && ( !m_dismissed_tip ) )
            {
                m_star_manager_ref.help_tip_dismissed();
                m_dismissed_tip = true;
            }
            
            if ( m_button_delegate != null )
            {
                m_button_delegate();
            }
        }
    }


    /// <summary>
    /// Does the same as a dismiss tap when the lifetime runs out.
    /// </summary>
    void timed_destroy()
    {
        if ( ( m_star_manager_ref != null ) && ( !m_dismissed_tip ) )
        {
            m_star_manager_ref.help_tip_dismissed();
            m_dismissed_tip = true;
        }
            
        if ( m_button_delegate != null )
        {
            m_button_delegate();
        }
    }
}
