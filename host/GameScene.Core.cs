// The game scene's board, balls, buckets, items, pop-ups, sound, welcome screen, tutorial, respawn pop-up.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	// Five buckets: the helper star walks five bucket places (StarManager.Destinations BUCKET1 to
	// BUCKET5), the mystery box maps its bucket's number (1 to 5, from the name) onto them, and the
	// cheat menu collects from buckets 0 to 4.
	private const int BUCKETS = 5;

	// One effect prefab for every one-shot effect the core plays (taps, broken pegs, collections).
	private static GameObject s_sparkle;

	// The blocker a stopper power-up puts over a slime's bucket (the cheat menu's too).
	private static GameObject s_stopper;

	// The shield a shield peg or power-up puts on a ball.
	private static GameObject s_shield;

	private static void build_core()
	{
		s_sparkle = prefab("Sparkle");
		add<ParticleSystem>(s_sparkle);

		build_board();
		build_balls();
		build_buckets();
		build_items();
		build_pop_ups();
		build_hud();
		build_screens();
	}

	// The camera rig the game's camera sits in (the zoom moves the rig), the board of pegs and its walls.
	private static void build_board()
	{
		GamePaplinko game = manager<GamePaplinko>();
		GameObject rig = obj("CameraRig");
		rig.transform.position = new Vector3(0f, 0f, -10f);
		add<Camera>(game.gameObject, new { m_orthographic = true, m_orthographic_size = 13.3f });
		set(game, new { m_parent_while_running = rig });

		GameObject peg = prefab("Peg");
		peg.tag = "Peggle";
		add<MeshRenderer>(peg);
		add<Collider>(peg);
		add<PeggleBase>(peg, new
		{
			m_score_value = 100,
			m_final_hit_score_value = 200,
			m_multiplier_addition = 0.25f,
			m_hits_to_disappear = 2,
			m_peg_disappear_effect = s_sparkle,
			m_collision_fx_prefabs = new object[] { new { m_collision_fx_prefab = s_sparkle } },
			m_score_font_color = PopUpManager.FontColors.WHITE,
		});

		// Six rows of six spots; every other spot of the top five rows holds a peg from the start, the
		// rest are where broken pegs come back and special pegs appear. A spot just left stays empty
		// for a while: fourteen of them, enough for a peg explosion's special pegs (with those that
		// come back meanwhile) and a second portal.
		object[] spots = new object[36];
		for (int i = 0; i < spots.Length; i++)
			spots[i] = new { default_peggle = i % 2 == 0 && i < 30, local_position = new Vector3(-5f + 2f * (i % 6), 4f - 2f * (i / 6), 0f) };
		GameObject board = obj("Board");
		PeggleBoard peggle_board = add<PeggleBoard>(board, new { m_peggle_descriptions = spots, m_do_not_spawn_buffer_size = 14 });
		foreach (float x in new[] { -7f, 7f })
		{
			GameObject wall = obj("Wall", board);
			wall.tag = "Wall";
			wall.transform.position = new Vector3(x, 0f, 0f);
			add<Collider>(wall);
		}

		s_shield = prefab("Shield");
		add<MeshRenderer>(s_shield);
		set(manager<PeggleManager>(), new
		{
			m_default_peggle_board = peggle_board,
			m_default_peggle_prefab = peg.GetComponent<PeggleBase>(),
			m_bubble_peggle_prefab = special_peg<PeggleSpecialBubble>("Bubble", 1, new { m_display_score_on_hit = false }),
			m_special_peggles_in_scene = 5,
			m_peggle_prefabs = new object[]
			{
				special(special_peg<PeggleSpecialTreasure>("TreasurePeg", 1, new { m_currency_to_give = 5, m_help_item_type = HelpTipManager.HelpItemTypes.TREASURE_PEG }), PeggleManager.SpecialPeggleTypes.TREASURE),
				special(special_peg<PeggleSpecialBase>("MultiplierPeg", 1, new { m_multiplier_addition = 1f, m_help_item_type = HelpTipManager.HelpItemTypes.MULTIPLIER_PEG }), PeggleManager.SpecialPeggleTypes.MULTIPLIER),
				special(special_peg<PeggleSpecialShield>("ShieldPeg", 2, new { m_shield_prefab = s_shield, m_destroy_slime = true }), PeggleManager.SpecialPeggleTypes.SHIELD),
				special(special_peg<PeggleSpecialChop>("ChopPeg", 2, new { m_help_item_type = HelpTipManager.HelpItemTypes.CHOP_PEG }), PeggleManager.SpecialPeggleTypes.CHOP),
				special(special_peg<PeggleSpecialBomb>("BombPeg", 2, new { m_square_hit_radius = 9f, m_help_item_type = HelpTipManager.HelpItemTypes.BOMB_PEG }), PeggleManager.SpecialPeggleTypes.BOMB),
				special(special_peg<PeggleSpecialSlime>("SlimePeg", 3, null), PeggleManager.SpecialPeggleTypes.SPONGE),
				special(special_peg<PeggleSpecialGravity>("GravityPeg", 3, new { m_help_item_type = HelpTipManager.HelpItemTypes.GRAVITY_PEG }), PeggleManager.SpecialPeggleTypes.GRAVITY),
				special(special_peg<PeggleSpecialPhantom>("PhantomPeg", 3, new { m_wait_for_hit = true }), PeggleManager.SpecialPeggleTypes.PHANTOM),
				special(special_peg<PeggleSpecialPortal>("PortalPeg", 4, new { m_hits_to_disappear = 3 }), PeggleManager.SpecialPeggleTypes.PORTAL),
				special(special_peg<PeggleSpecialTurret>("TurretPeg", 4, null), PeggleManager.SpecialPeggleTypes.TURRET),
				special(special_peg<PeggleSpecialHitOrTimedDisappear>("TimedPeg", 4, new { m_time_to_disappear = 20f, m_help_item_type = HelpTipManager.HelpItemTypes.BONUS_PEG }), PeggleManager.SpecialPeggleTypes.BONUS),
			},
		});
	}

	// A special peg prefab, unlocked at the given level; it breaks on its first hit unless its
	// kind says otherwise.
	private static T special_peg<T>(string name, int level, object values) where T : PeggleSpecialBase
	{
		GameObject g = prefab(name);
		g.tag = "Peggle";
		add<MeshRenderer>(g);
		add<Collider>(g);
		T peg = add<T>(g, new
		{
			m_level_unlocked = level,
			m_score_value = 250,
			m_final_hit_score_value = 250,
			m_hits_to_disappear = 1,
			m_peg_disappear_effect = s_sparkle,
			m_score_font_color = PopUpManager.FontColors.YELLOW,
		});
		if (values != null)
			set(peg, values);
		return peg;
	}

	private static object special(PeggleSpecialBase prefab, PeggleManager.SpecialPeggleTypes type)
	{
		return new { peggle_prefab = prefab, peggle_type = type };
	}

	// The ball prefab and the drop area on the main panel: a tap above the board drops a ball, a
	// drag from there aims one, a tap lower down places a bubble peg.
	private static void build_balls()
	{
		GameObject ball = prefab("Ball");
		ball.tag = "Ball";
		add<MeshRenderer>(ball);
		add<Rigidbody>(ball);
		GameObject ball_collider = obj("BallCollider", ball);
		add<Collider>(ball_collider);
		add<PaplinkoBallBase>(ball, new { m_ball_collider = ball_collider.GetComponent<Collider>() });

		GameObject drop_area = obj("DropArea", panel("MainPanel"));
		drop_area.transform.position = new Vector3(0f, 7f, 0f);
		UIButton button = add<UIButton>(drop_area);
		GameObject left = obj("Left", drop_area), right = obj("Right", drop_area), bottom = obj("Bottom", drop_area);
		left.transform.position = new Vector3(-6f, 6f, 0f);
		right.transform.position = new Vector3(6f, 6f, 0f);
		bottom.transform.position = new Vector3(0f, 6f, 0f);
		add<ButtonBoundaries>(drop_area, new
		{
			m_boundary_points = new object[]
			{
				new { name = "spawn", left = left, right = right, bottom = bottom },
				new { name = "drag", left = left, right = right, bottom = bottom },
			},
		});

		GameObject rope = prefab("Rope");
		add<RopeDraw>(rope);
		set(manager<PaplinkoManager>(), new
		{
			m_tap_to_spawn_paplinko_button = button,
			m_tap_particle_emitter = s_sparkle,
			m_paplinko_balls = new[] { ball.GetComponent<PaplinkoBallBase>() },
			m_ball_icon_prefabs = new[] { prefab("BallIcon") },
			m_rope_prefab = rope.GetComponent<RopeDraw>(),
		});
	}

	// The buckets under the board, each a trigger the balls fall into and a place for one item.
	private static void build_buckets()
	{
		SpawnerPaplinko spawner = manager<SpawnerPaplinko>();
		GameObject buckets = obj("Buckets");
		Bucket[] spots = new Bucket[BUCKETS];
		for (int i = 0; i < BUCKETS; i++)
		{
			// Named from 1, as the mystery box reads them ("Bucket" and the number).
			GameObject bucket = obj("Bucket" + (i + 1), buckets);
			bucket.tag = "Bucket";
			bucket.transform.position = new Vector3(-4f + 2f * i, -7f, 0f);
			add<Collider>(bucket).isTrigger = true;
			spots[i] = add<Bucket>(bucket);
		}
		set(spawner, new
		{
			m_consumable_parent = obj("Balls").transform,
			m_pooled_consumable_parent = obj("BallPool").transform,
			m_spawning_locations = spots,
			m_spawning_displacement = new Vector3(0f, 0.5f, 0f),
		});
	}

	// The items that appear in the buckets: coins, XP, extra balls, the power-ups and the two slimes
	// (misses).
	private static void build_items()
	{
		ItemPaplinko coin5 = item("Coin5", ItemBase.ItemType.ITEM_CURRENCY, 5, 60, PopUpDescriptions.DestinationLocations.CURRENCY);
		ItemPaplinko coin10 = item("Coin10", ItemBase.ItemType.ITEM_CURRENCY, 10, 30, PopUpDescriptions.DestinationLocations.CURRENCY);
		ItemPaplinko coin25 = item("Coin25", ItemBase.ItemType.ITEM_CURRENCY, 25, 10, PopUpDescriptions.DestinationLocations.CURRENCY);

		ItemPaplinko xp = item("XPOrb", ItemBase.ItemType.ITEM_BONUS, 0, 40, PopUpDescriptions.DestinationLocations.XP_BAR);
		add<BonusItemWithGenericReward>(xp.gameObject, new { m_name = "XP", m_reward_tiers = new object[] { new { m_xp_amount = 25f, m_spawn_item_type = ItemBase.ItemType.ITEM_NONE } } });

		ItemPaplinko score_lock = lasting<BonusItemScoreLock>("ScoreLock", 1, new { m_name = "Score Lock", m_duration = 60f });

		ItemPaplinko ball_spill = item("BallSpill", ItemBase.ItemType.ITEM_BONUS, 2, 30, PopUpDescriptions.DestinationLocations.CONSUMABLES);
		add<BonusItemBallSpill>(ball_spill.gameObject, new { m_name = "Ball Spill", m_number_of_balls_to_spill = 3, m_spawn_position = new Vector3(0f, 7f, 0f) });

		// The slimes never come by chance: the game spawns them itself, one at a time. The metrics
		// manager counts them by name ("MissScore", "MissMultiplier").
		ItemPaplinko green_slime = miss("GreenSlimeMissScore", 4, BonusItemMiss.MissType.RESET_SCORE);
		ItemPaplinko purple_slime = miss("PurpleSlimeMissMultiplier", 5, BonusItemMiss.MissType.RESET_MULTIPLIER);

		// Balls in a bucket: 1, 2 or 3, each named as the reward and the metrics read it.
		ItemPaplinko[] extra_balls = new ItemPaplinko[3];
		for (int i = 0; i < extra_balls.Length; i++)
		{
			extra_balls[i] = item("Extra Balls 0" + (i + 1), ItemBase.ItemType.ITEM_BONUS, 21 + i, 30, PopUpDescriptions.DestinationLocations.CONSUMABLES);
			add<BonusItemWithGenericReward>(extra_balls[i].gameObject, new { m_name = "Extra Balls", m_reward_tiers = new object[] { new { m_consumable_amount = i + 1, m_spawn_item_type = ItemBase.ItemType.ITEM_NONE } } });
		}

		ItemPaplinko multiplier_bonus = item("MultiplierBonus", ItemBase.ItemType.ITEM_BONUS, 3, 30, PopUpDescriptions.DestinationLocations.MULTIPLIER);
		add<BonusItemMultiplierBonus>(multiplier_bonus.gameObject, new { m_name = "Multiplier Bonus" });
		ItemPaplinko bonus_bonus = item("BonusBonus", ItemBase.ItemType.ITEM_BONUS, 11, 30, PopUpDescriptions.DestinationLocations.MULTIPLIER);
		add<BonusItemBonusBonus>(bonus_bonus.gameObject, new { m_name = "Bonus Bonus" });
		ItemPaplinko homing = item("HomingBall", ItemBase.ItemType.ITEM_BONUS, 15, 30, PopUpDescriptions.DestinationLocations.NONE);
		add<BonusItemHomingBall>(homing.gameObject, new { m_name = "Homing Ball" });

		// The mystery box opens into one of these (its first one into the ball spill); the next item
		// power-up brings a box.
		ItemPaplinko random_box = item("RandomBox", ItemBase.ItemType.ITEM_BONUS, 8, 30, PopUpDescriptions.DestinationLocations.NONE);
		set(random_box, new { m_destruction_behavior = ItemBase.DestroyBehavior.DO_NOTHING });
		add<PackedSprite>(random_box.gameObject);
		add<BonusItemRandom>(random_box.gameObject, new
		{
			m_name = "Mystery Box",
			m_possible_bonuses = new object[]
			{
				new { m_bonus = ball_spill, m_percent_chance = 40 },
				new { m_bonus = coin25, m_percent_chance = 30 },
				new { m_bonus = xp, m_percent_chance = 30 },
			},
		});
		ItemPaplinko random_box_next = item("NextMysteryBox", ItemBase.ItemType.ITEM_BONUS, 19, 30, PopUpDescriptions.DestinationLocations.NONE);
		add<BonusItemSpawnUniqueItemNext>(random_box_next.gameObject, new { m_name = "Mystery Box Next", m_unique_item_prefab = random_box });

		s_stopper = prefab("Stopper");
		add<Collider>(s_stopper);
		add<Stopper>(s_stopper);
		set(manager<SpawnerPaplinko>(), new
		{
			m_currency_normal = new[] { coin5, coin10, coin25 },
			m_special_items = new[]
			{
				xp, score_lock, ball_spill, green_slime, purple_slime, multiplier_bonus, bonus_bonus, homing, random_box, random_box_next,
				extra_balls[0], extra_balls[1], extra_balls[2],
				lasting<BonusItemPointBoost>("PointBoost", 6, new { m_name = "Point Boost", m_point_boost_duration = 30f, m_destroy_if_active = true }),
				lasting<BonusItemPegExplosion>("PegExplosion", 7, new { m_name = "Peg Explosion", m_destroy_if_active = true }),
				lasting<BonusItemStopper>("StopperBonus", 9, new { m_name = "Stopper", m_stopper_prefab = s_stopper }),
				lasting<BonusItemAntiGrav>("AntiGrav", 10, new { m_name = "Anti Gravity" }),
				lasting<BonusItemFirePower>("FirePower", 12, new { m_name = "Fire Power", m_shield_prefab = power_up("FireShield"), m_destroy_if_active = true }),
				lasting<BonusItemGreenSlimeReduction>("GreenSlimeReduction", 13, new { m_name = "Green Slime Reduction" }),
				lasting<BonusItemPurpleSlimeReduction>("PurpleSlimeReduction", 14, new { m_name = "Purple Slime Reduction" }),
				lasting<BonusItemMultiplierLock>("MultiplierLock", 16, new { m_name = "Multiplier Lock" }),
				lasting<BonusItemRapidFire>("RapidFire", 17, new { m_name = "Rapid Fire" }),
				lasting<BonusItemShield>("ShieldBonus", 18, new { m_name = "Shield", m_shield_prefab = s_shield }),
				lasting<BonusItemTimedBonus>("TimedBonus", 20, new { m_name = "Timed Bonus", m_duration = 30f, m_destroy_if_active = true }),
			},
		});
		set(manager<GamePaplinko>(), new
		{
			m_consumable_start = 10,
			m_consumable_limit = 10,
			m_time_between_item_spawns = 15f,
			m_initial_spawns = new ItemBase[] { coin10, xp, score_lock, ball_spill },
		});
	}

	private static ItemPaplinko item(string name, ItemBase.ItemType type, int id, int chance, PopUpDescriptions.DestinationLocations destination)
	{
		GameObject g = prefab(name);
		add<MeshRenderer>(g);
		return add<ItemPaplinko>(g, new
		{
			m_item_type = type,
			m_collection_identifier = 0,
			m_item_identifier = id,
			m_percent_chance = chance,
			m_destination = destination,
			m_collection_effect = s_sparkle,
			m_delayed_collection_effect = (GameObject)null,
		});
	}

	// A power-up whose effect lasts (a timed one, or one waiting for its turn): it stays in its bucket,
	// hidden, while the effect runs.
	private static ItemPaplinko lasting<T>(string name, int id, object values) where T : BonusItem
	{
		ItemPaplinko bonus = item(name, ItemBase.ItemType.ITEM_BONUS, id, 30, PopUpDescriptions.DestinationLocations.NONE);
		set(bonus, new { m_destruction_behavior = ItemBase.DestroyBehavior.REMOVE_FROM_SPAWNER });
		add<T>(bonus.gameObject, values);
		return bonus;
	}

	private static ItemPaplinko miss(string name, int id, BonusItemMiss.MissType type)
	{
		ItemPaplinko slime = item(name, ItemBase.ItemType.ITEM_BONUS, id, 0, PopUpDescriptions.DestinationLocations.NONE);
		set(slime, new { m_bad_effect_item = true, m_does_let_score_display_on_collect = false, m_limit = 1 });
		add<BonusItemMiss>(slime.gameObject, new { m_name = name, m_miss_type = type });
		return slime;
	}

	// The main panel's HUD: the score, multiplier, coin and ball counts, and the power-up timers.
	private static void build_hud()
	{
		GameObject hud = obj("HUD", panel("MainPanel"));
		object[] hookups =
		{
			hud_text(hud, GameUIManager.TextMeshType.CURRENT_SCORE_COUNT, ""),
			hud_text(hud, GameUIManager.TextMeshType.HIGH_SCORE_COUNT, ""),
			hud_text(hud, GameUIManager.TextMeshType.SCORE_MULTIPLIER, "x"),
			hud_text(hud, GameUIManager.TextMeshType.CURRENCY_COUNT, ""),
			hud_text(hud, GameUIManager.TextMeshType.PREMIUM_CURRENCY_COUNT, ""),
			hud_text(hud, GameUIManager.TextMeshType.CONSUMABLE_COUNT, ""),
			hud_text(hud, GameUIManager.TextMeshType.REGEN_TIMER, ""),
		};

		// Each timer has its own texts: its title and the time left.
		GameObject timer = prefab("Timer");
		add<TimerItemPaplinko>(timer, new { m_name_text_mesh = comp<TextMesh>("Title", timer), m_timer_text_mesh = comp<TextMesh>("TimeLeft", timer) });
		TimerSystem timers = comp<TimerSystem>("Timers", hud, new
		{
			m_timer_prefab = timer.GetComponent<TimerItemPaplinko>(),
			m_timer_position = obj("TimerPosition", hud).transform,
		});
		// The dial of the next ball's refill, and the dots of the balls ready to drop.
		PackedSprite[] dots = new PackedSprite[4];
		for (int i = 0; i < dots.Length; i++)
			dots[i] = comp<PackedSprite>("SpawnDot" + i, hud);
		set(s_ui_manager, new
		{
			m_text_mesh_hookups = hookups,
			m_timer_system = timers,
			m_regen_timer = comp<CircleMesh>("RegenDial", hud),
			m_available_spawn_dots = dots,
		});
	}

	private static object hud_text(GameObject hud, GameUIManager.TextMeshType type, string prefix)
	{
		return new { text_mesh_type = type, text_mesh = comp<TextMesh>(type.ToString(), hud), prefix = prefix };
	}

	// The screens over the board: welcome back (the balls refilled while away and the refill rates),
	// the first run's tutorial, and "oh no" (out of balls). Each is up only while it shows.
	private static void build_screens()
	{
		GameObject ui = s_ui_manager.gameObject;

		WelcomeScreen welcome = comp<WelcomeScreen>("WelcomeScreen", ui, new { m_consumable_name = "Ball", m_max_consumables = 10 });
		set(welcome, new
		{
			m_text_consumable_regen_display = comp<TextMesh>("BallCount", welcome.gameObject),
			m_text_consumable_max_display = comp<TextMesh>("BallLimit", welcome.gameObject),
			m_text_consumable_regen_rate_offline_display = comp<TextMesh>("OfflineRefill", welcome.gameObject),
			m_text_consumable_regen_rate_online_display = comp<TextMesh>("OnlineRefill", welcome.gameObject),
		});
		button("WelcomeClose", welcome.gameObject, welcome, "dismiss_welcome_screen");
		set(welcome, new { m_facebook_login_button = button("FacebookLogin", welcome.gameObject, welcome, "facebook_login") });
		welcome.gameObject.SetActive(false);

		GameObject tutorial = prefab("StartupTutorial");
		GameObject close = obj("TutorialClose", tutorial);
		add<UIButton>(close);
		add<StartupTutorialPopUp>(tutorial, new { m_close_button = close.GetComponent<UIButton>(), m_time_before_can_close = 10f });

		GameObject oh_no = obj("OhNo", ui);
		RespawnPopupScreen respawn = add<RespawnPopupScreen>(oh_no, new
		{
			m_main_panel_manager = s_ui_manager,
			m_respawn_timer = comp<TextMesh>("RespawnTimer", oh_no),
			m_free_consumables_button = button("RespawnFreeBallsButton", oh_no, null, null),
			m_go_to_shop_button = button("BuyBalls", oh_no, null, null),
		});
		set(respawn, new { m_like_us_button = button("LikeUs", oh_no, respawn, "like_us_button") });
		button("Wait", oh_no, respawn, "dismiss_respawn_popup");

		// The no-internet notice: its OK button calls the UI manager's method, which the game hooks
		// up when it shows the notice.
		GameObject no_internet = prefab("NoInternetPopup");
		text("Message", no_internet, "No internet connection.");
		button("NoInternetOk", no_internet, null, "hide_no_internet_connection_message");

		set(s_ui_manager, new
		{
			m_no_internet_connection_popup_prefab = no_internet,
			m_welcome_screen = welcome,
			m_start_up_tutorial_prefab = tutorial.GetComponent<StartupTutorialPopUp>(),
			m_respawn_screen = respawn,
		});
	}

	// The pop-up manager: the flying score and multiplier texts and the items collected from
	// buckets go to their places on the HUD.
	private static void build_pop_ups()
	{
		GameObject text = prefab("PopUpText");
		add<TextMesh>(text);

		GameObject pop_ups = obj("PopUps", s_ui_manager.gameObject);
		GameObject places = obj("Places", pop_ups);
		System.Array locations = System.Enum.GetValues(typeof(PopUpDescriptions.DestinationLocations));
		System.Collections.Generic.List<object> destinations = new System.Collections.Generic.List<object>();
		System.Collections.Generic.List<object> motions = new System.Collections.Generic.List<object>();
		foreach (PopUpDescriptions.DestinationLocations location in locations)
		{
			if (location == PopUpDescriptions.DestinationLocations.NONE || location == PopUpDescriptions.DestinationLocations.SIZE)
				continue;
			destinations.Add(new { m_location_description = location, m_destination_location = obj(location.ToString(), places) });
			motions.Add(new
			{
				motion_type = PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
				destination_if_applicable = location,
				curve_motion = new { m_time_for_motion = 0.5f },
			});
		}
		foreach (PopUpDescriptions.PopUpMotions motion in System.Enum.GetValues(typeof(PopUpDescriptions.PopUpMotions)))
		{
			if (motion >= 0 && motion < PopUpDescriptions.PopUpMotions.GOTO_DESTINATION)
				motions.Add(new { motion_type = motion, curve_motion = new { m_time_for_motion = 0.5f, m_displacement = Vector3.up } });
		}
		PopUpManager pop_up_manager = add<PopUpManager>(pop_ups, new
		{
			m_text_mesh_prefab = text.GetComponent<TextMesh>(),
			m_message_parent = obj("Messages", pop_ups),
			m_pooled_text_mesh_parent = obj("TextPool", pop_ups),
			m_destinations = destinations.ToArray(),
			m_pop_up_motion_descriptions = motions.ToArray(),
			m_font_color_descriptions = new object[]
			{
				new { font_color = PopUpManager.FontColors.WHITE },
				new { font_color = PopUpManager.FontColors.YELLOW },
				new { font_color = PopUpManager.FontColors.ORANGE },
				new { font_color = PopUpManager.FontColors.GREEN },
			},
		});
		set(s_ui_manager, new { m_pop_up_manager = pop_up_manager });

		// The rare-prize zoom listens to the pop-ups ending.
		ZoomManagerPaplinko zoom = comp<ZoomManagerPaplinko>("ZoomManager", s_managers, new
		{
			m_popup_mgr = pop_up_manager,
			m_rare_prize_effect = new { m_zoom_duration = 2f, m_slow_time_scale = 0.5f },
		});
		set(manager<GamePaplinko>(), new { m_zoom_manager = zoom });
	}
}
