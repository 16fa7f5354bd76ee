// The game scene's collections: prize lines and their prizes (the items the spawner puts in buckets),
// puzzles (the piece board and the puzzle prefabs with their rewards), the prizes screen with its
// trade-in screens, the puzzle and puzzle-menu screens with their pop-ups (on the UI, outside the
// panels), and the prize-line-complete and puzzle-complete event pop-ups.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	/// <summary>
	/// The piece board gets this many children, named Piece00 to Piece99 by the two-digit format.
	/// </summary>
	private const int PUZZLE_PIECES = 100;
	// The last line is the Amazon build's own (PrizesScreen adds it on that store).
	private static readonly string[] PRIZE_LINES = { "Gems", "Fossils", "Shells" };
	/// <summary>
	/// Index of the Amazon line in PRIZE_LINES. Its prizes stay out of the spawner's normal prizes,
	/// and the prizes screen splits the sets here: Take(AMAZON_LINE) gives the lines before it and
	/// lines[AMAZON_LINE] the Amazon one. It only works while that line is last.
	/// </summary>
	private const int AMAZON_LINE = 2;
	private static readonly string[] RARITY_NAMES = { "Common", "Normal", "Rare", "VeryRare" };
	/// <summary>
	/// Each prize line gets these as its trade-in rank names, three of them beside the three
	/// m_rank_trade_in_tiers.
	/// </summary>
	private static readonly string[] RANK_NAMES = { "Novice", "Collector", "Expert" };

	/// <summary>
	/// Filled by build_puzzles and read by build_prize_lines to lock the second line on the last
	/// puzzle, so the puzzles must be built first.
	/// </summary>
	private static Puzzle[] s_puzzle_prefabs;
	/// <summary>
	/// Holder under the UI manager for the collections' pop-ups, which live outside the panels.
	/// </summary>
	private static GameObject s_col_popups;
	/// <summary>
	/// One particle effect shared as the collection effect of every prize and of the puzzle piece.
	/// </summary>
	private static GameObject s_col_effect;

	/// <summary>
	/// The steps run in a fixed order. The effect exists before any item uses it, the puzzles
	/// before the prize lines that lock on them, and the prize lines before the prizes screen that
	/// reads their CollectionSet components.
	/// </summary>
	private static void build_collections()
	{
		s_col_popups = obj("CollectionPopups", s_ui_manager.gameObject);
		s_col_effect = prefab("CollectedSparkle");
		add<ParticleSystem>(s_col_effect);
		build_reward_icons();
		build_puzzles();
		build_prize_lines();
		build_prizes_screen();
		build_puzzle_screens();

		// The UI manager's existing event pop-up rows are read, the two collection events are
		// added, and the whole array is written back, so rows set up elsewhere are kept.
		List<PopUpManager.EventPopUp> rows = new List<PopUpManager.EventPopUp>((PopUpManager.EventPopUp[])get(s_ui_manager, "m_event_pop_ups"));
		rows.Add(col_event_pop_up(PopUpManager.PopUpEvent.Prize_Line_Complete, "PrizeLineComplete", "PrizeLineButton"));
		rows.Add(col_event_pop_up(PopUpManager.PopUpEvent.Puzzle_Complete, "PuzzleComplete", "Button"));
		set(s_ui_manager, new { m_event_pop_ups = rows.ToArray() });
	}

	// An event pop-up prefab whose button child (named with "Button") the game hooks up when it shows
	// it.
	private static PopUpManager.EventPopUp col_event_pop_up(PopUpManager.PopUpEvent popup_event, string name, string button)
	{
		// The pop-up prefab gets a renderer and a child named by the button argument that carries
		// a UIActionBtn; the row ties it to its event.
		GameObject popup = prefab(name);
		add<MeshRenderer>(popup);
		add<UIActionBtn>(obj(button, popup));
		return new PopUpManager.EventPopUp { popup_event = popup_event, popup_prefab = popup };
	}

	// The icons the bonus manager shows for each kind of trade-in reward, with the amount as text.
	private static void build_reward_icons()
	{
		// One icon per reward type, from RewardIcon0 up to REWARD_SIZE - 1, so the array index
		// matches the RewardTypes value.
		SpriteBase[] icons = new SpriteBase[(int)BonusItemWithGenericReward.RewardTypes.REWARD_SIZE];
		for (int i = 0; i < icons.Length; i++)
		{
			GameObject icon = prefab("RewardIcon" + i);
			add<TextMesh>(obj("Amount", icon));
			icons[i] = add<PackedSprite>(icon);
		}
		set(manager<BonusManagerPaplinko>(), new { m_reward_type_icons = icons });
	}

	/// <summary>
	/// One reward tier per coin amount, each paying coins and spawning no item. For example,
	/// col_reward("PuzzleReward1", 200, 400) gives two tiers paying 200 and 400.
	/// </summary>
	private static BonusItemWithGenericReward col_reward(string name, params int[] coins)
	{
		object[] tiers = new object[coins.Length];
		for (int i = 0; i < coins.Length; i++)
			tiers[i] = new { m_currency_amount = coins[i], m_spawn_item_type = ItemBase.ItemType.ITEM_NONE };
		return add<BonusItemWithGenericReward>(prefab(name), new { m_name = name, m_reward_tiers = tiers });
	}

	// Story 1's three puzzles share the piece board; each one after the first is locked until the
	// one before it is finished. The first completion unlocks what waits on the puzzle, later ones
	// pay its reward.
	private static void build_puzzles()
	{
		// The board is shared by all three puzzles, with its pieces as children under the puzzle
		// manager.
		PuzzleManager puzzle_manager = manager<PuzzleManager>();
		GameObject board = obj("PuzzleBoard", puzzle_manager.gameObject);
		for (int i = 0; i < PUZZLE_PIECES; i++)
			add<MeshRenderer>(obj("Piece" + i.ToString("00"), board));

		// Puzzles are built in order, so puzzle i can lock on s_puzzle_prefabs[i - 1], which is
		// already set. Puzzle i pays 100*(i+1) then 200*(i+1): "Puzzle 1-2" pays 200, then 400.
		// Only the last one is flagged final in the story.
		s_puzzle_prefabs = new Puzzle[3];
		for (int i = 0; i < s_puzzle_prefabs.Length; i++)
		{
			s_puzzle_prefabs[i] = add<Puzzle>(prefab("Puzzle" + i), new
			{
				m_puzzle_id = i,
				m_puzzle_name = "Puzzle 1-" + (i + 1),
				m_story_number = 1,
				m_puzzle_completion_bonus = col_reward("PuzzleReward" + i, 100 * (i + 1), 200 * (i + 1)),
				m_puzzle_to_check_for_lock = i > 0 ? s_puzzle_prefabs[i - 1] : null,
				m_puzzle_scene_number_text = "Scene " + (i + 1),
				m_final_puzzle_in_story = i == s_puzzle_prefabs.Length - 1,
			});
		}
		set(puzzle_manager, new { m_puzzle_parent = board, m_puzzles = s_puzzle_prefabs });

		// A single puzzle piece item with a limit of 1 and an identifier of 0 is the spawner's
		// only puzzle piece.
		GameObject piece_item = prefab("PuzzlePiece");
		add<MeshRenderer>(piece_item);
		ItemPaplinko piece = add<ItemPaplinko>(piece_item, new
		{
			m_item_type = ItemBase.ItemType.ITEM_PUZZLE,
			m_item_identifier = 0,
			m_limit = 1,
			m_collection_effect = s_col_effect,
			m_delayed_collection_effect = (GameObject)null,
		});
		set(manager<SpawnerPaplinko>(), new { m_puzzle_pieces = new ItemBase[] { piece } });
		set(manager<GamePaplinko>(), new { m_time_between_puzzle_spawns = 60f, m_puzzle_spawn_chance = 50, m_spawns_before_puzzle_piece = 1 });
	}

	// Prize lines of one prize per rarity; the second is locked until story 1's puzzles are done, the
	// Amazon line stays locked and out of the spawner's prizes unless the store adds it.
	private static void build_prize_lines()
	{
		// Three trade-in rank tiers, and an equal 25 chance for each of the four rarities.
		CollectionSetManager collection_set_manager = manager<CollectionSetManager>();
		set(collection_set_manager, new { m_rank_trade_in_tiers = new[] { 1, 2, 3 }, m_chance_to_spawn_prizes = new[] { 25, 25, 25, 25 }, m_prize_weight_factor = 100f });
		List<ItemBase> items = new List<ItemBase>();
		for (int set_id = 0; set_id < PRIZE_LINES.Length; set_id++)
		{
			GameObject line = obj(PRIZE_LINES[set_id], collection_set_manager.gameObject);
			// One prize per rarity in each line. Set 1 with rarity 3 gives "FossilsVeryRare", with
			// collection identifier 1 and item identifier 3.
			for (int rarity = 0; rarity < 4; rarity++)
			{
				string name = PRIZE_LINES[set_id] + RARITY_NAMES[rarity];
				// Each prize is both a spawnable item prefab and a Prize child of its line that
				// points at that item.
				GameObject prize = prefab(name);
				add<MeshRenderer>(prize);
				ItemPaplinko item = add<ItemPaplinko>(prize, new
				{
					m_item_type = ItemBase.ItemType.ITEM_PRIZE,
					m_collection_identifier = set_id,
					m_item_identifier = rarity,
					m_collection_effect = s_col_effect,
					m_delayed_collection_effect = (GameObject)null,
				});
				// The Amazon line's items are left out here, so m_prizes_normal ends with eight
				// items: four Gems and four Fossils.
				if (set_id != AMAZON_LINE)
					items.Add(item);
				comp<Prize>("Prize" + rarity, line, new { m_rarity = (CollectionSetManager.RarityTypes)rarity, m_name = name, m_item_base = item });
			}
			add<CollectionSet>(line, new
			{
				m_name = PRIZE_LINES[set_id],
				m_identifier = set_id,
				m_associated_bonus = col_reward(PRIZE_LINES[set_id] + "Trade", 50, 100, 150),
				m_trade_in_rank_names = RANK_NAMES,
				m_puzzle_to_check_for_lock = set_id == 1 ? s_puzzle_prefabs[s_puzzle_prefabs.Length - 1] : null,
				m_locked_by_default = set_id > 0,
			});
		}
		set(manager<SpawnerPaplinko>(), new { m_prizes_normal = items.ToArray() });
	}

	private static TextMesh col_text(string name, GameObject parent)
	{
		return comp<TextMesh>(name, parent);
	}

	// A pop-up of the collections that waits hidden until the game shows it.
	private static T col_popup<T>(string name) where T : Component
	{
		// The pop-up is created hidden under s_col_popups.
		return add<T>(hidden(name, s_col_popups));
	}

	private static void build_prizes_screen()
	{
		GameObject prizes_panel = panel("PrizesPanel");

		// A template row for one prize line: four slots in rarity order, each with a Count text,
		// plus title, rank, level and a trade button. The text prefix "x" goes before the counts.
		GameObject line = prefab("PrizeLine");
		PrizesScreenComponent line_component = add<PrizesScreenComponent>(line);
		object[] slots = new object[4];
		for (int rarity = 0; rarity < slots.Length; rarity++)
		{
			UIButton prize_button = comp<UIButton>("Slot" + rarity, line);
			slots[rarity] = new { m_prize_rarity = (CollectionSetManager.RarityTypes)rarity, m_button_parent = prize_button, m_text_mesh = col_text("Count", prize_button.gameObject) };
		}
		UIButton trade_button = comp<UIButton>("TradeButton", line);
		set(line_component, new
		{
			m_prizeline_title_text_mesh = col_text("Title", line),
			m_prizeline_rank_text_mesh = col_text("Rank", line),
			m_prizeline_number_level_text_mesh = col_text("Level", obj("RankNumber", line)),
			m_prize_text_meshes = slots,
			m_reward_position = obj("Reward", line),
			m_trade_button_description = new { m_trade_button = trade_button, m_trade_text = col_text("Label", trade_button.gameObject) },
			m_text_mesh_prefix = "x",
		});

		// The single-prize trade-in screen sits on the prizes panel. Its confirm pop-up waits
		// hidden outside the panel: Yes calls trade_in, No calls hide_confirm, and TradeInButton
		// opens it through display_confirm.
		PrizeTradeInScreen prize_trade_in = comp<PrizeTradeInScreen>("PrizeTradeIn", prizes_panel);
		GameObject confirm = hidden("PrizeTradeInConfirm", s_col_popups);
		button("YesButton", confirm, prize_trade_in, "trade_in");
		button("NoButton", confirm, prize_trade_in, "hide_confirm");
		button("CloseButton", prize_trade_in.gameObject, prize_trade_in, "dismiss_screen");
		set(prize_trade_in, new
		{
			m_trade_in_button = button("TradeInButton", prize_trade_in.gameObject, prize_trade_in, "display_confirm"),
			m_prize_icon_location = obj("Icon", prize_trade_in.gameObject),
			m_number_text_mesh = col_text("Count", prize_trade_in.gameObject),
			m_confirmation_screen = confirm,
		});

		// The whole-line trade-in screen has one icon spot per prize of a line, four in all, and a
		// Reward spot for what the trade pays.
		PrizelineTradeInScreen prizeline_trade_in = comp<PrizelineTradeInScreen>("PrizelineTradeIn", prizes_panel);
		UIButton line_trade_button = button("TradeInButton", prizeline_trade_in.gameObject, prizeline_trade_in, "trade_in");
		col_text("Label", line_trade_button.gameObject);
		button("CloseButton", prizeline_trade_in.gameObject, prizeline_trade_in, "dismiss_screen");
		GameObject[] icon_locations = new GameObject[4];
		for (int i = 0; i < icon_locations.Length; i++)
			icon_locations[i] = obj("Icon" + i, prizeline_trade_in.gameObject);
		set(prizeline_trade_in, new
		{
			m_trade_in_button = line_trade_button,
			m_prize_icon_locations = icon_locations,
			m_trade_in_icon_location = obj("Reward", prizeline_trade_in.gameObject),
		});

		// Shown when a locked line is opened; its Scene text and parent are set for the puzzle
		// scene the line waits on.
		PrizeLineTradeInLockedScreen locked = col_popup<PrizeLineTradeInLockedScreen>("PrizelineLockedPopup");
		button("CloseButton", locked.gameObject, locked, "dismiss_screen");
		set(locked, new { m_scene_parent = obj("Scene", locked.gameObject), m_scene_text = col_text("SceneText", locked.gameObject) });

		GameObject page = prefab("PrizesPage");
		add<UIListItemContainer>(page);
		// The lines come back in creation order (Gems, Fossils, Shells), which the AMAZON_LINE
		// split below relies on.
		CollectionSet[] lines = manager<CollectionSetManager>().GetComponentsInChildren<CollectionSet>();
		PrizesScreen prizes_screen = add<PrizesScreen>(prizes_panel, new
		{
			m_page_prefab = page.GetComponent<UIListItemContainer>(),
			m_prize_component_prefab = line_component,
			m_prize_screen_scroll_list = comp<UIScrollList>("PrizesList", prizes_panel),
			m_collection_sets = lines.Take(AMAZON_LINE).ToArray(),
			m_amazon_collection_sets = new[] { lines[AMAZON_LINE] },
			m_prize_trade_in_screen = prize_trade_in,
			m_prizeline_trade_in_screen = prizeline_trade_in,
			m_prizeline_trade_in_locked_screen = locked,
		});
		// Closing the prizes panel returns to MainPanel.
		comp<UIBtnChangePanel>("CloseButton", prizes_panel, new { panel = "MainPanel" });

		set(s_ui_manager, new { m_prizes_screen = prizes_screen });
	}

	private static void build_puzzle_screens()
	{
		// The puzzle view and the puzzle menu are separate panels; PuzzleUIManager sits on the
		// puzzle panel and is handed the menu screen below.
		GameObject puzzle_panel = panel("PuzzlePanel");
		GameObject menu_panel = panel("PuzzleMenuPanel");
		PuzzleUIManager puzzle_ui = add<PuzzleUIManager>(puzzle_panel);

		// The reset pop-up confirms with reset_display_puzzle. The complete pop-up uses the same
		// PuzzleResetPopup type with different actions: ReplayButton calls reset_current_puzzle
		// and NextButton calls set_previous_selected_puzzle.
		PuzzleResetPopup reset_popup = col_popup<PuzzleResetPopup>("PuzzleResetPopup");
		button("YesButton", reset_popup.gameObject, reset_popup, "reset_display_puzzle");
		button("NoButton", reset_popup.gameObject, reset_popup, "dismiss_popup");
		PuzzleResetPopup complete_popup = col_popup<PuzzleResetPopup>("PuzzleCompletePopup");
		button("ReplayButton", complete_popup.gameObject, complete_popup, "reset_current_puzzle");
		button("NextButton", complete_popup.gameObject, complete_popup, "set_previous_selected_puzzle");
		PuzzleRewardPopup reward_popup = col_popup<PuzzleRewardPopup>("PuzzleRewardPopup");
		button("CloseButton", reward_popup.gameObject, reward_popup, "dismiss_popup");
		set(reward_popup, new
		{
			m_description_text = col_text("Description", reward_popup.gameObject),
			m_progress_text = col_text("Progress", reward_popup.gameObject),
			m_reward_icon = comp<PackedSprite>("Icon", reward_popup.gameObject),
		});

		GameObject story = prefab("Story");
		PuzzleMenuUIComponent story_component = add<PuzzleMenuUIComponent>(story);
		// One view per puzzle of the story, three to match the three puzzles, numbered from 1 in
		// child names: Puzzle1, Progress1, Percent1 and so on.
		object[] views = new object[3];
		for (int i = 0; i < views.Length; i++)
		{
			views[i] = new
			{
				puzzle_button = comp<UIButton>("Puzzle" + (i + 1), story),
				progress_circle = comp<CircleMesh>("Progress" + (i + 1), story),
				progress_text = col_text("Percent" + (i + 1), story),
			};
		}
		set(story_component, new
		{
			m_view_button = button("ViewButton", story, story_component, "view_current_puzzle"),
			m_button_text = col_text("Label", story),
			m_puzzle_views = views,
		});
		GameObject page = prefab("PuzzleMenuPage");
		PuzzleMenuScreen menu_screen = add<PuzzleMenuScreen>(menu_panel, new
		{
			m_page_prefab = add<UIListItemContainer>(page),
			m_menu_component_prefab = story_component,
			m_puzzle_menu_scroll_list = comp<UIScrollList>("StoryList", menu_panel),
		});
		// The menu's close button calls the puzzle UI manager rather than the menu screen.
		button("CloseButton", menu_panel, puzzle_ui, "close_puzzle_menu");

		UIProgressBar progress_bar = comp<UIProgressBar>("ProgressBar", puzzle_panel);
		col_text("Percent", progress_bar.gameObject);
		// The view button shows (and takes taps) once the shown puzzle is finished.
		UIButton view_button = comp<UIButton>("ViewButton", puzzle_panel);
		view_button.renderer.enabled = false;
		set(puzzle_ui, new
		{
			m_selected_button = comp<UIButton>("SelectButton", puzzle_panel),
			m_view_button = view_button,
			m_background_button = comp<UIButton>("Background", puzzle_panel),
			m_progress_bar = progress_bar,
			m_reset_puzzle_button = button("ResetButton", puzzle_panel, puzzle_ui, "show_puzzle_reset_popup"),
			m_puzzle_reset_popup = reset_popup,
			m_puzzle_complete_popup = complete_popup,
			m_puzzle_reward_popup = reward_popup,
			m_puzzle_menu_screen = menu_screen,
		});
		// These buttons are made after the set call and are not stored as fields; only their
		// target methods tie them to the puzzle UI manager.
		button("RewardButton", puzzle_panel, puzzle_ui, "show_puzzle_reward_popup");
		button("MenuButton", puzzle_panel, puzzle_ui, "open_puzzle_menu");
		button("CloseButton", puzzle_panel, puzzle_ui, "close_puzzle");

		set(manager<PuzzleManager>(), new { m_puzzle_ui_manager = puzzle_ui });
		set(s_ui_manager, new
		{
			m_puzzle_ui_manager = puzzle_ui,
			m_puzzle_menu_screen = menu_screen,
		});
	}

	// The `state` line's collections part: each prize line's counts by rarity with its rank and
	// trade-in level (or that it is locked), the current and shown puzzles with their progress, and
	// the collections' screens that are up.
	public static string collections_state()
	{
		// Gives "collections: none" when either manager is missing or no sets are loaded yet.
		CollectionSetManager sets = CollectionSetManager.get_instance();
		PuzzleManager puzzles = PuzzleManager.get_instance();
		if (!sets || !puzzles || sets.get_collection_sets() == null)
			return "collections: none";
		List<string> parts = new List<string>();
		foreach (CollectionSet line in sets.get_collection_sets())
		{
			List<string> counts = new List<string>();
			foreach (Prize prize in line.get_prizes())
				counts.Add(prize.get_num_collected().ToString());
			// Counts follow the line's prize order and are joined by "/". " locked" is added only
			// for a locked line; the rank name comes from the line's own trade-in rank level.
			parts.Add(string.Format("{0}={1}{2} rank={3} level={4}", line.get_display_name(), string.Join("/", counts.ToArray()),
				line.is_collection_locked() ? " locked" : "", line.get_rank_name(line.get_trade_in_rank_level()), line.current_trade_in_level()));
		}
		Puzzle current = puzzles.get_current_puzzle();
		// The completion ratio prints as a whole percent: 0.35 gives "35%". "done" counts
		// completions, and " viewing" is added when the shown puzzle is being viewed.
		parts.Add(string.Format(CultureInfo.InvariantCulture, "puzzle={0} {1:0%} done={2} shown={3}{4}", current.get_name(),
			current.get_completion_ratio(), current.get_times_completed_puzzle(), puzzles.get_display_puzzle_name(),
			puzzles.is_viewing_display_puzzle() ? " viewing" : ""));
		List<string> up = new List<string>();
		foreach (GameObject g in EngineHost.SceneObjects)
		{
			// These screens are collected by component or name in scene order. The confirm pop-up
			// has no component of its own to look for, so it is matched by name.
			if (g.activeInHierarchy && (g.GetComponent<PrizeTradeInScreen>() || g.GetComponent<PrizelineTradeInScreen>() || g.GetComponent<PrizeLineTradeInLockedScreen>()
				|| g.GetComponent<PuzzleResetPopup>() || g.GetComponent<PuzzleRewardPopup>() || g.name == "PrizeTradeInConfirm"))
				up.Add(g.name);
		}
		return "collections: " + string.Join(", ", parts.ToArray()) + (up.Count > 0 ? " up=" + string.Join(",", up.ToArray()) : "");
	}
}
