// The game scene's pop-out menu and the ways between panels, options, help pages and help tips,
// Facebook's screens, the exit pop-up, the cheat menu, and the device and store variants.
using System.Linq;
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
		set(s_ui_manager, new
		{
			m_pop_up_menu = pop_out,
			m_help_screen = build_help_screen(),
			m_help_tip_manager = build_help_tips(),
			m_options_screen = build_options(menu_panel),
			m_exit_popup = build_exit_popup(),
			m_social_screen = build_social(menu_panel),
		});
		build_cheat_menu();
		build_device_variants(menu_panel);
	}

	// A button that brings in a panel of the UI manager.
	private static UIBtnChangePanel nav_button(string name, GameObject parent, string target)
	{
		return comp<UIBtnChangePanel>(name, parent, new { panelManager = (UIPanelManager)s_ui_manager, panel = target });
	}

	// The context button on the main panel (prizes; the puzzles' one is hidden, as the game keeps
	// it); the way back from the panels the pop-out menu leads to that have none of their own (the
	// shop, prizes and puzzles have theirs).
	private static void build_navigation(GameObject main)
	{
		set(s_ui_manager, new
		{
			m_top_menu_prize_button = nav_button("ContextButtonPrizes", main, "PrizesPanel"),
			m_top_menu_puzzle_button = nav_button("ContextButtonPuzzle", main, "PuzzlePanel"),
		});
		foreach (string name in new[] { "AchievementPanel", "SocialPanel", "HelpPanel" })
			nav_button("Back", panel(name), "MainPanel");
	}

	// The menu button and the menu that slides out of it, with its own panel manager. The shop tabs'
	// manager wakes first and so becomes UIPanelManager.instance, which EZ GUI's change-panel buttons
	// use when they name no manager: the scene's buttons that name none get the UI manager.
	private static PopOutMenu build_pop_out_menu(GameObject main, out GameObject menu_panel)
	{
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			UIBtnChangePanel button = g.GetComponent<UIBtnChangePanel>();
			if (button && !button.panelManager)
				button.panelManager = s_ui_manager;
		}
		UIButton menu_button = comp<UIButton>("Menu", main, new { whenToInvoke = POINTER_INFO.INPUT_EVENT.RELEASE });
		GameObject menu = obj("PopOutMenu", main);
		add<UIPanelManager>(menu);
		menu_panel = add<UIPanel>(obj("PopoutMenuPanel", menu)).gameObject;
		nav_button("PrizesButton", menu_panel, "PrizesPanel");
		// The puzzle screen opens itself, once a piece is found, with its first-visit help.
		button("PuzzleButton", menu_panel, (PuzzleUIManager)get(s_ui_manager, "m_puzzle_ui_manager"), "open_puzzle");
		nav_button("Achievements", menu_panel, "AchievementPanel");
		nav_button("HelpButton", menu_panel, "HelpPanel");
		return add<PopOutMenu>(menu, new { m_main_panel_manager = (UIPanelManager)s_ui_manager, m_button = menu_button });
	}

	// The options pop-up, opened from the pop-out menu.
	private static OptionsScreen build_options(GameObject menu_panel)
	{
		GameObject options = hidden("Options", s_ui_manager.gameObject);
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
			m_facebook_login_button = button("FacebookLogin", options, screen, "facebook_login"),
			m_facebook_logout_button = button("FacebookLogout", options, manager<PluginManager>(), "facebook_logout"),
		});
		button("Close", options, screen, "close_options_menu");
		add<PlatformText>(comp<TextMesh>("StoreName", options).gameObject, new { m_google_text = "Google Play", m_amazon_text = "Amazon Appstore" });
		button("OptionsButton", menu_panel, screen, "open_options_menu");
		return screen;
	}

	// Facebook: the friends screen on the social panel (a list of friend rows: name and score, a tap
	// invites; a text for each list when it is empty), the sign-in dialog (shown instead of the
	// friends while signed out), the way in from the pop-out menu; the sign-in service's object for
	// the score post.
	private static SocialScreen build_social(GameObject menu_panel)
	{
		add<GCFacebook>(manager<PluginManager>().gameObject);
		GameObject social = panel("SocialPanel");
		GameObject row = prefab("FriendRow");
		add<UIListItemContainer>(row);
		SocialComponent friend = add<SocialComponent>(row, new { m_name = text("Name", row, ""), m_description_one = text("Description", row, "") });
		add<UIButton>(row, new { scriptWithMethodToInvoke = friend, methodToInvoke = "button_press" });
		GameObject dialog = hidden("FacebookDialog", s_ui_manager.gameObject);
		SocialScreen screen = add<SocialScreen>(social, new
		{
			m_social_component_prefab = friend,
			m_social_scroll_list = comp<UIScrollList>("Friends", social),
			m_social_component_pool = add<GameObjectPool>(social),
			m_pooled_component_parent = obj("FriendRows", social).transform,
			m_facebook_dialog = dialog,
			m_no_installed_friends_text = text("NoPlayingFriends", social, "No friends playing yet."),
			m_no_invite_friends_text = text("NoInviteFriends", social, "No friends to invite."),
		});
		set(screen, new
		{
			m_social_button = button("PlayingFriends", social, screen, "social_button"),
			m_invite_button = button("InviteFriends", social, screen, "invite_button"),
		});
		button("Share", social, screen, "share_button");
		button("Login", dialog, screen, "login_and_hide_dialog");
		button("NotNow", dialog, screen, "hide_facebook_dialog");
		button("SocialButton", menu_panel, screen, "display_panel");
		return screen;
	}

	// A text that shows only while its renderer is on.
	private static TextMesh text(string name, GameObject parent, string said)
	{
		TextMesh text = comp<TextMesh>(name, parent, new { m_text = said });
		add<MeshRenderer>(text.gameObject);
		return text;
	}

	// The help panel: a menu page whose buttons (each marked new until read) lead to the pages of a
	// scroll list with arrows; the menu button returns to it.
	private static HelpScreen build_help_screen()
	{
		GameObject help = panel("HelpPanel");
		string[] titles = { "Help", "Dropping balls", "Pegs", "Prizes and puzzles" };
		UIScrollList pages = comp<UIScrollList>("HelpPages", help);
		ScrollViewResize.ViewableYPerAspectRatio[] heights = { new ScrollViewResize.ViewableYPerAspectRatio(AspectRatio.AR_480_800, 19), new ScrollViewResize.ViewableYPerAspectRatio(AspectRatio.AR_3_4, 16) };
		add<ScrollViewResize>(pages.gameObject, new { viewableYPerAspectRatio = heights });
		UIButton[] page_buttons = new UIButton[titles.Length - 1];
		for (int i = 0; i < titles.Length; i++)
		{
			GameObject page = obj("Page" + i, pages.gameObject);
			pages.AddItem(add<UIListItemContainer>(page));
			add<TextMesh>(page).text = titles[i];
		}
		string[] names = { "Pg_Balls", "Pg_Pegs", "Pg_Prizes" };
		for (int i = 0; i < page_buttons.Length; i++)
		{
			page_buttons[i] = comp<UIButton>(names[i], pages.GetItem(0).gameObject);
			add<MeshRenderer>(obj("New", page_buttons[i].gameObject));
		}
		ScrollListArrows arrows = add<ScrollListArrows>(pages.gameObject, new
		{
			m_scroll_list = pages,
			m_left_arrow = comp<UIButton>("PageLeft", help),
			m_right_arrow = comp<UIButton>("PageRight", help),
			m_page_text_mesh = comp<TextMesh>("PageTitle", help),
			m_page_title_names = titles,
		});
		return add<HelpScreen>(help, new
		{
			m_scroll_list_arrow_script = arrows,
			m_page_buttons = page_buttons,
			m_menu_button = comp<UIButton>("HelpMenuButton", help),
			m_time_for_switch = 0.5f,
		});
	}

	// Context help: a tip for each event the game explains, shown where the helper star goes; the
	// star gets a help animation for each, and for the events it reacts to on its own.
	private static HelpTipManager build_help_tips()
	{
		GameObject tip = prefab("HelpTip");
		HelpTipItem item = add<HelpTipItem>(tip, new
		{
			m_help_text_mesh = comp<TextMesh>("Text", tip),
			m_dismiss_button = comp<UIButton>("Dismiss", tip),
		});
		HelpTipManager manager = comp<HelpTipManager>("HelpTipManager", s_ui_manager.gameObject, new
		{
			m_help_tip_prefab = item,
			m_help_tip_parent = obj("HelpTipParent", s_ui_manager.gameObject),
			m_help_items = new object[]
			{
				help_tip(HelpTipManager.HelpItemTypes.COMBO_BREAKER, "Green slime resets your score!"),
				help_tip(HelpTipManager.HelpItemTypes.MULTIPLIER_BREAKER, "Purple slime resets your multiplier!"),
				help_tip(HelpTipManager.HelpItemTypes.BONUS_APPEARED, "A bonus box! Drop a ball in to open it."),
				help_tip(HelpTipManager.HelpItemTypes.MULTIPLIER_PEG, "Multiplier pegs raise your multiplier."),
				help_tip(HelpTipManager.HelpItemTypes.GRAVITY_PEG, "Gravity pegs pull your ball in."),
				help_tip(HelpTipManager.HelpItemTypes.TREASURE_PEG, "Treasure pegs drop coins."),
				help_tip(HelpTipManager.HelpItemTypes.CHOP_PEG, "Chop pegs cut through the board."),
				help_tip(HelpTipManager.HelpItemTypes.BOMB_PEG, "Bomb pegs blow up the pegs around them."),
				help_tip(HelpTipManager.HelpItemTypes.BONUS_PEG, "Bonus pegs give a bonus."),
				help_tip(HelpTipManager.HelpItemTypes.NO_INTERNET_CONNECTION, "No internet connection."),
			},
		});
		set_first_visit_help();
		StarManager star = (StarManager)get(s_ui_manager, "m_star_manager");
		if (star)
		{
			StarManager.HelpItemType[] types =
			{
				StarManager.HelpItemType.HELP, StarManager.HelpItemType.HELP_ANIMATION, StarManager.HelpItemType.HIGH_SCORE,
				StarManager.HelpItemType.HIGH_SCORE_MISS, StarManager.HelpItemType.SCORE_MISS, StarManager.HelpItemType.MULT_MISS,
				StarManager.HelpItemType.RARE_PRIZE, StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP, StarManager.HelpItemType.SHOP_TIP,
			};
			add_star_help_items(star, types);
		}
		return manager;
	}

	// The pop-ups that explain the prizes screen and the puzzles on the first visit: a star walks
	// across between two texts, then a tap closes it.
	private static void set_first_visit_help()
	{
		PrizesScreen prizes = (PrizesScreen)get(s_ui_manager, "m_prizes_screen");
		if (prizes)
			set(prizes, new { m_prize_screen_tip_prefab = help_pop_up("PrizesHelp", "Prizes you catch go here.", "Fill a line to trade it in!") });
		PuzzleUIManager puzzles = (PuzzleUIManager)get(s_ui_manager, "m_puzzle_ui_manager");
		if (puzzles)
			set(puzzles, new { m_puzzle_help_pop_up = help_pop_up("PuzzleHelp", "Puzzle pieces you catch go here.", "Finish a puzzle for a reward!") });
	}

	private static HelpPopUp help_pop_up(string name, string first_text, string second_text)
	{
		GameObject g = prefab(name);
		UVAnimation[] star_animations = { new UVAnimation { name = "Wave" }, new UVAnimation { name = "Walk" }, new UVAnimation { name = "Point" } };
		return add<HelpPopUp>(g, new
		{
			m_first_text_object = comp<TextMesh>("FirstText", g, new { m_text = first_text }).gameObject,
			m_second_text_object = comp<TextMesh>("SecondText", g, new { m_text = second_text }).gameObject,
			m_star_final_destination = obj("StarDestination", g),
			m_star_sprite = comp<PackedSprite>("Star", g, new { animations = star_animations }),
			m_dismiss_button = comp<UIButton>("Dismiss", g),
		});
	}

	private static object help_tip(HelpTipManager.HelpItemTypes type, string text)
	{
		return new { help_tip_type = type, help_tip_string = text, star_destination = StarManager.Destinations.BUCKET3 };
	}

	// The star's animations for these events, after the rows the star already has (a type it has
	// keeps its row); the "tap here" animation loops until the star is tapped.
	private static void add_star_help_items(StarManager star, StarManager.HelpItemType[] types)
	{
		object[] rows = ((System.Array)get(star, "m_help_items")).Cast<object>().ToArray();
		foreach (StarManager.HelpItemType type in types.Where(t => !rows.Any(r => get(r, "bonus_type").Equals(t))).ToArray())
		{
			UVAnimation animation = new UVAnimation { name = "Star" + type, loopCycles = type == StarManager.HelpItemType.HELP_ANIMATION ? 6 : 0 };
			PackedSprite sprite = add<PackedSprite>(prefab("Star" + type), new { animations = new[] { animation } });
			rows = rows.Append(new { bonus_type = type, help_animation_prefab = sprite }).ToArray();
		}
		set(star, new { m_help_items = rows });
	}

	// The exit pop-up the back key shows on the main panel.
	private static ExitPopup build_exit_popup()
	{
		GameObject exit = hidden("ExitPopup", s_ui_manager.gameObject);
		ExitPopup exit_popup = add<ExitPopup>(exit);
		button("Yes", exit, exit_popup, "quit_game");
		button("No", exit, exit_popup, "dismiss_popup");
		return exit_popup;
	}

	// The developer's cheat menu: its button opens a list whose items call the cheats by name; four
	// power-ups it hands out (five balls, a stopper over a miss bucket, double points for 30
	// seconds, eight special pegs for 30 seconds).
	private static void build_cheat_menu()
	{
		GameObject item = prefab("CheatItem");
		add<UIListItem>(item);
		add<TextMesh>(obj("Label", item));
		GameObject threshold_parent = obj("SpawnArea", s_ui_manager.gameObject);
		GameObject cheats = obj("CheatMenu", s_ui_manager.gameObject);
		add<UIActionBtn>(cheats);
		add<CheatMenu>(cheats, new
		{
			m_scroll_list = comp<UIScrollList>("CheatList", cheats),
			m_list_item_prefab = item.GetComponent<UIListItem>(),
			m_spawn_threshold = obj("SpawnThreshold", threshold_parent).transform,
			m_ball_spill_prefab = add<BonusItemBallSpill>(power_up("CheatBallSpill"), new { m_name = "Ball Spill", m_number_of_balls_to_spill = 5, m_spawn_position = new Vector3(0f, 7f, 0f) }),
			m_stopper_prefab = add<BonusItemStopper>(power_up("CheatStopper"), new { m_name = "Stopper", m_stopper_prefab = s_stopper }),
			m_point_boost_prefab = add<BonusItemPointBoost>(power_up("CheatPointBoost"), new { m_name = "Point Boost", m_point_boost_duration = 30f }),
			m_peg_explosion_prefab = add<BonusItemPegExplosion>(power_up("CheatPegExplosion"), new { m_name = "Peg Explosion" }),
		});
	}

	// A power-up's prefab: its art, blank here.
	private static GameObject power_up(string name)
	{
		GameObject g = prefab(name);
		add<MeshRenderer>(g);
		return g;
	}

	// Devices and stores: the device models whose saves go to a file as well, no "more games" on the
	// Amazon store, the camera's size for the screen's aspect ratio.
	private static void build_device_variants(GameObject menu_panel)
	{
		set(manager<DeviceSpecificsManager>(), new { m_save_file_devices = new[] { "GT-I9000", "Kindle Fire" } });
		GameObject more_games = button("MoreGames", menu_panel, manager<PluginManager>(), "show_more_games").gameObject;
		add<PlatformAmazon>(more_games, new { m_state = 1 });
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			if (g.GetComponent<Camera>())
				add<OrthoCamSizePerAspectRatio>(g);
		}
	}
}
