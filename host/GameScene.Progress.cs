// The game scene's levels, level-up HUD, messages, missions, achievements, daily bonus, help star.
using System.Linq;
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_progress()
	{
		build_levels();
		build_messages();
		build_star();
		build_achievements();
		build_missions();
		build_daily_bonus();
		hold_event_pop_ups();
	}

	// A sprite prefab with one animation: with no frames to show it ends on the next frame.
	private static PackedSprite sprite(string name)
	{
		return add<PackedSprite>(prefab(name), new { animations = new[] { new UVAnimation { name = name } } });
	}

	// A pop-up prefab whose button child (a UIButton of type T, named with "Button", which the game
	// hooks up when it is shown and the metrics manager logs by name), with text children; each part
	// renders, as the pop-up manager hides them by renderer.
	private static GameObject popup<T>(string name, string button, params string[] texts) where T : UIButton
	{
		GameObject popup = prefab(name);
		add<MeshRenderer>(popup);
		add<T>(obj(button, popup));
		foreach (string text in texts)
		{
			GameObject label = obj(text, popup);
			add<TextMesh>(label);
			add<MeshRenderer>(label);
		}
		return popup;
	}

	// This area's rows of the UI manager's event pop-up table, after the rows others added.
	private static void add_event_pop_ups(params PopUpManager.EventPopUp[] rows)
	{
		PopUpManager.EventPopUp[] table = (PopUpManager.EventPopUp[])get(s_ui_manager, "m_event_pop_ups");
		set(s_ui_manager, new { m_event_pop_ups = table.Concat(rows).ToArray() });
	}

	// Event pop-ups (the only ones that go to the centre's event places) wait there long enough
	// for their button to be tapped.
	private static void hold_event_pop_ups()
	{
		PopUpManager pop_ups = (PopUpManager)get(s_ui_manager, "m_pop_up_manager");
		if (!pop_ups)
			return;
		foreach (PopUpDescriptions.PopUpMotionDescription motion in (PopUpDescriptions.PopUpMotionDescription[])get(pop_ups, "m_pop_up_motion_descriptions"))
		{
			if (motion.motion_type != PopUpDescriptions.PopUpMotions.GOTO_DESTINATION)
				continue;
			if (motion.destination_if_applicable == PopUpDescriptions.DestinationLocations.CENTER_EVENT)
				set(motion.curve_motion, new { m_wait_after_completion = 3f });
			else if (motion.destination_if_applicable == PopUpDescriptions.DestinationLocations.CENTER_EVENT_LONG_WAIT)
				set(motion.curve_motion, new { m_wait_after_completion = 6f });
		}
	}

	// Each level's reward and the XP to the next (150 XP from level 1 reach level 6 with every
	// kind of reward); past the table, levels repeat the last two.
	private static void build_levels()
	{
		set(manager<LevelManager>(), new
		{
			m_level_up_info = new object[]
			{
				new { level_reward_bonus = LevelManager.LevelUpRewards.CURRENCY, xp_to_next_level = 10f, amount_gained_if_applicable = 50 },
				new { level_reward_bonus = LevelManager.LevelUpRewards.CONSUMABLES, xp_to_next_level = 20f, amount_gained_if_applicable = 10 },
				new { level_reward_bonus = LevelManager.LevelUpRewards.MAX_CONSUMABLES, xp_to_next_level = 30f, amount_gained_if_applicable = 5 },
				new { level_reward_bonus = LevelManager.LevelUpRewards.PREMIUM_CURRENCY, xp_to_next_level = 40f, amount_gained_if_applicable = 2 },
				new { level_reward_bonus = LevelManager.LevelUpRewards.SPAWN_A_PRIZE, xp_to_next_level = 50f, amount_gained_if_applicable = 1 },
				new { level_reward_bonus = LevelManager.LevelUpRewards.CURRENCY, xp_to_next_level = 60f, amount_gained_if_applicable = 100 },
			},
			m_continuous_repeat_level_index = 4,
			m_continuous_xp_to_next_increase = 10,
			m_level_up_display_hookups = new object[]
			{
				new { level_reward_bonus = LevelManager.LevelUpRewards.CURRENCY, destination = PopUpDescriptions.DestinationLocations.CURRENCY, display_sprite = sprite("LevelBonusCoins") },
				new { level_reward_bonus = LevelManager.LevelUpRewards.CONSUMABLES, destination = PopUpDescriptions.DestinationLocations.CONSUMABLES, display_sprite = sprite("LevelBonusBalls") },
				new { level_reward_bonus = LevelManager.LevelUpRewards.MAX_CONSUMABLES, destination = PopUpDescriptions.DestinationLocations.CONSUMABLES, display_sprite = sprite("LevelBonusMaxBalls") },
				new { level_reward_bonus = LevelManager.LevelUpRewards.PREMIUM_CURRENCY, destination = PopUpDescriptions.DestinationLocations.CURRENCY, display_sprite = sprite("LevelBonusBucks") },
				new { level_reward_bonus = LevelManager.LevelUpRewards.SPAWN_A_PRIZE, destination = PopUpDescriptions.DestinationLocations.NONE, display_sprite = sprite("LevelBonusPrize") },
			},
			m_level_up_achievements = new { achievements = new object[] { new { title_string = "Level 2", amount = 2 }, new { title_string = "Level 5", amount = 5 } } },
		});
		set(s_ui_manager, new { m_level_up_hud = comp<LevelUpHUD>("LevelUpHUD", panel("MainPanel")) });
		// A shop item unlocked at the new level pops up once the star's level-up animation ends.
		add_event_pop_ups(new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.Item_Unlock, popup_prefab = popup<UIActionBtn>("ItemUnlockPopUp", "ItemButton") });
	}

	// The messages a reward shows, centred on the board.
	private static void build_messages()
	{
		MessageManager.MessageTypes[] types =
		{
			MessageManager.MessageTypes.MSG_EXTRA_CURRENCY, MessageManager.MessageTypes.MSG_EXTRA_CONSUMABLES,
			MessageManager.MessageTypes.MSG_MAX_CONSUMABLE_INCREASE, MessageManager.MessageTypes.MSG_PREMIUM_CURRENCY_GAINED,
			MessageManager.MessageTypes.MSG_EXTRA_XP,
		};
		set(manager<MessageManager>(), new
		{
			m_center_message_location = obj("CenterMessage", panel("MainPanel")).transform,
			m_display_messages = types.Select(t => add<MessageItem>(prefab("Message " + t), new { m_message_type = t })).ToArray(),
		});
	}

	// The help star: its animations (for a level up and the missions' start among the help items;
	// the help tips add theirs), the waypoints it walks between and the button effects it turns off.
	private static void build_star()
	{
		GameObject main = panel("MainPanel");
		GameObject shop_fx = obj("ShopButtonFx", main);
		add<ParticleSystem>(shop_fx);
		GameObject context_fx = obj("ContextButtonFx", main);
		add<ParticleSystem>(context_fx);
		object[] waypoints = new object[(int)StarManager.Destinations.SIZE];
		for (int i = 0; i < waypoints.Length; i++)
		{
			GameObject point = obj("StarWaypoint" + i, main);
			point.transform.localPosition = new Vector3(i < 5 ? i * 2f - 4f : (i == 5 ? -4f : 4f), i < 5 ? -8f : 8f, 0f);
			waypoints[i] = new { m_destination_location = point, m_location_description = (StarManager.Destinations)i };
		}
		StarManager star = comp<StarManager>("HelperStar", main, new
		{
			m_star_button = add<UIButton>(obj("StarButton", main)),
			m_shop_button_particle_fx = shop_fx,
			m_context_button_particle_fx = context_fx,
			m_message_parent = obj("StarMessage", main),
			m_idle_loop_animation_prefab = sprite("StarIdle"),
			m_high_score_idle_loop_animation_prefab = sprite("StarHighScoreIdle"),
			m_walk_animation_prefab = sprite("StarWalk"),
			m_fly_animation_prefab = sprite("StarFly"),
			m_idle_interrupt_animation_prefabs = new[] { sprite("StarInterrupt") },
			m_high_score_idle_interrupt_animation_prefabs = new[] { sprite("StarHighScoreInterrupt") },
			m_help_items = new object[]
			{
				new { bonus_type = StarManager.HelpItemType.LEVEL_UP, help_animation_prefab = sprite("StarLevelUp"), destination = StarManager.Destinations.BUCKET5 },
				new { bonus_type = StarManager.HelpItemType.MISSION_TIP, help_animation_prefab = sprite("StarMissionTip"), destination = StarManager.Destinations.TOP_LEFT },
			},
			m_waypoints = waypoints,
		});
		set(s_ui_manager, new { m_star_manager = star });
	}

	// An achievement of each kind the game counts; each shows on a page of the achievements panel
	// (three a page: title, description, points and progress) and pops up when unlocked. The top
	// menu's achievements button, shown after an unlock, goes to the latest one.
	private static void build_achievements()
	{
		GameObject page = prefab("AchievementPage");
		add<UIListItemContainer>(page);
		GameObject row = prefab("AchievementUI");
		AchievementUIComponent ui = add<AchievementUIComponent>(row, new
		{
			m_title_text_mesh = comp<TextMesh>("Title", row),
			m_description_text_mesh = comp<TextMesh>("Description", row),
			m_value_text_mesh = comp<TextMesh>("Points", row),
			m_percent_text_mesh = comp<TextMesh>("Percent", row),
		});
		UIScrollList list = comp<UIScrollList>("AchievementList", panel("AchievementPanel"));
		add<ScrollListArrows>(list.gameObject, new { m_scroll_list = list });
		// Kinds: 0 level, 1 coins, 2 pegs, 3 prizes, 4 puzzles, 5 score, 6 balls, 7 multiplier, 8 missions.
		AchievementSystem achievements = comp<AchievementSystem>("Achievements", s_managers, new
		{
			m_achievement_descriptions = new[]
			{
				achievement("Level 2", "Reach level 2", "Reached level 2", 0, 0),
				achievement("Level 5", "Reach level 5", "Reached level 5", 0, 0),
				achievement("First Mission", "Complete a mission", "Completed a mission", 8, 1),
				achievement("Coin Collector", "Collect 200 coins", "Collected 200 coins", 1, 1),
				achievement("High Score", "Beat your high score", "Beat the high score", 5, 1),
				achievement("1000 Points", "Reach a high score of 1000", "Reached a high score of 1000", 5, 2),
				achievement("Multiplier Record", "Beat your best multiplier", "Beat the best multiplier", 7, 2),
				achievement("Dropper", "Drop 4 balls", "Dropped 4 balls", 6, 2),
				achievement("Flinger", "Fling a ball", "Flung a ball", 6, 3),
				achievement("Player", "Play 5 balls", "Played 5 balls", 6, 3),
				achievement("Treasure Hunter", "Break a treasure peg", "Broke a treasure peg", 2, 3),
				achievement("First Prize", "Collect a prize", "Collected a prize", 3, 4),
				achievement("Prize Trader", "Trade in a prize", "Traded in a prize", 3, 4),
				achievement("Line Trader", "Trade in a prize line", "Traded in a prize line", 3, 4),
				achievement("Expert", "Reach the top rank", "Reached the top rank", 3, 5),
				achievement("Puzzler", "Finish 3 puzzles", "Finished 3 puzzles", 4, 5),
				achievement("Storyteller", "Finish a story", "Finished a story", 4, 5),
			},
			m_achievement_ui_prefab_hookups = Enumerable.Range(0, 9).Select(type => new { achievement_type = type, achievement_ui_prefab = ui }).ToArray(),
			m_page_prefab = page.GetComponent<UIListItemContainer>(),
			m_achievement_scroll_list = list,
			m_achievement_text_mesh = comp<TextMesh>("TotalPoints", panel("AchievementPanel")),
		});
		set(manager<GamePaplinko>(), new
		{
			m_achievement_manager = achievements,
			m_high_score_achievements = unlocks("High Score", 1),
			m_high_score_point_value_achievements = unlocks("1000 Points", 1000),
			m_high_multiplier_achievements = unlocks("Multiplier Record", 1),
		});
		set(manager<Player>(), new { m_coin_achievements = unlocks("Coin Collector", 200) });
		set(manager<PaplinkoManager>(), new
		{
			m_ball_dropped_achievements = unlocks("Dropper", 4),
			m_ball_flung_achievements = unlocks("Flinger", 1),
			m_total_balls_played_achievements = unlocks("Player", 5),
		});
		set(manager<PeggleManager>(), new { m_peggle_achievements = new[] { new { achievement_description = unlocks("Treasure Hunter", 1), peggle_type = PeggleManager.SpecialPeggleTypes.TREASURE } } });
		set(manager<CollectionSetManager>(), new
		{
			m_prizes_collected_achievements = unlocks("First Prize", 1),
			m_prizes_traded_achievements = unlocks("Prize Trader", 1),
			m_prizelines_traded_achievements = unlocks("Line Trader", 1),
			m_collection_tier_maxed_achievements = unlocks("Expert", 1),
		});
		set(manager<PuzzleManager>(), new
		{
			m_puzzle_completion_achievements = unlocks("Puzzler", 3),
			m_puzzle_stories_completed_achievements = unlocks("Storyteller", 1),
		});
		set(s_ui_manager, new
		{
			m_top_menu_achievement_button = button("ContextButtonAchievements", panel("MainPanel"), achievements, "go_to_latest_achievement_and_open_panel_prefab"),
		});
		GameObject high_score = popup<UIButton>("HighScorePopUp", "Button", "Title");
		high_score.transform.Find("Title").GetComponent<TextMesh>().text = "New high score!";
		add_event_pop_ups(
			new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.Achievement_Unlock, popup_prefab = popup<UIButton>("AchievementPopUp", "AchievementButton", "Title") },
			new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.High_Score, popup_prefab = high_score });
	}

	private static object achievement(string title, string to_do, string done, int type, int page)
	{
		return new { title_string = title, pre_unlock_description = to_do, post_unlock_description = done, achievement_type = type, page_number = page };
	}

	// The achievement a counter unlocks at the amount.
	private static object unlocks(string title, int amount)
	{
		return new { achievements = new[] { new { title_string = title, amount = amount } } };
	}

	// Missions by turn: each mission type, and between them the gimmicks in turn (wall bounces, the
	// mission peg, special pegs with one ball, balls bouncing off each other, drops); the
	// mission screen shows them, with what is done of the current one and how many of each type
	// are done.
	private static void build_missions()
	{
		MissionSystemPaplinko missions = manager<MissionSystemPaplinko>();
		MissionSystemBase.MissionTypes gimmick = MissionSystemBase.MissionTypes.Gimmick;
		set(missions, new
		{
			m_mission_loop = new[]
			{
				gimmick, MissionSystemBase.MissionTypes.Coin, MissionSystemBase.MissionTypes.Peg, MissionSystemBase.MissionTypes.Multiplier,
				MissionSystemBase.MissionTypes.Score, gimmick, gimmick, MissionSystemBase.MissionTypes.Ball_Score, MissionSystemBase.MissionTypes.Ball_Hit,
				MissionSystemBase.MissionTypes.Prize, MissionSystemBase.MissionTypes.Point, gimmick, gimmick,
			},
			m_mission_descriptions = new[]
			{
				mission(MissionSystemBase.MissionTypes.Ball_Score, "Score \\total with one ball", 500f, 500f),
				mission(MissionSystemBase.MissionTypes.Ball_Hit, "Hit \\total pegs with one ball", 3f, 1f),
				mission(MissionSystemBase.MissionTypes.Coin, "Collect \\total coin(s)", 5f, 5f),
				mission(MissionSystemBase.MissionTypes.Multiplier, "Reach a x\\total multiplier", 3f, 1f),
				mission(MissionSystemBase.MissionTypes.Peg, "Hit \\total peg(s)", 5f, 5f),
				mission(MissionSystemBase.MissionTypes.Prize, "Collect \\total prize(s)", 1f, 1f),
				mission(MissionSystemBase.MissionTypes.Point, "Score \\total points", 1000f, 1000f),
				mission(MissionSystemBase.MissionTypes.Score, "Reach a score of \\total", 2000f, 2000f),
			},
			m_missions_before_skip = 1,
			m_mission_points_per_paplinko_bucks = 2,
			m_gimmick_missions = new
			{
				m_gimmick_mission_list = new MissionGimmickBase[]
				{
					gimmick_mission<MissionHitWall>("HitWallMission", 0, "Bounce off the walls \\total times", 3),
					// The mission peg takes a peg's place; the mission's target is its hits (two).
					set(gimmick_mission<MissionDestroySpecificPeg>("MissionPegMission", 1, "Break the mission peg", 1),
						new { m_mission_peg_prefab = special_peg<PeggleSpecialMission>("MissionPeg", 1, new { m_hits_to_disappear = 2 }) }),
					gimmick_mission<MissionSpecialPegWithOneBall>("SpecialPegMission", 2, "Hit \\total special pegs with one ball", 2),
					gimmick_mission<MissionBallBounce>("BallBounceMission", 3, "Bounce balls off each other \\total times", 2),
					gimmick_mission<MissionDropBalls>("DropBallsMission", 4, "Drop \\total balls", 3),
				},
			},
			m_mission_achievements = unlocks("First Mission", 1),
		});

		// The screen is up only while open; the main panel's mission button opens it.
		GameObject screen = obj("MissionScreen", s_ui_manager.gameObject);
		MissionScreen mission_screen = add<MissionScreen>(screen);
		MissionSystemBase.MissionTypes[] types = System.Enum.GetValues(typeof(MissionSystemBase.MissionTypes)).Cast<MissionSystemBase.MissionTypes>()
			.Where(type => type < MissionSystemBase.MissionTypes.NON_GIMMICK_SIZE || type == gimmick).ToArray();
		set(mission_screen, new
		{
			m_mission_description_text_mesh = comp<TextMesh>("Description", screen),
			m_progress_text_mesh = comp<TextMesh>("Progress", screen),
			m_paplinko_bucks_text_mesh = comp<TextMesh>("Bucks", screen),
			m_mission_point_progress_text_mesh = comp<TextMesh>("PointsToBuck", screen),
			m_total_missions_text_mesh = comp<TextMesh>("Completed", screen),
			m_times_missions_completed_text_meshes = types.Select(type => new { mission_text_mesh = comp<TextMesh>(type + "Done", screen), mission_type = type }).ToArray(),
			m_skip_button = add<UIButton>(obj("SkipMissionButton", screen)),
			m_mission_button = button("Mission", panel("MainPanel"), mission_screen, "open_mission_screen").gameObject,
		});
		button("CloseMissionButton", screen, mission_screen, "close_mission_screen");
		screen.SetActive(false);
		set(s_ui_manager, new { m_mission_screen = mission_screen });
		add_event_pop_ups(new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.Mission_Completed, popup_prefab = popup<UIButton>("MissionPopUp", "MissionButton") });
	}

	// A mission type's text and its target: the first, and the step each completion adds (ten
	// targets, then from the fifth again).
	private static object mission(MissionSystemBase.MissionTypes type, string text, float start, float step)
	{
		return new { mission_type = type, mission_description = text, start_completion_amount = start, increment_completion_amount = step, maximum_completion_amount = start + 9 * step, reset_completion_amount = start + 4 * step };
	}

	// A gimmick mission on its own object under the mission system: its id (the key of its saved
	// progress), text and target.
	private static MissionGimmickBase gimmick_mission<T>(string name, int id, string text, int amount) where T : MissionGimmickBase
	{
		return comp<T>(name, manager<MissionSystemPaplinko>().gameObject, new { m_gimmick_mission_id = id, m_mission_description = text, m_completion_amount = amount });
	}

	// The daily bonus: a reward for each day in a row, then a loop; the screen (up only while it
	// shows) holds yesterday's, today's and tomorrow's.
	private static void build_daily_bonus()
	{
		GameObject screen = obj("DailyBonus", s_ui_manager.gameObject);
		object[] icons = new object[3];
		for (int i = 0; i < icons.Length; i++)
		{
			PackedSprite icon = sprite("DailyBonusIcon" + (DailyBonusManager.DailyBonusType)i);
			add<TextMesh>(obj("Amount", icon.gameObject));
			icons[i] = new { bonus_type = (DailyBonusManager.DailyBonusType)i, display_sprite = icon };
		}
		GameObject[] positions = new GameObject[3];
		string[] names = { "Previous", "Current", "Next" };
		for (int i = 0; i < positions.Length; i++)
		{
			positions[i] = obj(names[i] + "Day", screen);
			add<TextMesh>(obj("Day", positions[i]));
		}
		DailyBonusManager bonus = add<DailyBonusManager>(screen, new
		{
			m_daily_bonus_icons = icons,
			m_daily_bonus_items = new object[]
			{
				new { bonus_type = DailyBonusManager.DailyBonusType.CURRENCY, amount_of_bonus = 25 },
				new { bonus_type = DailyBonusManager.DailyBonusType.CONSUMABLES, amount_of_bonus = 10 },
				new { bonus_type = DailyBonusManager.DailyBonusType.XP, amount_of_bonus = 150 },
				new { bonus_type = DailyBonusManager.DailyBonusType.CURRENCY, amount_of_bonus = 100 },
			},
			m_daily_bonus_loop_items = new object[]
			{
				new { bonus_type = DailyBonusManager.DailyBonusType.CONSUMABLES, amount_of_bonus = 20 },
				new { bonus_type = DailyBonusManager.DailyBonusType.XP, amount_of_bonus = 60 },
			},
			m_previous_bonus_position = positions[0],
			m_current_bonus_position = positions[1],
			m_next_bonus_position = positions[2],
		});
		button("CloseDailyBonusButton", screen, bonus, "hide_daily_bonus_manager");
		screen.SetActive(false);
		set(s_ui_manager, new { m_daily_bonus_manager = bonus });
	}
}
