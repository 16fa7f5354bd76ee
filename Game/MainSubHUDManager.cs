/*
 * Manages the sub-HUD panels and hides the hideable HUD after a delay. init stores the
 * GameUIManager and registers hide_hud_immediate for its PANEL_ALL_NOT_SUB panel changes. It also
 * points the reveal button at start_wait_for_hud_hide, which starts or cancels the
 * wait_for_hud_hide timer. Every navigation override calls the base class first and then reports
 * the resulting sub panel to GameUIManager. Dismiss reports null and marks the main panel active.
 * ArrowInstanceData and the Arrows enum hold per-arrow settings and state behind get and set
 * methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainSubHUDManager : UIPanelManager {
#region INSPECTOR_VARIABLES

	[SerializeField] 
	private UIPanel m_hideable_hud = null;
	
	[SerializeField] 
	private float m_time_before_hud_hides = 5.0f;
	
	[SerializeField]
	private UIButton m_hud_reveal_button = null;

#endregion
#region MEMBER_DATA
	/// <summary>
	/// True while a wait_for_hud_hide coroutine is pending; the coroutine sets it itself, and the
	/// stop paths clear it.
	/// </summary>
	private bool m_waiting = false;
	/// <summary>
	/// Set only in init; every navigation override uses it, so init must run before any panel
	/// movement.
	/// </summary>
	private GameUIManager m_game_ui_manager_ref;
	
	[System.Serializable]
	private class ArrowInstanceData
	{
		[SerializeField] 
		private ForceDeactivate m_arrow;
		
		[SerializeField] 
		private GameObject m_pulsating_object;
		
		[SerializeField] 
		private UIButton m_animation_dismissal_button;

		[SerializeField] 
		private Arrows m_arrow_type;
		
		private bool m_showing = false;
		private Vector3 m_pulsating_base_scale;
		private Vector3 m_base_position;
		
		[SerializeField] 
		private bool m_is_on_hideable_hud = true;
	
		//----------------------------------------------------------
		public void reset_position_and_scale()
		{
			if(m_pulsating_object)
			{
				if(m_arrow)
				{
					//make sure we get the position relative to our parent UIPanelManager
					//----------------------------------------------------------
					m_arrow.transform.position = m_base_position + m_pulsating_object.transform.position;
				}
				
				// Undoes any pulsing by restoring the scale saved with set_pulsating_base_scale.
				m_pulsating_object.transform.localScale = m_pulsating_base_scale;
			}
		} // reset_position_and_scale
		//----------------------------------------------------------		
		public void set_arrow_visible(bool is_visible)
		{
			if(m_arrow)
			{
				// stay_disabled is set to the opposite of visibility alongside the active flag, so
				// a hidden arrow is also marked to remain disabled.
				m_arrow.stay_disabled = !is_visible;
				m_arrow.gameObject.active = is_visible;
			}
		}
		//----------------------------------------------------------
		public ForceDeactivate get_arrow()
		{
			return m_arrow;	
		} // get_arrow
		//-----------------------------------------------------------
		public GameObject get_pulsating_object()
		{
			return m_pulsating_object;	
		} // get_pulsating_object
		//-----------------------------------------------------------
		public UIButton get_animation_dismissal_button()
		{
			return m_animation_dismissal_button;	
		} // get_animation_dismissal_button
		//-----------------------------------------------------------
		public Arrows get_arrow_type()
		{
			return m_arrow_type;	
		} // get_arrow_type
		//-----------------------------------------------------------
		public bool is_on_hideable_hud()
		{
			return m_is_on_hideable_hud;	
		} // is_on_hideable_hud
		//-----------------------------------------------------------
		public bool is_showing()
		{
			return m_showing;	
		} // is_showing
		
		//-----------------------------------------------------------
		public void set_is_showing( bool new_val )
		{
			m_showing = new_val;
		} // set_is_showing
		//-----------------------------------------------------------
		public Vector3 get_pulsating_base_scale()
		{
			return m_pulsating_base_scale;	
		}// get_pulsating_base_scale
		//-----------------------------------------------------------
		public void set_pulsating_base_scale( Vector3 new_scale)
		{
			m_pulsating_base_scale = new_scale;
		} // set_pulsating_base_scale
		//-----------------------------------------------------------
		public Vector3 get_base_position()
		{
			return m_base_position;	
		}// get_base_position
		//-----------------------------------------------------------
		public void set_base_position( Vector3 new_position)
		{
			m_base_position = new_position;
		} // set_base_position
	} // ArrowInstanceData
	
	/// <summary>
	/// None is 0 and Power4 is 9, so SIZE equals 10, the number of values before it.
	/// </summary>
	public enum Arrows
	{
		None = 0,
		Prize,
		Shop,
		Options,
		Help,
		Menu,
		
		Power1,
		Power2,
		Power3,
		Power4,
		
		SIZE
	} // Arrows
	
	private Queue<Arrows> m_arrow_queue;

#endregion
#region CLASS_METHODS
	//--------------------------------------------------------------------------
	public void init(GameUIManager game_ui_manager)
	{
		m_game_ui_manager_ref = game_ui_manager;
		
		game_ui_manager.register_panel_change_delegate(
			new GameBase.NoArgumentDelegate(this.hide_hud_immediate), GameUIManager.PanelChange.PANEL_ALL_NOT_SUB);
			
		if(m_hud_reveal_button)
		{
			// The button calls the method by its name string, so the name must stay in step with
			// the parameterless overload below.
			m_hud_reveal_button.scriptWithMethodToInvoke = this;
			m_hud_reveal_button.methodToInvoke = "start_wait_for_hud_hide";
		}
	} // init
	//--------------------------------------------------------------------------
	private void start_wait_for_hud_hide( )
	{
		start_wait_for_hud_hide( m_time_before_hud_hides );
	}
	
	//--------------------------------------------------------------------------
	private void start_wait_for_hud_hide(float time)
	{
		// Acts as a toggle. If a timer is pending and the hideable HUD is not the current panel,
		// the timer is cancelled. In every other case a new timer starts with the given delay, 5
		// seconds by default.
		if(m_waiting && curPanel != m_hideable_hud)
		{
			// Stopping by name only affects coroutines started by name, which is why every
			// StartCoroutine call here passes the string.
			StopCoroutine("wait_for_hud_hide");
			m_waiting = false;
		}
		else
		{
			StartCoroutine("wait_for_hud_hide", time);
		}
	} // start_wait_for_hud_hide
	//--------------------------------------------------------------------------
	public IEnumerator wait_for_hud_hide(float time)
	{
		m_waiting = true;
		yield return new WaitForSeconds(time);
		// After the delay the HUD is dismissed only if it is still the current panel, so moving to
		// another panel in the meantime prevents the hide.
		if(curPanel == m_hideable_hud)
		{
			Dismiss();
		}
		
		m_waiting = false;
	} // wait_for_hud_hide

	//--------------------------------------------------------------------------
	public void hide_hud_immediate()
	{
		// Does nothing unless the hideable HUD is current; otherwise it cancels any pending timer
		// and dismisses at once.
		if(curPanel == m_hideable_hud)
		{
			StopCoroutine("wait_for_hud_hide");
			m_waiting = false;
			Dismiss();
		}
	} // hide_hud_immediate
		
	//--------------------------------------------------------------------------
	public override bool MoveForward( )
	{
		bool ret_val = base.MoveForward();
		// The panel is reported after the base move, so GameUIManager receives the panel that is
		// now current.
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return ret_val;
	} // MoveForward
	
	//--------------------------------------------------------------------------
	public override bool MoveBack( )
	{
		bool ret_val = base.MoveBack();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return ret_val;
	} // MoveBack
	
	//--------------------------------------------------------------------------
	public override void BringIn( UIPanelBase panel, UIPanelManager.MENU_DIRECTION dir )
	{
		base.BringIn(panel, dir );
		m_game_ui_manager_ref.switched_to_sub_panel(panel);
	}
	
	//--------------------------------------------------------------------------
	public override void Dismiss( UIPanelManager.MENU_DIRECTION dir )
	{
		base.Dismiss(dir);
		// Dismissing leaves no sub panel, so null is reported and the main panel is marked active
		// again.
		m_game_ui_manager_ref.switched_to_sub_panel(null);
		m_game_ui_manager_ref.set_consider_main_panel_active( true );
	} // Dismiss
	
#endregion
} // MainSubHUDManager
