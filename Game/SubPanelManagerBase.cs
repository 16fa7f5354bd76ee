/*
 * Extends UIPanelManager so that each panel move also tells the GameUIManager which sub panel is
 * current and that the main panel is inactive, while a dismiss reports no sub panel and marks the
 * main panel active again. init must supply the manager first; until then the navigation overrides
 * skip these reports.
 */
using UnityEngine;
using System.Collections;

public class SubPanelManagerBase : UIPanelManager {
	
	protected GameUIManager m_game_ui_manager;
	
	public void init(GameUIManager gui_mgr)
	{
		if(gui_mgr)
		{
			m_game_ui_manager = gui_mgr;
		}
		else
		{
			Debug.LogWarning("initializing sub panel manager (" + gameObject.name + ") with invalid GameUIManager reference");
		}
	}
	
	public void on_panel_dismiss()
	{
			m_game_ui_manager.set_consider_main_panel_active(true);
	}
	
	public void on_panel_dismiss_with_ok()
	{
		on_panel_dismiss();
	}
	
	public void on_panel_dismiss_with_cancel()
	{
		on_panel_dismiss();
	}
	
	// wait_until_panel_is_dismissed
	public IEnumerator wait_until_panel_is_dismissed()
	{
		// Yields at the end of each frame until no panel is current, so a caller can yield on it
		// to wait for a dismiss.
		while (CurrentPanel)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	public override bool MoveForward ()
	{
		// The base move runs first so curPanel already names the new panel when it is reported.
		bool result = base.MoveForward();
		
		if(m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(curPanel);
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
			
		return result;
	}
	
	public override bool MoveBack ()
	{
		bool result = base.MoveBack();
		
		if(m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(curPanel);
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
		
		return result;
	}
	
	public override void BringIn (UIPanelBase panel, UIPanelManager.MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		
		if(m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(panel);
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
	}
	
	public override void Dismiss (UIPanelManager.MENU_DIRECTION dir)
	{
		base.Dismiss(dir);
			
		if(m_game_ui_manager)
		{
			m_game_ui_manager.switched_to_sub_panel(null);
			on_panel_dismiss();
		}
	}
}
