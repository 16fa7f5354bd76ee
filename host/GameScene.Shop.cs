// The game scene's shop, effects, in-app purchases, free balls, ads: the shop screen on the shop
// panel with its tabs (balls, ball characters, backboards, powers, in-app store), its items and
// pop-ups, the extra balls and backboards the shop sells, the power-up of the effects tab, the
// product prices, the in-house ad banner and the "more games" button.
using System.Linq;
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_shop()
	{
		GameObject ui = s_ui_manager.gameObject;
		GameObject shop_panel = panel("ShopPanel");
		add<UIBtnChangePanel>(obj("Shop", panel("MainPanel")), new { panelManager = s_ui_manager, panel = "ShopPanel" });
		add<UIBtnChangePanel>(obj("ShopBackButton", shop_panel), new { panelManager = s_ui_manager, panel = "MainPanel" });

		// The tabs, with the in-app store whose products the purchase manager reads at the start;
		// the shop hides them when it builds itself.
		GameObject tabs = obj("ShopTabs", shop_panel);
		string[] sub_panels = { "Ball_Panel", "Characters_Panel", "Backboards_Panel", "Effects_Panel", "IAP_Panel" };
		string[] tab_names = { "Tab_01Balls", "Tab_02Characters", "Tab_03Backboards", "Tab_07Effects", "Tab_08IAP" };
		GameObject[] pages = new GameObject[sub_panels.Length];
		for (int i = 0; i < pages.Length; i++)
			pages[i] = add<UIPanel>(obj(sub_panels[i], tabs)).gameObject;
		UIPanelManager tab_manager = add<UIPanelManager>(tabs, new { initialPanel = pages[0].GetComponent<UIPanel>() });
		UIBtnChangePanel[] tab_buttons = new UIBtnChangePanel[pages.Length];
		for (int i = 0; i < pages.Length; i++)
			tab_buttons[i] = add<UIBtnChangePanel>(obj(tab_names[i], shop_panel), new { panelManager = tab_manager, panel = sub_panels[i] });

		// Balls for coins, and the free balls of the offer wall.
		ShopItemWithDelegate balls10 = shop_item<ShopItemWithDelegate>(obj("PaplinkoBalls10", pages[0]), new { m_product_name = "10 Paplinko Balls", m_currency_cost = 20 });
		ShopItemWithDelegate balls50 = shop_item<ShopItemWithDelegate>(obj("PaplinkoBalls50", pages[0]), new { m_product_name = "50 Paplinko Balls", m_currency_cost = 80 });
		GameObject free = obj("FREEConsumables", pages[0]);
		add<UIButton>(free, new { scriptWithMethodToInvoke = add<FreeConsumablesButton>(free), methodToInvoke = "show_free_consumables" });

		// Ball characters: the default ball, one for coins, one locked by level, one by a puzzle; and
		// one for coins that the Amazon build adds.
		int balls = add_balls("RedBall", "GoldBall", "PuzzleBall", "SilverBall");
		Puzzle[] puzzles = (Puzzle[])get(manager<PuzzleManager>(), "m_puzzles");
		shop_tab(pages[1], "CharacterList",
			unlockable<ShopItemUnlockable>("DefaultBall", UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 0, 0, new { m_product_name = "Classic Ball" }, true),
			unlockable<ShopItemUnlockable>("RedBall", UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 1, balls, new { m_product_name = "Red Ball", m_currency_cost = 20 }),
			unlockable<ShopItemUnlockable>("GoldBall", UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 2, balls + 1, new { m_product_name = "Gold Ball", m_currency_cost = 100, m_level_item_unlocks = 3 }),
			unlockable<ShopItemPuzzleLock>("PuzzleBall", UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 3, balls + 2, new { m_product_name = "Puzzle Ball", m_currency_cost = 50, m_puzzle_to_check_for_lock = puzzles[0] }));
		set(pages[1].GetComponent<ShopScreenPanel>(), new
		{
			m_amazon_shop_panel_items = new[] { unlockable<ShopItemUnlockable>("SilverBall", UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 4, balls + 3, new { m_product_name = "Silver Ball", m_currency_cost = 20 }) },
		});

		// Backboards: none (the default), one for coins, one locked by a prize line, one for bucks,
		// one locked by level.
		GameObject[] boards = { prefab("NightBackboard"), prefab("PrizeBackboard"), prefab("BucksBackboard"), prefab("StarBackboard") };
		set(manager<BackgroundManager>(), new
		{
			m_backgrounds = boards.Select(board => new { background_prefabs = new[] { board } }).ToArray(),
		});
		CollectionSet prize_line = manager<CollectionSetManager>().GetComponentInChildren<CollectionSet>();
		shop_tab(pages[2], "BackboardList",
			unlockable<ShopItemUnlockable>("NoBackboard", UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 0, -1, new { m_product_name = "Plain Backboard" }, true),
			unlockable<ShopItemUnlockable>("NightBackboard", UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 1, 0, new { m_product_name = "Night Backboard", m_currency_cost = 10 }),
			unlockable<ShopItemCollectionSet>("PrizeBackboard", UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 2, 1, new { m_product_name = "Prize Backboard", m_currency_cost = 30, m_collection_set_to_check_trade_in_level_of = prize_line }),
			unlockable<ShopItemUnlockable>("BucksBackboard", UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 3, 2, new { m_product_name = "Bucks Backboard", m_currency_cost = 5, m_currency_type = ShopItemBase.CurrencyType.PREMIUM_CURRENCY }),
			unlockable<ShopItemUnlockable>("StarBackboard", UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 4, 3, new { m_product_name = "Star Backboard", m_currency_cost = 50, m_level_item_unlocks = 4 }));

		// The power-up bought with bucks: a live bonus of the bonus manager, so the effects tab
		// shows its own cooldown.
		GameObject power = obj("PrizeNextPower", manager<BonusManagerPaplinko>().gameObject);
		add<PackedSprite>(power);
		BonusItem prize_next = add<BonusItemSpawnItemNext>(power, new { m_name = "Prize Next", m_premium_cost = 5, m_cooldown_time = 30f });
		GameObject effect_button = prefab("EffectButton");
		add<EffectsScreen>(pages[3], new
		{
			m_page_prefab = add<UIListItemContainer>(prefab("EffectPage")),
			m_effect_button_prefab = add<EffectButton>(effect_button, new { m_button = add<UIButton>(obj("EffectBuyButton", effect_button)) }),
			m_coming_soon_prefab = prefab("EffectComingSoon"),
			m_scroll_list = add<UIScrollList>(obj("EffectList", pages[3])),
			m_effects = new[] { prize_next },
		});

		// The in-app store; prices are what PurchaseManager logs as spent.
		string[] skus = { "coins_500", "bucks_10", "balls_50", "remove_ads" };
		ShopItemIAP.IAP_purchase_type[] kinds = { ShopItemIAP.IAP_purchase_type.IAP_CURRENCY, ShopItemIAP.IAP_purchase_type.IAP_PREMIUM_CURRENCY, ShopItemIAP.IAP_purchase_type.IAP_CONSUMABLE, ShopItemIAP.IAP_purchase_type.IAP_REMOVE_ADS };
		int[] amounts = { 500, 10, 50, 0 };
		float[] costs = { 0.99f, 1.99f, 2.99f, 1.99f };
		ShopItemIAP[] iap_items = new ShopItemIAP[skus.Length];
		object[] prices = new object[skus.Length];
		for (int i = 0; i < skus.Length; i++)
		{
			iap_items[i] = shop_item<ShopItemIAP>(obj("IAP_" + skus[i], pages[4]), new { m_product_name = skus[i], m_google_play_id_string = skus[i], m_amazon_iap_id_string = skus[i], m_iap_purchase_type = kinds[i], m_number_of_items_gained = amounts[i] });
			prices[i] = new { product_id = skus[i], price = costs[i] };
		}
		set(manager<PurchaseManager>(), new { m_product_prices = prices });

		// The shop's pop-ups sit outside the shop panel, over whatever it shows.
		GameObject popups = obj("ShopPopUps", ui);
		ShopScreen shop = add<ShopScreen>(shop_panel);
		GameObject confirm = obj("ConfirmPurchasePopUp", popups);
		ShopScreenPopUpConfirmPurchase confirm_popup = add<ShopScreenPopUpConfirmPurchase>(confirm, new { m_icon_location = obj("IconLocation", confirm) });
		GameObject success = obj("PurchaseSuccessfulPopUp", popups);
		GameObject cannot_afford = obj("CannotAffordPopUp", popups);
		GameObject locked = obj("ItemLockedPopUp", popups);
		GameObject puzzle_locked = obj("PuzzleLockedPopUp", popups);
		set(shop, new
		{
			m_shop_button_hookups = add<ShopButtonHookups>(shop_panel, new { m_buy_consumable_buttons = new object[] { new { m_value = 10, m_shop_item = balls10 }, new { m_value = 50, m_shop_item = balls50 } } }),
			m_shop_panels = new[] { pages[1].GetComponent<ShopScreenPanel>(), pages[2].GetComponent<ShopScreenPanel>() },
			m_shop_panel_names = new[] { "Paplinko Balls", "Ball Characters", "Backboards", "Powers", "In App Store" },
			m_shop_tab_buttons = tab_buttons,
			m_confirm_purchase_item_screen = confirm_popup,
			m_cannot_afford_item_screen = add<ShopScreenPopUpCannotAfford>(cannot_afford),
			m_item_locked_screen = add<ShopScreenPopUpItemLocked>(locked, new
			{
				m_level_locked_strings = new { m_title = "Locked", m_upper_description = "Reach level", m_lower_description = "to unlock this item" },
				m_prizeline_locked_strings = new { m_title = "Locked", m_upper_description = "Trade in the prize line", m_lower_description = "to unlock this item" },
				m_paplinko_bucks_locked_strings = new { m_title = "Not enough bucks", m_upper_description = "You need more Paplinko Bucks", m_lower_description = "to buy this power" },
				m_power_locked_strings = new { m_title = "Power in use", m_upper_description = "Wait for this power", m_lower_description = "to be ready again" },
			}),
			m_puzzle_lock_screen = add<PrizeLineTradeInLockedScreen>(puzzle_locked, new { m_scene_parent = obj("SceneIcon", puzzle_locked) }),
			m_purchase_successful_screen = add<ShopScreenPopUpPurchaseSuccessful>(success, new { m_icon_location = obj("IconLocation", success) }),
			m_remove_ads_item = iap_items[3],
		});
		set(s_ui_manager, new { m_shop_screen = shop, m_effects_screen = pages[3].GetComponent<EffectsScreen>() });
		// The "oh no" pop-up's buy button opens the shop on its balls or in-app store tab.
		set((RespawnPopupScreen)get(s_ui_manager, "m_respawn_screen"), new { m_shop_screen = shop, m_cheapest_buy_grabs_button = balls10 });
		button("ConfirmPurchaseButton", confirm, confirm_popup, "confirm_purchase_item");
		button("CancelPurchaseButton", confirm, confirm_popup, "cancel_purchase_item");
		button("CannotAffordOkButton", cannot_afford, cannot_afford.GetComponent<ShopScreenPopUpCannotAfford>(), "dismiss_screen");
		button("CannotAffordBuyButton", cannot_afford, shop, "switch_to_iap_panel");
		button("ItemLockedOkButton", locked, locked.GetComponent<ShopScreenPopUpItemLocked>(), "dismiss_screen");
		button("PuzzleLockedOkButton", puzzle_locked, puzzle_locked.GetComponent<PrizeLineTradeInLockedScreen>(), "dismiss_screen");

		build_ads(ui);
	}

	// The banner: AdMob's, and the in-house banner (ads that take turns) until an AdMob ad loads;
	// shown on the main panel of the tall screens (none on the squarer ones, where the board fills
	// the screen), hidden on the other panels. And the "more games" button.
	private static void build_ads(GameObject ui)
	{
		GameObject banner = obj("InHouseBanner", ui);
		InternalAdSystem in_house = add<InternalAdSystem>(banner, new { m_ad_cycle_time = 30f });
		foreach (string game in new[] { "InHouseAd_PegQuest", "InHouseAd_BubbleBay" })
		{
			GameObject ad = obj(game, banner);
			add<ForceDeactivate>(ad);
			add<UIButton>(ad, new { scriptWithMethodToInvoke = in_house, methodToInvoke = "internal_ad_event" });
		}
		banner.active = false;
		set(manager<PluginManager>().GetComponent<AdMob>(), new { m_in_house_banner = banner });

		set(s_ui_manager, new
		{
			m_main_panel_ad_aspect_ratios = new[] { AspectRatio.AR_480_800, AspectRatio.AR_9_16, AspectRatio.AR_600_1024 },
			m_panels_to_hide_ads = new[]
			{
				GameUIManager.PanelChange.PANEL_SHOP, GameUIManager.PanelChange.PANEL_PRIZE, GameUIManager.PanelChange.PANEL_PUZZLE,
				GameUIManager.PanelChange.PANEL_PUZZLE_MENU, GameUIManager.PanelChange.PANEL_HELP, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS,
				GameUIManager.PanelChange.PANEL_SOCIAL, GameUIManager.PanelChange.PANEL_OPTIONS,
			},
			m_top_menu_more_games_button = button("ContextButtonMoreGames", panel("MainPanel"), manager<PluginManager>(), "show_more_games"),
		});
	}

	// A shop item: the item script and the button it takes its taps from.
	private static T shop_item<T>(GameObject g, object values) where T : ShopItemBase
	{
		add<UIButton>(g);
		return add<T>(g, values);
	}

	// A tab that builds its pages of unlockable items from prefabs (two a page).
	private static void shop_tab(GameObject page, string list, params object[] items)
	{
		add<ShopScreenPanel>(page, new
		{
			m_page_prefab = add<UIListItemContainer>(prefab("ShopPage")),
			m_shop_component_prefab = add<ShopScreenComponent>(prefab("ShopSlot")),
			m_coming_soon_prefab = add<ShopScreenComponent>(prefab("ShopComingSoon")),
			m_shop_screen_scroll_list = add<UIScrollList>(obj(list, page)),
			m_shop_panel_items = items,
		});
	}

	// An unlockable item's prefabs: "Buy<name>" to buy it (with the icon its pop-ups show, named as
	// the metrics manager reads its kind: "<name>BallIcon" or "<name>BackgroundIcon") and
	// "Equip<name>" to equip it once owned.
	// `id` is its bit in the saved unlocks, `index` the ball or backboard it equips.
	private static object unlockable<T>(string name, UnlockedShopItem.UnlockTypes type, int id, int index, object values, bool is_default = false) where T : ShopItemUnlockable
	{
		T item = shop_item<T>(prefab("Buy" + name), values);
		string icon = type == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND ? "BackgroundIcon" : "BallIcon";
		set(item, new { m_icon_prefab = add<PackedSprite>(prefab(name + icon)).gameObject });
		UnlockedShopItemPaplinko equip = add<UnlockedShopItemPaplinko>(prefab("Equip" + name), new
		{
			m_shop_item_id = id,
			m_unlock_index = index,
			m_unlock_type = type,
			m_default_item_in_set = is_default,
			states = new[] { "False", "True" },
		});
		return new { shop_item_base = item, unlocked_shop_item = equip };
	}

	// Appends the shop's balls (and their HUD icons), made like the default ball, to PaplinkoManager's
	// list; returns the index of the first.
	private static int add_balls(params string[] names)
	{
		PaplinkoManager balls = manager<PaplinkoManager>();
		System.Collections.Generic.List<PaplinkoBallBase> prefabs = new System.Collections.Generic.List<PaplinkoBallBase>((PaplinkoBallBase[])get(balls, "m_paplinko_balls"));
		System.Collections.Generic.List<GameObject> icons = new System.Collections.Generic.List<GameObject>((GameObject[])get(balls, "m_ball_icon_prefabs"));
		int first = prefabs.Count;
		foreach (string name in names)
		{
			GameObject ball = prefab(name);
			ball.tag = "Ball";
			add<MeshRenderer>(ball);
			add<Rigidbody>(ball);
			Collider collider = add<Collider>(obj("BallCollider", ball));
			prefabs.Add(add<PaplinkoBallBase>(ball, new { m_ball_collider = collider }));
			icons.Add(prefab(name + "Icon"));
		}
		set(balls, new { m_paplinko_balls = prefabs.ToArray(), m_ball_icon_prefabs = icons.ToArray() });
		return first;
	}
}
