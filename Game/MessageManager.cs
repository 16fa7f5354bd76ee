/*
 * A scene singleton that spawns pop-up messages by type at fixed screen anchors. init builds two
 * lookup tables: one from message type to prefab, and one from location to anchor transform.
 * display_message increments the showing counter and starts wait_to_display. That coroutine clones
 * the prefab, sets its text and waits until the target anchor has no children. It then parents the
 * clone, can wait for GameUIManager's main panel, and calls MessageItem.init. The item later
 * destroys itself and decrements the counter.
 */
using UnityEngine;
using System.Collections;

public class MessageManager : MonoBehaviour 
{
	#region INSPECTOR
	[SerializeField] 
	private Transform m_top_message_location;
	[SerializeField] 
	private Transform m_center_message_location;
	[SerializeField] 
	private Transform m_bottom_message_location;
	[SerializeField] 
	private Transform m_left_message_location;
	[SerializeField] 
	private Transform m_right_message_location;
	
	[SerializeField] 
	private Transform m_top_left_message_location;
	[SerializeField] 
	private Transform m_top_right_message_location;
	[SerializeField] 
	private Transform m_bottom_left_message_location;
	[SerializeField] 
	private Transform m_bottom_right_message_location;
	
	[SerializeField] 
	private Transform m_center_rotated_message_location;
	
	[SerializeField] 
	private MessageItem [] m_display_messages;
	#endregion
	/// <summary>
	/// Indexed by MessageTypes value and filled in init; when two display messages share a type,
	/// the later one wins.
	/// </summary>
	private MessageItem [] m_messages;
	/// <summary>
	/// Indexed by MessageLocations value; an anchor left unassigned makes messages for that
	/// location get discarded.
	/// </summary>
	private Transform [] m_positions;
	
	/// <summary>
	/// Messages requested and not yet finished, including those still waiting for their anchor.
	/// </summary>
	private int m_messages_showing = 0;
	[SerializeField] 
	private float m_start_relative_scale = 0.75f;
	[SerializeField] 
	private float m_max_relative_scale = 1.5f;
	
	public enum MessageLocations
	{
		LOC_TOP = 0,
		LOC_CENTER,
		LOC_BOTTOM,
		LOC_LEFT,
		LOC_RIGHT,
		LOC_TOP_LEFT,
		LOC_TOP_RIGHT,
		LOC_BOT_LEFT,
		LOC_BOT_RIGHT,
		
		LOC_CENTER_ROTATED
	} // MessageLocations
	
	public enum MessageTypes
	{
		
		/// <summary>
		/// NONE is -1 so it can never index the tables; MSG_SIZE gives the table length.
		/// </summary>
		MSG_NONE = -1,
	
		MSG_PRIZE_COLLECTED = 0,
	
		MSG_NEW_MISSION_INTERRUPTED,
	
		MSG_BONUS_FLICK_POWER_USED,
		
		MSG_BONUS_STRONG_GRIP_POWER_USED,
		
		MSG_BONUS_MAGNET_CLAW_POWER_USED,		
		
		MSG_BONUS_LASER_POWER_USED,		
		
		MSG_BONUS_PHASE_OUT_POWER_USED,
		
		MSG_BONUS_TRACTOR_BEAM_POWER_USED,
		
		MSG_EXTRA_CONSUMABLES,
		
		MSG_EXTRA_XP,
		
		MSG_EXTRA_CURRENCY,
		
		MSG_CURRENCY_SHOWER,
		
		MSG_FAST_CLAW,
		
		MSG_NEW_CLAW_AVAILABLE,
		
		MSG_NEW_FRAME_AVAILABLE,
		
		MSG_NEW_JOYSTICK_AVAILABLE,
	
		MSG_NEW_MACHINE_ITEM_AVAILABLE,

		MSG_OUT_OF_CONSUMABLES,
		
		MSG_COLLECTION_BONUS,
		
		MSG_PUZZLE_SCREEN_COMPLETE,
		
		MSG_PUZZLE_PIECE_COLLECTED,
												
		MSG_MAX_CONSUMABLE_INCREASE,
		
		MSG_PREMIUM_CURRENCY_GAINED,
		
		MSG_X2_CURRENCY_XP,
		
		MSG_GEM_COLLECTED,
		
		MSG_SPACE_MACHINE_UNLOCKED,
		
		MSG_SIZE
	} // MessageTypes

#region CLASS_METHODS
	
	//-------------------------------------------------------------------
	private static MessageManager s_instance = null;
	
	//-------------------------------------------------------------------	
	public void Awake( )
	{
		// The first instance becomes the shared one; any later instance only logs an error and is
		// never returned by get_instance.
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one MessageManager in scene");
		}
	} // Awake
	
	//---------------------------------------------------
    public static MessageManager get_instance()
    {
		return s_instance;
    } // get_instance
	
	//-------------------------------------------------------------------
	public void init()
	{
		if(m_display_messages != null && m_display_messages.Length > 0)
		{
			m_messages = new MessageItem[(int) MessageTypes.MSG_SIZE];
			foreach(MessageItem mi in m_display_messages)
			{
				// Null entries and the NONE or SIZE types are skipped, because those values are
				// not valid table indices.
				if(mi && mi.get_message_type() != MessageTypes.MSG_NONE && mi.get_message_type() != MessageTypes.MSG_SIZE)
				{
					m_messages[(int) mi.get_message_type()] = mi;
				}
			}
		}
		
		// LOC_CENTER_ROTATED is the last location, so adding 1 gives a table of 10 slots.
		m_positions = new Transform[(int) MessageLocations.LOC_CENTER_ROTATED + 1];
		
		m_positions[(int) MessageLocations.LOC_TOP] = m_top_message_location;
		m_positions[(int) MessageLocations.LOC_CENTER] = m_center_message_location;
		m_positions[(int) MessageLocations.LOC_BOTTOM] = m_bottom_message_location;
		m_positions[(int) MessageLocations.LOC_LEFT] = m_left_message_location;
		m_positions[(int) MessageLocations.LOC_RIGHT] = m_right_message_location;
		
		m_positions[(int) MessageLocations.LOC_TOP_LEFT] = m_top_left_message_location;
		m_positions[(int) MessageLocations.LOC_TOP_RIGHT] = m_top_right_message_location;
		m_positions[(int) MessageLocations.LOC_BOT_LEFT] = m_bottom_left_message_location;
		m_positions[(int) MessageLocations.LOC_BOT_RIGHT] = m_bottom_right_message_location;
		
		m_positions[(int) MessageLocations.LOC_CENTER_ROTATED] = m_center_rotated_message_location;
	} // init
	
	//----------------------------------------------------------
	public static void display_message_static( MessageTypes message_type )
	{
		// Does nothing if no MessageManager has woken yet.
		MessageManager mm = get_instance();
		if(mm)
		{
			mm.display_message(message_type, null);
		}
	} // display_message_static
		
	//----------------------------------------------------------
	public static void display_message_static( MessageTypes message_type, string message_text )
	{
		MessageManager mm = get_instance();
		if(mm)
		{
			mm.display_message(message_type, message_text);
		}
	} // display_message_static
	
	//----------------------------------------------------------
	public void display_message( MessageTypes message_type, string message_text )
	{
		// Before init runs, or when no display messages are set, m_messages is null; the request
		// is then ignored and the counter stays unchanged.
		if(	message_type != MessageTypes.MSG_NONE && 
			message_type != MessageTypes.MSG_SIZE &&
			m_messages != null && m_messages[(int) message_type])
		{
			// The count rises before the coroutine starts. It is lowered either in wait_to_display
			// when the location has no anchor, or by the MessageItem when its lifetime ends.
			incMessageCounter();
			StartCoroutine(wait_to_display(message_type, message_text));
		}
	} // display_message
	
	//----------------------------------------------------------
	private IEnumerator wait_to_display(MessageTypes message_type, string message_text)
	{
		if(m_messages[(int) message_type])
		{
			MessageItem message_item = (MessageItem) GameObject.Instantiate(m_messages[(int) message_type]);
			message_item.transform.position = Vector3.zero;
			
			int previous_layer = message_item.gameObject.layer;
			
			//force the model to draw in the actual scene and not the UI backbuffer
			message_item.gameObject.layer = 0;
			
			if(message_text != null)
			{
				TextMesh message_text_mesh = message_item.gameObject.GetComponentInChildren<TextMesh>();
				if(message_text_mesh)
				{
					message_text_mesh.text = message_text;
				}
			}
			
			if(m_positions[(int) message_item.get_message_location()])
			{
				//wait until we can add a child object at that transform
				while(m_positions[(int) message_item.get_message_location()].childCount > 0)
				{
					yield return new WaitForEndOfFrame();
				}
				
				// The item is parented before the main-panel wait, so it already holds the anchor
				// and blocks later messages for that location during the wait.
				message_item.transform.parent = m_positions[(int) message_item.get_message_location()];
				if(!message_item.can_pop_up_outside_main())
				{
					GameUIManager gui_mgr = GameUIManager.get_instance();
					if(gui_mgr)
					{
						//we want to be player on the board before we show this, so we need to wait until we are finished with uper hud panels
						yield return new WaitForSeconds(0.25f);
						// Waits 0.25 seconds and then for GameUIManager's main-panel coroutine,
						// unless the item allows popping up outside the main panel.
						yield return StartCoroutine(gui_mgr.wait_until_main_panel_is_active());
					}
				}
				
				//reset transform
				message_item.transform.localRotation = Quaternion.identity;
				message_item.transform.localPosition = Vector3.zero;
				
				// init runs after reparenting and the transform reset, so the scale it reads and
				// animates toward is the item's scale in the anchor's space.
				message_item.init(m_start_relative_scale, m_max_relative_scale);
				
				//after we have initialized
				message_item.gameObject.layer = previous_layer;
			}
			else
			{
				// With no anchor for its location, the clone is destroyed and the count goes back
				// down.
				decMessageCounter();
				GameObject.Destroy(message_item.gameObject);
			}
		}
	} // wait_to_display
	
	//----------------------------------------------------------
	public void incMessageCounter()
	{
		m_messages_showing++;
	} // incMessageCounter
	
	//----------------------------------------------------------
	public void decMessageCounter()
	{
		m_messages_showing--;	
	} // decMessageCounter
	
	//----------------------------------------------------------
	public int getMessageCounter()
	{
		return m_messages_showing;
	} // getMessageCounter
	
#endregion
} // MessageManager
