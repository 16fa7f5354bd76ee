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

	// A pop-up prefab whose child "Button" (a UIButton of type T) the game hooks up when it is
	// shown, with text children; each part renders, as the pop-up manager hides them by renderer.
	private static GameObject popup<T>(string name, params string[] texts) where T : UIButton
	{
		GameObject popup = prefab(name);
		add<MeshRenderer>(popup);
		add<T>(obj("Button", popup));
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
		add_event_pop_ups(new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.Item_Unlock, popup_prefab = popup<UIActionBtn>("ItemUnlockPopUp") });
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

	// Achievements for levels and missions; each shows on a page of the achievements panel and pops
	// up when unlocked.
	private static void build_achievements()
	{
		GameObject page = prefab("AchievementPage");
		add<UIListItemContainer>(page);
		AchievementUIComponent ui = add<AchievementUIComponent>(prefab("AchievementUI"));
		UIScrollList list = comp<UIScrollList>("AchievementList", panel("AchievementPanel"));
		add<ScrollListArrows>(list.gameObject, new { m_scroll_list = list });
		AchievementSystem achievements = comp<AchievementSystem>("Achievements", s_managers, new
		{
			m_achievement_descriptions = new object[]
			{
				new { title_string = "Level 2", pre_unlock_description = "Reach level 2", post_unlock_description = "Reached level 2", achievement_type = 0, page_number = 0 },
				new { title_string = "Level 5", pre_unlock_description = "Reach level 5", post_unlock_description = "Reached level 5", achievement_type = 0, page_number = 0 },
				new { title_string = "First Mission", pre_unlock_description = "Complete a mission", post_unlock_description = "Completed a mission", achievement_type = 8, page_number = 1 },
			},
			m_achievement_ui_prefab_hookups = new object[] { new { achievement_type = 0, achievement_ui_prefab = ui }, new { achievement_type = 8, achievement_ui_prefab = ui } },
			m_page_prefab = page.GetComponent<UIListItemContainer>(),
			m_achievement_scroll_list = list,
		});
		set(manager<GamePaplinko>(), new { m_achievement_manager = achievements });
		add_event_pop_ups(new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.Achievement_Unlock, popup_prefab = popup<UIButton>("AchievementPopUp", "Title") });
	}

	// Missions by turn: a wall-bounce gimmick, coins, then pegs; the mission screen shows them.
	private static void build_missions()
	{
		MissionSystemPaplinko missions = manager<MissionSystemPaplinko>();
		set(missions, new
		{
			m_mission_loop = new[] { MissionSystemBase.MissionTypes.Gimmick, MissionSystemBase.MissionTypes.Coin, MissionSystemBase.MissionTypes.Peg },
			m_mission_descriptions = new object[]
			{
				new { mission_type = MissionSystemBase.MissionTypes.Coin, mission_description = "Collect \\total coin(s)", start_completion_amount = 10f, increment_completion_amount = 10f, maximum_completion_amount = 100f, reset_completion_amount = 50f },
				new { mission_type = MissionSystemBase.MissionTypes.Peg, mission_description = "Hit \\total peg(s)", start_completion_amount = 5f, increment_completion_amount = 5f, maximum_completion_amount = 50f, reset_completion_amount = 25f },
			},
			m_missions_before_skip = 1,
			m_mission_points_per_paplinko_bucks = 2,
			m_gimmick_missions = new { m_gimmick_mission_list = new[] { add<MissionHitWall>(obj("HitWallMission", missions.gameObject), new { m_gimmick_mission_id = 0, m_mission_description = "Bounce off the walls \\total times", m_completion_amount = 3 }) } },
			m_mission_achievements = new { achievements = new object[] { new { title_string = "First Mission", amount = 1 } } },
		});

		// The screen is up only while open; the main panel's mission button opens it.
		GameObject screen = obj("MissionScreen", s_ui_manager.gameObject);
		MissionScreen mission_screen = add<MissionScreen>(screen);
		set(mission_screen, new
		{
			m_skip_button = add<UIButton>(obj("SkipMissionButton", screen)),
			m_mission_button = add<UIButton>(obj("MissionButton", panel("MainPanel")), new { scriptWithMethodToInvoke = mission_screen, methodToInvoke = "open_mission_screen" }).gameObject,
		});
		add<UIButton>(obj("CloseMissionButton", screen), new { scriptWithMethodToInvoke = mission_screen, methodToInvoke = "close_mission_screen" });
		screen.SetActive(false);
		set(s_ui_manager, new { m_mission_screen = mission_screen });
		add_event_pop_ups(new PopUpManager.EventPopUp { popup_event = PopUpManager.PopUpEvent.Mission_Completed, popup_prefab = popup<UIButton>("MissionPopUp") });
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
		add<UIButton>(obj("CloseDailyBonusButton", screen), new { scriptWithMethodToInvoke = bonus, methodToInvoke = "hide_daily_bonus_manager" });
		screen.SetActive(false);
		set(s_ui_manager, new { m_daily_bonus_manager = bonus });
	}
}
