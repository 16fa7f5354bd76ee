/*
 * Displays a scrolling list of Facebook friends, either those with the game installed or those to
 * invite, using a fixed set of pooled row components that are recycled instead of one row per
 * friend. init hooks friend-update and picture-load callbacks into GCFacebook, copies both friend
 * lists and fills the pool in a hidden state. populate_scroll_list rebuilds the rows from the list
 * chosen by the social and invite buttons. update, when its owner calls it, shifts the window of
 * friends one row at a time as the scroll position drifts. The remaining methods show, hide or act
 * on a login dialog that leads to the social panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialScreen : MonoBehaviour
{
	[SerializeField] SocialComponent m_social_component_prefab;
	[SerializeField] UIScrollList m_social_scroll_list;
	[SerializeField] GameObjectPool m_social_component_pool;
	[SerializeField] Transform m_pooled_component_parent;
	[SerializeField] UIButton m_social_button;
	[SerializeField] UIButton m_invite_button;
	[SerializeField] GameObject m_facebook_dialog;
	[SerializeField] TextMesh m_no_installed_friends_text;
	[SerializeField] TextMesh m_no_invite_friends_text;
	/// <summary>
	/// Size of the pool and the most rows ever in the list; a longer friend list is shown by
	/// rebinding these rows as the user scrolls.
	/// </summary>
	[SerializeField] int m_num_list_components = 18;
	/// <summary>
	/// The dialog can appear once the run count reaches this value minus one, so the default of 3
	/// allows it from the second run.
	/// </summary>
	[SerializeField] int m_num_runs_to_show_dialog = 3;
	
	private List<SocialComponent> m_social_components	= new List<SocialComponent>();
	/// <summary>
	/// Index of the friend bound to the top row; the rows cover this index up to this index plus
	/// m_num_list_components minus one.
	/// </summary>
	private int m_start_friend_index;
	private float m_start_scroll_pos;
	private List<GCFacebook.FacebookFriend> m_installed_friends = new List<GCFacebook.FacebookFriend>();
	private List<GCFacebook.FacebookFriend> m_invite_friends = new List<GCFacebook.FacebookFriend>();
	private bool m_displaying_installed = true;
	/// <summary>
	/// Scroll distance of one row, used both as the drift threshold in update and as the correction
	/// applied after a row moves.
	/// </summary>
	[SerializeField] float m_spacing = 0.0226f;
	
	public void init()
	{
		m_social_button.Hide (true);
		
		UnityHelper.set_renderer_recursively (m_social_button.transform, false);
		// populate_scroll_list runs again whenever the friend lists change, so the rows are
		// rebuilt from scratch.
		GCFacebook.add_friends_updated_event (populate_scroll_list);
		GCFacebook.add_picture_loaded_event (picture_loaded);
		m_installed_friends = GCFacebook.get_installed_friend_list();
		m_invite_friends = GCFacebook.get_invite_friend_list();
		
		create_components();
		check_facebook_dialog();
	}
	
	public SocialComponent get_component(string id)
	{
		// Only rows currently in the list are searched, so a friend outside the window yields
		// null.
		for (int i=0; i<m_social_components.Count; i++)
		{
			if (m_social_components[i].get_id() == id)
				return m_social_components[i];
		}
		
		return null;
	}
	
	public void create_components()
	{
		// The pool holds m_num_list_components objects, exactly enough for a full list.
		m_social_component_pool.init (m_num_list_components, m_num_list_components, m_social_component_prefab, m_pooled_component_parent);
		UnityHelper.set_renderer_recursively (m_pooled_component_parent, false); // init pool with hidden state
	}
	
	public void populate_scroll_list()
	{
		m_start_scroll_pos = 0.0f;
		m_start_friend_index = 0;
		// Resetting the index and scroll baseline keeps them in step with a list that starts again
		// at the first friend.
		m_social_scroll_list.ClearList (false); // clear the list (but dont destroy, keep pooling in mind)
		
		for (int i=0; i<m_social_components.Count; i++)
		{
			UnityHelper.set_renderer_recursively (m_social_components[i].transform, false); // hide
			 // return to the pool
			m_social_component_pool.return_object (m_social_components[i]);
		}
		m_social_components.Clear();

		int size = 0;
		if(m_displaying_installed)
		{
			size = m_installed_friends.Count;
		}
		else
		{
			size = m_invite_friends.Count;
		}
		
		// With 5 friends and 18 rows only 5 rows are taken; with 30 friends all 18 are, and update
		// brings in the rest.
		for (int j=0; j<Mathf.Min(size, m_num_list_components); j++)
		{
			SocialComponent comp = m_social_component_pool.get_component<SocialComponent>();
			UnityHelper.set_renderer_recursively (comp.transform, true); // make sure we are ready to show!
			m_social_components.Add (comp);
			m_social_scroll_list.AddItem (comp.gameObject);
		}
		
		m_no_installed_friends_text.renderer.enabled = false;
		m_no_invite_friends_text.renderer.enabled = false;
		
		if(m_displaying_installed)
		{
			for(int j=0; j<m_social_components.Count; ++j)
			{
				m_social_components[j].init(m_installed_friends[j]);
			}
			
			if(m_social_components.Count <= 0)
				m_no_installed_friends_text.renderer.enabled = true;
		}
		else
		{
			for(int j=0; j<m_social_components.Count; ++j)
			{
				m_social_components[j].init(m_invite_friends[j]);
			}
			
			if(m_social_components.Count <= 0)
				m_no_invite_friends_text.renderer.enabled = true;	
		}
	}
	
	public void move_list_up()
	{
		// The bottom row is recycled as the new top row, showing the friend just above the old
		// top; update only calls this while the index is above zero.
		m_start_friend_index--;
		
		// Remove the one at the end of our scroll list and and move it to the top
		UIListItemContainer temp_comp = m_social_scroll_list.GetItem(m_social_scroll_list.Count-1) as UIListItemContainer;
		m_social_scroll_list.RemoveItem (temp_comp, false);
		
		if(m_displaying_installed)
		{
			temp_comp.GetComponent<SocialComponent>().init (m_installed_friends[m_start_friend_index]);
		}
		else
		{
			temp_comp.GetComponent<SocialComponent>().init (m_invite_friends[m_start_friend_index]);
		}
		
		m_social_scroll_list.InsertItem (temp_comp, 0);
		
		// Should show same time as last one
		m_social_scroll_list.ScrollPosition += m_spacing;
	}
	
	public void move_list_down()
	{
		m_start_friend_index++;
		
		// Remove the one at the beginning of our scroll list and and move it to the bottom
		UIListItemContainer temp_comp = m_social_scroll_list.GetItem(0) as UIListItemContainer;
		
		m_social_scroll_list.RemoveItem (temp_comp, false);
		
		if(m_displaying_installed)
		{
			// After the increment the bottom row shows index plus rows minus one; with 18 rows and
			// index 1 that is friend 18, just past the old bottom.
			temp_comp.GetComponent<SocialComponent>().init (m_installed_friends[m_start_friend_index + m_num_list_components-1]);
		}
		else
		{
			temp_comp.GetComponent<SocialComponent>().init (m_invite_friends[m_start_friend_index + m_num_list_components-1]);
		}
		m_social_scroll_list.InsertItem (temp_comp, m_social_scroll_list.Count);
		
		// Should show same time as last one
		m_social_scroll_list.ScrollPosition -= m_spacing;
	}
	
	public void social_button()
	{
		m_social_button.Hide(true);
		UnityHelper.set_renderer_recursively(m_social_button.transform, false);
		
		m_invite_button.Hide (false);
		UnityHelper.set_renderer_recursively (m_invite_button.transform, true);
		
		m_displaying_installed = true;
		
		populate_scroll_list();
	}
	
	public void invite_button()
	{
		m_social_button.Hide (false);
		UnityHelper.set_renderer_recursively(m_social_button.transform, true);
		
		m_invite_button.Hide(true);
		UnityHelper.set_renderer_recursively(m_invite_button.transform, false);
		
		m_displaying_installed = false;
		
		populate_scroll_list();
	}
	
	public void share_button()
	{
		MetricsManager.log_event("Social::FacebookWallPost");
        GCFacebook.post_share();
	}
	
	private void picture_loaded(string user_id)
	{
		SocialComponent social_comp = get_component(user_id);
		if(social_comp != null)
		{
			social_comp.load_picture();
		}
	}
	
	public void update()
	{
		int size = 0;
		
		if(m_displaying_installed)
		{
			size= m_installed_friends.Count;
		}
		else
		{
			size= m_invite_friends.Count;
		}
		
		// With no more friends than rows there is nothing to bring in, so no row is recycled.
		if(size <= m_num_list_components)
			return;
		
		// Drifting more than one spacing in either direction moves one row; the baseline is then
		// reset to the corrected position, so the next shift needs another full spacing.
		if(m_social_scroll_list.ScrollPosition - m_start_scroll_pos < -m_spacing)
		{
			if(m_start_friend_index > 0)
			{
				move_list_up();
				m_start_scroll_pos = m_social_scroll_list.ScrollPosition;
			}
		}
		else if(m_social_scroll_list.ScrollPosition - m_start_scroll_pos > m_spacing)
		{
			// This keeps the bottom row inside the list; with 30 friends and 18 rows the index
			// stops at 12, whose bottom row is friend 29.
			if(m_start_friend_index + m_num_list_components < size)
			{
				move_list_down();
				m_start_scroll_pos = m_social_scroll_list.ScrollPosition;
			}
		}
	}
	
	public void check_facebook_dialog()
	{
		if(!GCFacebook.is_session_valid())
		{
			GamePaplinko game = GamePaplinko.get_instance_paplinko();
			// The dialog appears only without a valid session, after enough runs, and only once,
			// since the saved flag blocks later calls.
			if(game != null && game.get_number_of_runs() >= m_num_runs_to_show_dialog-1)
			{
				if(!SaveSystem.GetBool("has_seen_facebook_dialog", false))
				{
					if(m_facebook_dialog != null)
					{
						m_facebook_dialog.SetActiveRecursively(true);
						SaveSystem.SetBool("has_seen_facebook_dialog", true);
					}
				}
			}
		}
	}
	
	public bool hide_facebook_dialog()
	{
		if(m_facebook_dialog != null && m_facebook_dialog.active)
		{
			m_facebook_dialog.SetActiveRecursively(false);
			return true;
		}
			
		return false;
	}
	
	void login_and_hide_dialog()
	{
		GameUIManager gui_mgr = GameUIManager.get_instance ();
		if(gui_mgr != null)
		{	
			// When this call returns true the login is skipped and the dialog stays open.
			if(!gui_mgr.display_no_internet_connection_message())
			{
				PluginManager plugins = PluginManager.get_instance ();
				if(plugins)
				{
					MetricsManager.log_event_with_parameters("Social::FacebookLogin", "Source", "PopUp");
					// display_panel is registered before logging in so a completed login opens the
					// social panel; the dialog is hidden even if no plugin manager was found.
					GCFacebook.add_login_event(display_panel);
					plugins.facebook_login();
				}
				
				hide_facebook_dialog();
			}
		}
	}	
	
	public bool is_social_popup_displaying()
	{
		return m_facebook_dialog.active;
	}
	
	public void display_panel()
	{
		// Removing the handler first means one login attempt opens the panel at most once, and a
		// direct call leaves no handler behind.
		GCFacebook.remove_login_event(display_panel); // no accidental opening
		
		GameUIManager gui_mgr = GameUIManager.get_instance();
		
		// Without a valid session, a UI manager or network access, the login dialog is shown again
		// in place of the panel.
		if(GCFacebook.is_session_valid() && gui_mgr != null && Application.internetReachability != NetworkReachability.NotReachable)
		{
			MetricsManager.log_event("UI::SocialButton");
			GameUIManagerPaplinko game_ui_mgr = GameUIManagerPaplinko.get_instance_paplinko ();
			if(game_ui_mgr != null)
			{
				game_ui_mgr.BringIn ("SocialPanel");
				populate_scroll_list();
			}
		}
		else if(m_facebook_dialog != null)
		{
			m_facebook_dialog.SetActiveRecursively(true);
		}
	}
}
