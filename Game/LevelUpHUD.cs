/*
 * Animates an XP progress bar, level text and bonus icon. init sets them from the starting XP and
 * level. update_xp_progress adds XP and counts the levels it crosses in m_levels_gained. The
 * owner's per-frame update call fills the bar, and each time it fills while levels are pending,
 * start_level_up raises the shown level, fires m_level_up_delegate and sends off or destroys the
 * old bonus icon. After m_bonus_change_time the next icon replaces it and the bar resets, and
 * m_leveled_up stops the bar from moving during that swap. With no levels pending, the bar eases
 * toward the XP held within the current level.
 */
using UnityEngine;
using System.Collections;

public class LevelUpHUD : MonoBehaviour
{

    //used for updating progress bar values
    private float m_lerp_step_value;
    /// <summary>
    /// XP per second the bar may advance, computed as get_xp_to_next(level) /
    /// m_progress_update_speed, e.g. 100 XP with speed 5 gives 20 XP per second.
    /// </summary>
    private float m_current_xp_per_second;
    
    //for updating xp to next value
    private int m_levels_gained;
    /// <summary>
    /// XP held inside the current level, in XP units rather than as a bar fraction.
    /// </summary>
    private float m_current_xp_progress;

    //for controlling level up motion
    private bool m_leveled_up;
    
    //for bonus change motion
    private PackedSprite m_next_sprite;    
    private GameObject m_current_bonus_sprite;

    /// <summary>
    /// Multicast; start_level_up invokes it with each new level number.
    /// </summary>
    public System.Action<int> m_level_up_delegate;

    [SerializeField] UIProgressBar m_progress_bar;

    [SerializeField] TextMesh m_level_text_mesh;
    [SerializeField] TextMesh m_xp_text_mesh;        

    [SerializeField] GameObject m_bonus_icon;
    [SerializeField] TextMesh m_bonus_amount_text;   
    
    /// <summary>
    /// Seconds a full bar takes to fill; m_lerp_step_value is its inverse.
    /// </summary>
    [SerializeField] float m_progress_update_speed = 5;
    /// <summary>
    /// Delay before the next level's bonus icon replaces the old one.
    /// </summary>
    [SerializeField] float m_bonus_change_time = 1.5f;
    
    public void init(float xp_value, int player_level, LevelManager level_manager)
    {
        if( !m_bonus_icon )
            Debug.LogWarning("Bonus icon not set up in level up hud.");
        if( !m_level_text_mesh )
            Debug.LogWarning("level text mesh not set up in level up hud.");          
        if( !m_bonus_amount_text )
            Debug.LogWarning("level text mesh not set up in level up hud.");    
            
        if( !m_progress_bar )
        {
            Debug.LogError("LevelUpHUD: not all progress bars hooked up.");
        }
        
        
        if ( level_manager)
        {
            // A zero requirement skips this, avoiding a division by zero and leaving
            // m_current_xp_progress unchanged.
            if ( level_manager.get_xp_to_next( player_level ) != 0 )
            {
                m_progress_bar.Value = xp_value / level_manager.get_xp_to_next( player_level );
                m_current_xp_progress = xp_value;
            }
        }
        
        // For example, speed 5 gives a step of 0.2 of the bar per second.
        m_lerp_step_value = 1.0f / m_progress_update_speed;

        if ( level_manager)
        {
            m_current_xp_per_second = level_manager.get_xp_to_next( player_level ) * m_lerp_step_value;
        }

        if ( m_level_text_mesh )
        {
            // start_level_up parses this text back with int.Parse, so it must hold only the level
            // number.
            m_level_text_mesh.text = string.Empty + player_level;
        }

        if ( m_xp_text_mesh )
        {
            // Like the checks above, this reads level_manager only when it is set.
            if ( level_manager )
            {
                m_xp_text_mesh.text = m_current_xp_progress + "/" + level_manager.get_xp_to_next( player_level );
            }
        }
        
        if ( level_manager && m_bonus_amount_text )
        {
            set_up_sprite( level_manager.get_bonus_icon( player_level ) );

            // An amount of zero or less shows blank text.
            if( level_manager.get_bonus_amount( player_level ) > 0 )
            {
                m_bonus_amount_text.text = string.Empty + level_manager.get_bonus_amount( player_level );
            }
            else
            {
                m_bonus_amount_text.text = string.Empty;
            }
        }
        
    }

    public void register_level_up_delegate( System.Action<int> level_up_delegate )
    {
        m_level_up_delegate += level_up_delegate;
    }
    public void unregister_level_up_delegate( System.Action<int> level_up_delegate )
    {
        m_level_up_delegate -= level_up_delegate;
    }

    /// <summary>
    /// Clearing m_leveled_up at the end lets update move the bar again.
    /// </summary>
    IEnumerator change_sprites( float wait_time, int next_bonus_amount )
    {
        yield return new WaitForSeconds( wait_time );
        
        set_up_sprite( m_next_sprite );

        m_progress_bar.Value = 0;

        // Only a positive amount replaces the text; otherwise it keeps its current contents.
        if ( next_bonus_amount > 0 )
        {
            m_bonus_amount_text.text = string.Empty + next_bonus_amount;
        }

        m_leveled_up = false;
    }

    public void update_xp_progress( float xp_gained, LevelManager level_mgr, int current_level )
    {
        // The bar catches up to this value later, in lerp_progress_bar.
        m_current_xp_progress += xp_gained;
        
        // Rolls over leftover experience, e.g. 30 into a level needing 100 with 150 gained gives
        // two levels and 80 left; a zero requirement stops the rollover.
        while( level_mgr.get_xp_to_next( current_level ) > 0 && m_current_xp_progress >= level_mgr.get_xp_to_next( current_level ))
        {
            // Crossed levels add to any that are still pending from earlier gains.
            m_levels_gained++;    
            m_current_xp_progress = m_current_xp_progress - level_mgr.get_xp_to_next( current_level );
            current_level++;
        }
    }

    void start_level_up( LevelManager level_mgr )
    {
        m_leveled_up = true;
       
        // The next level is read back from the displayed text rather than from a counter.
        int next_level = int.Parse( m_level_text_mesh.text ) + 1;

        m_level_text_mesh.text = string.Empty + next_level;
        // Each full bar consumes one pending level.
        m_levels_gained--;        
        m_level_up_delegate( next_level );
        m_next_sprite = level_mgr.get_bonus_icon( next_level );

        // Without a next sprite the bar is reset here so it keeps updating.
        if (m_next_sprite == null)
        {
            Debug.LogWarning("LevelUpHUD: can't get PackedSprite Component from game objects");
            m_progress_bar.Value = 0;
            m_leveled_up = false;
            return;
        }


        GameUIManager game_manager = GameUIManager.get_instance();
        // The destination is looked up for next_level - 1, the level being left, whose icon is the
        // current one. With a destination, the icon flies there as a popup, and pop_up_complete
        // then refreshes the player's display values.
        if ( game_manager && ( level_mgr.get_bonus_destination( next_level - 1) != PopUpDescriptions.DestinationLocations.NONE ) )
        {
            m_bonus_amount_text.text = string.Empty;
            game_manager.make_object_into_popup( m_current_bonus_sprite, 
                                                 PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, 
                                                 level_mgr.get_bonus_destination( next_level - 1 ),
                                                 null,
                                                 pop_up_complete );
        }
        else
        {
            Destroy( m_current_bonus_sprite ); 
        }

        // The new level's bonus amount is passed so change_sprites can show it with the new icon.
        StartCoroutine( change_sprites( m_bonus_change_time , level_mgr.get_bonus_amount( next_level ) ) );
    }


    void lerp_progress_bar( LevelManager lvl_mgr, int current_level )
    {
        if ( m_levels_gained > 0 )
        {
            // While levels are pending the bar fills at a fixed rate regardless of XP, e.g. a step
            // of 0.2 at 60 fps adds about 0.0033 per frame.
            m_progress_bar.Value = Mathf.Min( ( Time.deltaTime * m_lerp_step_value ) + m_progress_bar.Value, 1.0f );

            // The exact comparison works because Mathf.Min clamps the value to exactly 1.0f.
            if ( m_progress_bar.Value == 1.0f )
            {
                start_level_up( lvl_mgr );
                
                if( m_xp_text_mesh )
                {
                    // start_level_up has already decremented m_levels_gained, so current_level -
                    // m_levels_gained - 1 is the level just completed. With 2 pending at level 7
                    // the bar showed level 5, and the index is again 5, so the text reads full,
                    // e.g. 100/100. The return skips the general text update below.
                    m_xp_text_mesh.text = Mathf.RoundToInt( m_progress_bar.Value * lvl_mgr.get_xp_to_next( current_level - m_levels_gained - 1 ) )
                        + "/" + lvl_mgr.get_xp_to_next( current_level - m_levels_gained- 1 );
                }
                return;
            }
        }
        else
        {
            // With nothing pending, the bar only moves up toward m_current_xp_progress /
            // requirement. It steps while one more step stays below the target and snaps to the
            // target otherwise. For example, with a requirement of 100 and a target of 50 at 20
            // XP/s, it steps while more than about 0.32 XP short at 60 fps, then lands on 0.5.
            if ( m_progress_bar.Value * lvl_mgr.get_xp_to_next( current_level ) < m_current_xp_progress )
            {
                float xp_progress_value = m_progress_bar.Value * lvl_mgr.get_xp_to_next( current_level );

                if ( xp_progress_value + ( Time.deltaTime * m_current_xp_per_second ) < m_current_xp_progress )
                {
                    m_progress_bar.Value = Mathf.Min( ( Time.deltaTime * m_lerp_step_value ) + m_progress_bar.Value , 1.0f );        
                }
                else
                {
                    m_progress_bar.Value = Mathf.Min( ( m_current_xp_progress / lvl_mgr.get_xp_to_next( current_level ) ), 1.0f );
                }
            }
        }

        if( m_xp_text_mesh )
        {
            // current_level - m_levels_gained is the level the bar currently shows, which trails
            // the real level while levels are pending.
            m_xp_text_mesh.text = Mathf.RoundToInt( m_progress_bar.Value * lvl_mgr.get_xp_to_next( current_level - m_levels_gained ) )
                + "/" + lvl_mgr.get_xp_to_next( current_level - m_levels_gained );
        }
    }

    void pop_up_complete()
    {
        Player player_ref = Player.get_instance();
        if ( player_ref != null )
        {
            // Runs once the bonus icon popup has arrived, so the player's shown values reflect the
            // bonus.
            player_ref.update_all_display_values();
        }
    }


    public void update( LevelManager lvl_mgr, int current_level )
    {
        // Bar updates are suspended between start_level_up and the end of change_sprites.
        if ( !m_leveled_up )
        {
            lerp_progress_bar( lvl_mgr, current_level );
        }
    }
    
    void set_up_sprite( PackedSprite sprite )
    {
        if ( sprite )
        {
            // A copy of the sprite's object is parented under m_bonus_icon with a reset local
            // transform and its renderer switched on. A null sprite leaves m_current_bonus_sprite
            // unchanged.
            m_current_bonus_sprite = (GameObject)Instantiate( sprite.gameObject );
            m_current_bonus_sprite.transform.parent = m_bonus_icon.transform;
            m_current_bonus_sprite.transform.localPosition = Vector3.zero;
            m_current_bonus_sprite.transform.localRotation = Quaternion.identity;
            m_current_bonus_sprite.transform.localScale = Vector3.one;
            m_current_bonus_sprite.renderer.enabled = true;
        }
    }
}
