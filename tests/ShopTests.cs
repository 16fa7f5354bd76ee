// The shop and monetisation jobs, played through the host as a player would; purchases
// and offer-wall points that only a test may grant go through HostRun.Session.
using Xunit;

public class ShopTests
{
	private static string[] taps(params string[] controls)
	{
		return System.Array.ConvertAll(controls, c => "tap " + c);
	}

	// The ball counts of the state lines, in order.
	private static int[] Balls(string output)
	{
		return System.Array.ConvertAll(HostRun.Lines(output, "state: "), l => int.Parse(l.Split('=', '/')[1]));
	}

	// For each tap on a control whose name starts with `prefix`, in order: "x" if it was refused
	// (the control was not there to touch), "o" if it was taken.
	private static string Refusals(string output, string prefix)
	{
		string[] lines = output.Split('\n');
		string taps = "";
		for (int i = 0; i + 1 < lines.Length; i++)
		{
			if (lines[i].StartsWith("> tap " + prefix))
				taps += lines[i + 1].StartsWith("nothing to touch at ") ? "x" : "o";
		}
		return taps;
	}

	// The confirm pop-up charges the coins and unlocks the item; the unlock outlives a restart.
	[Fact]
	public void Buys_a_ball_character_with_coins_and_the_unlock_is_saved()
	{
		HostRun run = new HostRun();
		string bought = run.Play("tap Shop", "tap Tab_02Characters", "tap EquipRedBall(Clone)", "tap BuyRedBall(Clone)", "tap ConfirmPurchaseButton", "wait 1", "state");
		Assert.Contains("nothing to touch at EquipRedBall(Clone)", bought);
		Assert.Contains("Shop::BallCharacterPurchased {Item=Red Ball}", bought);
		Assert.Contains("coins=10 ", bought);

		string again = run.Play("tap Shop", "tap Tab_02Characters", "tap BuyRedBall(Clone)", "tap EquipRedBall(Clone)", "wait 1");
		Assert.Contains("nothing to touch at BuyRedBall(Clone)", again);
		Assert.Contains("Shop::BallCharacterEquipped {Character=Red Ball}", again);
	}

	// Level, puzzle and prize-line locks, too few coins and a cancelled purchase all leave the
	// coins alone, each with its own pop-up.
	[Fact]
	public void Locked_unaffordable_and_cancelled_items_are_not_bought()
	{
		string output = new HostRun().Play(
			"tap Shop", "tap PaplinkoBalls50", "tap CannotAffordOkButton",
			"tap Tab_02Characters", "tap BuyGoldBall(Clone)", "tap ItemLockedOkButton",
			"tap BuyPuzzleBall(Clone)", "tap PuzzleLockedOkButton",
			"tap Tab_03Backboards", "tap BuyPrizeBackboard(Clone)", "tap ItemLockedOkButton",
			"tap BuyNightBackboard(Clone)", "tap CancelPurchaseButton", "tap ConfirmPurchaseButton", "state");
		Assert.Equal("o", Refusals(output, "CannotAffordOkButton"));
		Assert.Equal("oo", Refusals(output, "ItemLockedOkButton"));
		Assert.Equal("o", Refusals(output, "PuzzleLockedOkButton"));
		Assert.Equal("o", Refusals(output, "CancelPurchaseButton"));
		Assert.Equal("x", Refusals(output, "ConfirmPurchaseButton"));
		Assert.Contains("coins=30 ", output);
	}

	// Balls bought with coins through the shop's button hookups.
	[Fact]
	public void Buys_balls_with_coins()
	{
		string output = new HostRun().Play("state", "tap Shop", "tap PaplinkoBalls10", "tap ConfirmPurchaseButton", "state");
		Assert.Equal(Balls(output)[0] + 10, Balls(output)[1]);
		Assert.Contains("coins=10 ", output);
	}

	// An owned ball or backboard is equipped by its button; the choice is saved.
	[Fact]
	public void Equips_owned_balls_and_backboards_and_keeps_the_choice()
	{
		HostRun run = new HostRun();
		string output = run.Play("tap Shop", "tap Tab_02Characters", "tap BuyRedBall(Clone)", "tap ConfirmPurchaseButton", "state",
			"tap EquipDefaultBall(Clone)", "state", "tap EquipRedBall(Clone)",
			"tap Tab_03Backboards", "tap BuyNightBackboard(Clone)", "tap ConfirmPurchaseButton", "state",
			"tap EquipNoBackboard(Clone)", "state", "tap EquipNightBackboard(Clone)");
		Assert.Matches(@"ball=RedBall backboard=-1[\s\S]*ball=(?!RedBall)\S+ backboard=-1[\s\S]*ball=RedBall backboard=0[\s\S]*ball=RedBall backboard=-1", output);

		Assert.Contains("ball=RedBall backboard=0", run.Play("state"));
	}

	// A power-up costs bucks and starts its cooldown, which runs in game time (not in the shop);
	// a cooling or unaffordable power shows the locked pop-up instead.
	[Fact]
	public void Buys_a_power_up_with_bucks_and_waits_out_its_cooldown()
	{
		string output = new HostRun().Session(s =>
		{
			s.Type("tap Shop", "tap Tab_07Effects", "tap EffectBuyButton", "tap ItemLockedOkButton", "tap Tab_08IAP");
			s.Invoke("IABAndroid", "TestApprovePurchases", "bucks_10");
			s.Type("tap IAP_bucks_10", "wait 1", "tap Tab_07Effects", "tap EffectBuyButton", "wait 1", "state");
			s.Type("tap EffectBuyButton", "tap ItemLockedOkButton", "wait 31", "state");
			s.Type("tap ShopBackButton", "wait 31", "tap Shop", "tap Tab_07Effects", "tap EffectBuyButton", "state");
		});
		Assert.Equal("oo", Refusals(output, "ItemLockedOkButton"));
		Assert.Matches(@"Shop::PowerPurchased \{Power=Prize Next\}[\s\S]*bucks=5 [\s\S]*bucks=5 [\s\S]*bucks=0 ", output);
	}

	// Billing answers unpaid and the shop takes the next tap again; its can't-afford pop-up
	// leads to the in-app store.
	[Fact]
	public void An_in_app_purchase_is_refused_by_billing()
	{
		string output = new HostRun().Play("tap Shop", "tap Tab_03Backboards", "tap BuyBucksBackboard(Clone)", "tap CannotAffordBuyButton",
			"tap IAP_bucks_10", "wait 1", "tap IAP_bucks_10", "state");
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, @"\[IAB\] purchaseProduct bucks_10: failed, not paid\n\[Log\] Purchase Failed").Count);
		Assert.Contains("bucks=0 ", output);
	}

	// Offline, the in-app store and the free balls show the no-internet notice instead of asking
	// billing or the offer wall; its OK button or the back key closes it, and the next check shows
	// it again.
	[Fact]
	public void Offline_the_store_and_free_balls_show_the_no_internet_notice()
	{
		HostRun run = new HostRun();
		run.Env["GAME_OFFLINE"] = "1";
		string output = run.Play(HostRun.FirstRun("tap Shop", "tap Tab_08IAP", "tap IAP_bucks_10", "state", "tap NoInternetOk", "state",
			"tap Tab_01Balls", "tap FREEConsumables", "state", "back", "state", "tap FREEConsumables", "state"));
		string[] states = HostRun.Lines(output, "state: ");
		foreach (int i in new[] { 0, 2, 4 })
			Assert.EndsWith("showing=NoInternetPopup", states[i].Trim());
		Assert.DoesNotContain("showing", states[1] + states[3]);
		Assert.DoesNotContain("purchaseProduct", output);
		Assert.DoesNotContain("showOffers", output);
	}

	// Each approved purchase grants its reward once and is logged as spent.
	[Fact]
	public void Approved_purchases_grant_coins_bucks_and_balls()
	{
		string output = new HostRun().Session(s =>
		{
			s.Type("state", "tap Shop", "tap Tab_08IAP");
			foreach (string sku in new[] { "coins_500", "bucks_10", "balls_50" })
			{
				s.Invoke("IABAndroid", "TestApprovePurchases", sku);
				s.Type("tap IAP_" + sku, "wait 1");
			}
			s.Type("tap IAP_bucks_10", "wait 1", "state");
		});
		Assert.Equal(Balls(output)[0] + 50, Balls(output)[1]);
		Assert.Contains("coins=530 bucks=10 ", output);
		Assert.Contains("Monetize::IAPCompleted {Item=balls_50, TotalSpentRange=[5-10)}", output);
		Assert.Contains("purchaseProduct bucks_10: failed, not paid", output);
	}

	// Removing ads keeps the banner away, in this session and after a restart.
	[Fact]
	public void Remove_ads_keeps_the_banner_away_for_good()
	{
		string[] banner = taps("InHouseAd_PegQuest", "InHouseAd_BubbleBay");
		HostRun run = new HostRun();
		string output = run.Session(s =>
		{
			s.Type("tap Shop", "tap Tab_08IAP");
			s.Invoke("IABAndroid", "TestApprovePurchases", "remove_ads");
			s.Type("tap IAP_remove_ads", "wait 1", "tap ShopBackButton", "wait 1");
			s.Type(banner);
			s.Type("wait 31");
			s.Type(banner);
		});
		Assert.Contains("Purchase Succeeded:remove_ads", output);
		Assert.Equal("xxxx", Refusals(output, "InHouseAd"));

		string again = run.Play("tap Shop", "tap Tab_08IAP", "tap IAP_remove_ads", "tap ShopBackButton", "wait 1", banner[0], banner[1]);
		Assert.DoesNotContain("createBanner", again);
		Assert.DoesNotContain("purchaseProduct", again);
		Assert.Equal("xx", Refusals(again, "InHouseAd"));
	}

	// The offer wall opens from the shop; its points become balls when the game comes back,
	// and zero points grant nothing.
	[Fact]
	public void Offer_wall_points_become_free_balls()
	{
		string output = new HostRun().Session(s =>
		{
			s.Type("tap Shop", "state", "tap FREEConsumables", "pause", "resume", "wait 1", "state");
			s.Invoke("TapjoyAndroid", "TestGrantPoints", 5);
			s.Type("tap FREEConsumables", "pause", "resume", "wait 1", "state");
		});
		Assert.Contains("[Tapjoy] showOffers", output);
		int[] balls = Balls(output);
		Assert.Equal(balls[0], balls[1]);
		Assert.Equal(balls[0] + 5, balls[2]);
	}

	// The banner is shown on the main panel (AdMob has no fill, so the in-house banner, whose
	// ads take turns) and hidden on the others; "more games" asks PlayHaven.
	[Fact]
	public void Banner_follows_the_panels_and_the_in_house_ads_take_turns()
	{
		string[] banner = taps("InHouseAd_PegQuest", "InHouseAd_BubbleBay");
		HostRun run = new HostRun();
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string> { "tap Shop", "tap ShopBackButton", "wait 1" };
		lines.AddRange(banner);
		lines.Add("wait 31");
		lines.AddRange(banner);
		lines.Add("tap Shop");
		lines.AddRange(banner);
		lines.AddRange(new[] { "tap ShopBackButton", "tap ContextButtonMoreGames", "wait 1" });
		string output = run.Play(lines.ToArray());
		Assert.Contains("[AdMob] createBanner smartBanner: no fill", output);
		Assert.Matches(@"InternalAds \{GameName=(\w+)\}[\s\S]*InternalAds \{GameName=(?!\1)\w+\}", output);
		Assert.Matches("^(ox|xo)(ox|xo)xx$", Refusals(output, "InHouseAd"));
		Assert.Contains("[PlayHaven] ContentRequest more_games", output);
	}
}
