/*
 * Plays a timed help sequence in which a star sprite and two text objects start hidden. After an
 * initial delay the star appears with the first text. After a second delay the star walks to a
 * destination object, and then the second text and the dismiss button's tap handler come up. init
 * must be called to start it, and it registers destroy_help_popup with GameUIManager for the
 * PANEL_MAIN panel change. Both ways of removing the popup unregister that delegate before
 * destroying the game object.
 */
using UnityEngine;
using System.Collections;

public class HelpPopUp : MonoBehaviour
{
    [SerializeField] GameObject m_first_text_object;
    [SerializeField] GameObject m_second_text_object;
    [SerializeField] GameObject m_star_final_destination;
    [SerializeField] PackedSprite m_star_sprite;
    [SerializeField] UIButton m_dismiss_button;
    /// <summary>
    /// Seconds before the star and the first text appear.
    /// </summary>
    [SerializeField] float m_inital_delay = 1f;
    /// <summary>
    /// Seconds the first text stays up before the star starts walking.
    /// </summary>
    [SerializeField] float m_time_till_walk = 2f;
    /// <summary>
    /// Seconds the walk from the star's starting position to m_star_final_destination takes.
    /// </summary>
    [SerializeField] float m_walk_time = 1f;
    

    public void init()
    {
        // Everything is hidden first so nothing shows during the initial delay.
        if ( m_star_sprite )
        {
            m_star_sprite.gameObject.SetActiveRecursively( false );
        }
        if ( m_first_text_object )
        {
            m_first_text_object.SetActiveRecursively( false );
        }
        if ( m_second_text_object )
        {
            m_second_text_object.SetActiveRecursively( false );
        }
        

        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if ( game_ui_manager )
        {
            game_ui_manager.register_panel_change_delegate( destroy_help_popup, GameUIManager.PanelChange.PANEL_MAIN ); 
        }

        // The sequence runs only when a star sprite is set; otherwise the texts stay hidden and
        // the dismiss button never gets its handler.
        if ( m_star_sprite )
        {
            StartCoroutine( wait_then_move() );
        }
    }


    public IEnumerator wait_then_move()
    {

        yield return new WaitForSeconds( m_inital_delay );

        if ( m_star_sprite )
        {
            m_star_sprite.gameObject.SetActiveRecursively( true );
        }
        
        if ( m_first_text_object )
        {
            m_first_text_object.SetActiveRecursively( true ); 
        }
        // Animation index 0 plays while waiting, 1 during the walk and 2 once the star arrives.
        m_star_sprite.PlayAnim(0);

        yield return new WaitForSeconds( m_time_till_walk );

        if ( m_first_text_object )
        {
            m_first_text_object.SetActiveRecursively( false ); 
        }

        m_star_sprite.PlayAnim(1);
        // t advances by deltaTime / m_walk_time per frame, so with m_walk_time 2 at 60 fps it
        // grows about 0.0083 per frame and reaches 1 after roughly 120 frames.
        float walk_time_inverse = 1.0f/m_walk_time;
        Vector3 start_position = m_star_sprite.transform.position;

        for ( float t = 0; t < 1.0f; t += walk_time_inverse*Time.deltaTime )
        {
            // The destination position is re-read every frame, so a moving target is followed; the
            // loop stops once t reaches 1, possibly just short of the target.
            m_star_sprite.transform.position = Vector3.Lerp( start_position, m_star_final_destination.transform.position, t );
            yield return new WaitForEndOfFrame();
        }

        m_star_sprite.PlayAnim( 2 );
        if ( m_second_text_object )
        {
            m_second_text_object.SetActiveRecursively( true );
        }
        // The tap handler is added only after the walk, so earlier taps don't close the popup.
        if ( m_dismiss_button )
        {
            m_dismiss_button.AddInputDelegate( button_delegate );
        }
    }


    public void destroy_help_popup()
    {
        // Only an active popup is torn down here.
        if ( ( this.gameObject != null ) && this.gameObject.active )
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if ( game_ui_manager )
            {
                game_ui_manager.unregister_panel_change_delegate( destroy_help_popup, GameUIManager.PanelChange.PANEL_MAIN );
            }

            Destroy( gameObject );
        }
    }


    private void button_delegate( ref POINTER_INFO ptr )
    {
        // Only a completed tap closes the popup; other pointer events are ignored.
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if ( game_ui_manager )
            {
                game_ui_manager.unregister_panel_change_delegate( destroy_help_popup, GameUIManager.PanelChange.PANEL_MAIN );
            }

            Destroy( gameObject );
        }
    }
}
