/*
 * Shows a startup tutorial whose close button stays hidden for m_time_before_can_close seconds; a
 * tap on it, or a call to close_tutorial once it is visible, marks the game started, brings in the
 * main panel and destroys the popup, while earlier calls return false and do nothing.
 */
using UnityEngine;

public class StartupTutorialPopUp : MonoBehaviour
{
	[SerializeField] UIButton m_close_button;
	[SerializeField] float m_time_before_can_close = 10.0f;
	private GameUIManager m_game_ui_manager;
	
	public void init(GameUIManager game_ui_manager)
	{
		// Without a close button the popup could never be closed, so it is destroyed at once.
		if(m_close_button == null)
		{
			Destroy(gameObject);
			return;
		}
			
		m_game_ui_manager = game_ui_manager;
		
		if(m_game_ui_manager)
		{
			m_game_ui_manager.set_consider_main_panel_active(false);
		}
		
		m_close_button.AddInputDelegate(button_delegate);
		m_close_button.gameObject.SetActiveRecursively(false);
		
		Invoke ("turn_on_button", m_time_before_can_close);
	}
	
	void turn_on_button()
	{
		m_close_button.gameObject.SetActiveRecursively(true);
	}
	
	public bool close_tutorial()
	{
		if(m_close_button.gameObject.active)
		{
			GamePaplinko.set_game_started ();
			
			if(m_game_ui_manager)
			{
				m_game_ui_manager.BringIn ("MainPanel"); // there was no main panel since there was no num runs panel
			}
			
			Destroy(gameObject);
			return true;
		}
		else
		{
			return false;	
		}
	}
	
	void button_delegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			close_tutorial();
		}
	}

}
