using UnityEngine;

/// <summary>
/// Exit confirmation popup that can only be shown after set_can_quit(true). Its active state serves
/// as the confirm step, and it reports opening and closing to the UI manager.
/// </summary>
public class ExitPopup : MonoBehaviour
{
	[SerializeField] private AudioSource	m_show_popup_audio;

	private bool			m_can_quit = false;

	public void quit_game()
	{
		Application.Quit();
	}

	/// <summary>
	/// Quits if the popup is already showing and returns true; otherwise returns false and leaves
	/// it hidden.
	/// </summary>
	public bool check_for_quit()
	{
		if(this.gameObject.active == true)
		{
			quit_game();
			return true;
		}
		return false;
	}

	public void show_popup()
	{
		if(m_can_quit == true)
		{
			if(m_show_popup_audio != null)
			{
				m_show_popup_audio.Play();
			}

			this.gameObject.SetActiveRecursively(true);
			GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if(game_ui_manager)
			{
				game_ui_manager.set_pop_up_open(true);
			}
		}
	}
	
	public void dismiss_popup()
	{
		this.gameObject.SetActiveRecursively(false);
		GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if(game_ui_manager)
		{
			game_ui_manager.set_pop_up_open(false);
		}
	}

	public void set_can_quit(bool can_quit)
	{
		m_can_quit = can_quit;
	}
}
