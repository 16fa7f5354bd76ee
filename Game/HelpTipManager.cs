using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Queues help tips and shows them one at a time; the next starts only when the active one is
/// dismissed.
/// </summary>
public class HelpTipManager : MonoBehaviour
{

    // All types the program can be in (what is displayed in the inspector usually).
    public enum HelpItemTypes
    {
        NONE = -1,

        COMBO_BREAKER = 0,
        MULTIPLIER_BREAKER,
        HIGH_SCORE,
        IDLE,
        FIRST_PRIZE,
        FIRST_PRIZELINE,
        FIRST_PUZZLE,
        SHOP_CAN_BUY_BALLS,
        SHOP_CAN_BUY_CHARACTER,
        SHOP_CAN_BUY_BACKGROUND,
        BONUS_APPEARED,
        MULTIPLIER_PEG,
        GRAVITY_PEG,
        TREASURE_PEG,
        CHOP_PEG,
        BOMB_PEG,
        BONUS_PEG,
        NO_INTERNET_CONNECTION,
        /// <summary>
        /// HELP_SIZE counts the real entries, so new types go before it.
        /// </summary>
        HELP_SIZE // Must be last line in enum
    };

    [System.Serializable]
    class HelpTipDescription
    {
        public HelpItemTypes help_tip_type = HelpItemTypes.NONE;
        public StarManager.Destinations star_destination = StarManager.Destinations.NONE;
        /// <summary>
        /// Types with no matching description are silently ignored.
        /// </summary>
        public string help_tip_string = string.Empty;
        public bool plays_tap_here_animation = true;
        public bool pauses_game_when_displayed = false;
        public float time_to_live = -1.0f;
    }


    [SerializeField]
    HelpTipDescription[] m_help_items;

    [SerializeField]
    HelpTipItem m_help_tip_prefab;

    [SerializeField]
    GameObject m_help_tip_parent;

    HelpTipItem m_active_help_tip;

    bool m_help_tips_enabled = true;


    List<HelpTipItem> m_active_help_tips = new List<HelpTipItem>( 5 );


    public void init()
    {
    }


    /// <summary>
    /// Whether to keep the help tips enabled.
    /// </summary>
    public void set_help_tips_enabled( bool state )
    {
        m_help_tips_enabled = state;
    }


    public bool helptips_enabled()
    {
        return m_help_tips_enabled;
    }


    public void bring_in_help_tip( HelpItemTypes help_item_type, bool add_to_front )
    {
        // NO_INTERNET_CONNECTION is shown even when the player has turned tips off.
        if ( help_item_type != HelpItemTypes.NONE )
        {
            // Make sure player is allowed tips, as long as this isn't a no internet connection.
            if ( m_help_tips_enabled || ( help_item_type == HelpItemTypes.NO_INTERNET_CONNECTION ) )
            {
                // Search for the item in the list of types of tips.
                foreach ( HelpTipDescription description in m_help_items )
                {
                    if ( description.help_tip_type == help_item_type )
                    {

                        set_up_help_tip( description, description.star_destination, help_item_type, add_to_front );
                        break;

                    }
                }
            }
        }
    }


    /// <summary>
    /// Same as the other overload but overrides the star destination set in the description.
    /// </summary>
    public void bring_in_help_tip( HelpItemTypes help_item_type, StarManager.Destinations destination, bool add_to_front )
    {
        if ( help_item_type != HelpItemTypes.NONE )
        {
            // Make sure player is allowed tips.
            if ( m_help_tips_enabled || ( help_item_type == HelpItemTypes.NO_INTERNET_CONNECTION ) )
            {

                // Search for the item in the list of types of tips.
                foreach ( HelpTipDescription description in m_help_items )
                {
                    if ( description.help_tip_type == help_item_type )
                    {

                        set_up_help_tip( description, destination, help_item_type, add_to_front );
                        break;

                    }
                }
            }
        }
    }


    // Sets up the help tip item
    void set_up_help_tip( HelpTipDescription description, StarManager.Destinations destination, HelpItemTypes help_item_type, bool immediate )
    {
        // CHeck if the prefab is attached.
        if ( m_help_tip_prefab )
        {
            // Instantiate the prefab.
            HelpTipItem to_add_help_tip = (HelpTipItem)Instantiate( m_help_tip_prefab );
            // Requires m_help_tip_parent to be set, otherwise this throws after the tip has been
            // instantiated.
            to_add_help_tip.transform.parent = m_help_tip_parent.transform;
            to_add_help_tip.transform.localPosition = Vector3.zero;
            to_add_help_tip.name = help_item_type.ToString();

            to_add_help_tip.init( description.help_tip_string,
                                                    destination, 
                                                    description.plays_tap_here_animation, 
                                                    description.pauses_game_when_displayed, 
                                                    description.time_to_live, 
                                                    help_tip_dismiss );


            // Remove previous help tip if it's going to be replace or create new entry.
            if ( ( m_active_help_tip != null ) || ( m_active_help_tips.Count > 0 ) )
            {
                // Inserting at 1 puts an urgent tip behind the next queued tip, not at the very
                // front; with an empty queue it is simply added.
                if ( immediate && ( m_active_help_tips.Count > 0 ) )
                {
                    // Near the start because its more important than the old one.
                    m_active_help_tips.Insert( 1, to_add_help_tip );
                }
                else
                {
                    m_active_help_tips.Add( to_add_help_tip );
                }
            }
            // First tip, just display it
            else
            {
                // A tip is activated only here or on dismissal, so just one runs at a time.
                m_active_help_tip = to_add_help_tip;
                m_active_help_tip.activate_logic();
            }
        }
    }


    public void save_instance_data()
    {
        SaveSystem.SetString( "HelpTipsEnabled", m_help_tips_enabled.ToString() );
    }


    public void load_instance_data()
    {
        // Stored as a bool's ToString; anything other than "True", including a missing key, means
        // disabled except the default.
        m_help_tips_enabled = ( SaveSystem.GetString( "HelpTipsEnabled", "True" ) == "True" );
    }




    void help_tip_dismiss()
    {
        // Destroy this item.
        if ( m_active_help_tip )
        {
            m_active_help_tip.destroy();
            m_active_help_tip = null;
        }

        // Display the next item.
        if ( m_active_help_tips.Count > 0 )
        {
            // Dequeues in order, so tips added at the back show in arrival order.
            m_active_help_tip = m_active_help_tips[0];
            m_active_help_tips.RemoveAt( 0 );
            m_active_help_tip.activate_logic();
        }
        else
        {
            m_active_help_tip = null;
        }
    }
}
