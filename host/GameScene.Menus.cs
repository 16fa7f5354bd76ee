// The game scene's pop-out menu, options, help, social, exit pop-up, cheat menu.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_menus()
	{
		GameObject main = panel("MainPanel");
		GameObject menu_panel;
		PopOutMenu pop_out = build_pop_out_menu(main, out menu_panel);
		build_navigation(main);
		HelpTipManager help_tips = comp<HelpTipManager>("HelpTips", s_ui_manager.gameObject);
		set(s_ui_manager, new
		{
			m_pop_up_menu = pop_out,
			m_help_tip_manager = help_tips,
			m_options_screen = build_options(main, menu_panel),
			m_exit_popup = build_exit_popup(main),
			m_social_screen = build_social(main, menu_panel),
		});
		build_cheat_menu(main);
	}

	// A button that brings in a panel of the UI manager.
	private static UIBtnChangePanel nav_button(string name, GameObject parent, string target)
	{
		return comp<UIBtnChangePanel>(name, parent, new { panelManager = (UIPanelManager)s_ui_manager, panel = target });
	}

	// A button that calls a method of a screen by name, as the scene's buttons do.
	private static UIButton call_button(string name, GameObject parent, MonoBehaviour script, string method)
	{
		return comp<UIButton>(name, parent, new { scriptWithMethodToInvoke = script, methodToInvoke = method });
	}

	// A pop-up: in the scene but hidden until the game shows it.
	private static GameObject hidden(string name, GameObject parent)
	{
		GameObject g = obj(name, parent);
		g.SetActive(false);
		return g;
	}

	// The shop and the context button (prizes) on the main panel; a way back on every other panel.
	private static void build_navigation(GameObject main)
	{
		nav_button("Shop", main, "ShopPanel");
		set(s_ui_manager, new
		{
			m_top_menu_prize_button = nav_button("ContextButtonPrizes", main, "PrizesPanel"),
			m_top_menu_puzzle_button = nav_button("ContextButtonPuzzle", main, "PuzzlePanel"),
		});
		foreach (string name in PANELS)
		{
			if (name != "MainPanel")
				nav_button("Back", panel(name), "MainPanel");
		}
	}

	// The menu button and the menu that slides out of it, with its own panel manager.
	private static PopOutMenu build_pop_out_menu(GameObject main, out GameObject menu_panel)
	{
		UIButton menu_button = comp<UIButton>("Menu", main);
		GameObject menu = obj("PopOutMenu", main);
		add<UIPanelManager>(menu);
		menu_panel = add<UIPanel>(obj("PopoutMenuPanel", menu)).gameObject;
		nav_button("PrizesButton", menu_panel, "PrizesPanel");
		nav_button("PuzzleButton", menu_panel, "PuzzlePanel");
		nav_button("Achievements", menu_panel, "AchievementPanel");
		nav_button("HelpButton", menu_panel, "HelpPanel");
		return add<PopOutMenu>(menu, new { m_main_panel_manager = (UIPanelManager)s_ui_manager, m_button = menu_button });
	}

	// The options pop-up, opened from the pop-out menu.
	private static OptionsScreen build_options(GameObject main, GameObject menu_panel)
	{
		GameObject options = hidden("Options", main);
		OptionsScreen screen = add<OptionsScreen>(options, new
		{
			m_sound_switch = comp<UIStateToggleBtn>("SoundSwitch", options),
			m_music_switch = comp<UIStateToggleBtn>("MusicSwitch", options),
			m_help_switch = comp<UIStateToggleBtn>("HelpSwitch", options),
			m_notifcations_switch = comp<UIStateToggleBtn>("NotificationsSwitch", options),
		});
		set(get(screen, "m_music_switch"), new { scriptWithMethodToInvoke = screen, methodToInvoke = "toggle_music_on_off" });
		set(screen, new
		{
			m_facebook_login_button = call_button("FacebookLogin", options, screen, "facebook_login"),
			m_facebook_logout_button = call_button("FacebookLogout", options, manager<PluginManager>(), "facebook_logout"),
		});
		call_button("Close", options, screen, "close_options_menu");
		call_button("OptionsButton", menu_panel, screen, "open_options_menu");
		return screen;
	}

	// Facebook: the friends screen on the social panel, the sign-in dialog on the main panel (shown
	// instead of the friends while signed out), the way in from the pop-out menu; the sign-in
	// service's object for the score post.
	private static SocialScreen build_social(GameObject main, GameObject menu_panel)
	{
		add<GCFacebook>(manager<PluginManager>().gameObject);
		GameObject social = panel("SocialPanel");
		GameObject row = prefab("FriendRow");
		add<UIListItemContainer>(row);
		GameObject dialog = hidden("FacebookDialog", main);
		SocialScreen screen = add<SocialScreen>(social, new
		{
			m_social_component_prefab = add<SocialComponent>(row),
			m_social_scroll_list = comp<UIScrollList>("Friends", social),
			m_social_component_pool = add<GameObjectPool>(social),
			m_pooled_component_parent = obj("FriendRows", social).transform,
			m_facebook_dialog = dialog,
		});
		set(screen, new
		{
			m_social_button = call_button("PlayingFriends", social, screen, "social_button"),
			m_invite_button = call_button("InviteFriends", social, screen, "invite_button"),
		});
		call_button("Share", social, screen, "share_button");
		call_button("Login", dialog, screen, "login_and_hide_dialog");
		call_button("NotNow", dialog, screen, "hide_facebook_dialog");
		call_button("SocialButton", menu_panel, screen, "display_panel");
		return screen;
	}

	// The exit pop-up the back key shows on the main panel.
	private static ExitPopup build_exit_popup(GameObject main)
	{
		GameObject exit = hidden("ExitPopup", main);
		ExitPopup exit_popup = add<ExitPopup>(exit);
		call_button("Yes", exit, exit_popup, "quit_game");
		call_button("No", exit, exit_popup, "dismiss_popup");
		return exit_popup;
	}

	// The developer's cheat menu: its button opens a list whose items call the cheats by name.
	private static void build_cheat_menu(GameObject main)
	{
		GameObject item = prefab("CheatItem");
		add<UIListItem>(item);
		add<TextMesh>(obj("Label", item));
		GameObject threshold_parent = obj("SpawnArea", main);
		GameObject cheats = obj("CheatMenu", main);
		add<UIActionBtn>(cheats);
		add<CheatMenu>(cheats, new
		{
			m_scroll_list = comp<UIScrollList>("CheatList", cheats),
			m_list_item_prefab = item.GetComponent<UIListItem>(),
			m_spawn_threshold = obj("SpawnThreshold", threshold_parent).transform,
		});
	}
}
