// Core play, driven through the host as a player would: taps on the drop area, a
// ball's contacts with pegs and walls, its fall into a bucket, and time.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PlayTests
{
	// A first run, which logs no exception.
	private static string Play(HostRun run, params string[] lines)
	{
		string output = run.Play(HostRun.FirstRun(lines));
		Assert.DoesNotContain("[Exception]", output);
		return output;
	}

	[Fact]
	public void A_tap_on_the_drop_area_drops_a_ball()
	{
		Assert.Contains("balls=9/10 in-play=1", Play(new HostRun(), "tap DropArea", "state"));
	}

	[Fact]
	public void A_drag_holds_a_ball_that_only_counts_once_flung()
	{
		string output = Play(new HostRun(), "press DropArea 0 7", "drag DropArea 1 1", "drag DropArea 1 1", "bucket 0", "state",
			"release DropArea", "frames 30", "bucket 0", "state");
		Assert.Contains("balls=9/10 in-play=1", output);
		Assert.Contains("balls=9/10 in-play=0", output);
	}

	// A ball never hits itself.
	[Fact]
	public void A_tap_below_the_drop_area_places_a_bubble_peg_that_pops_when_hit()
	{
		string output = Play(new HostRun(), "tap DropArea 0 0", "state", "tap DropArea", "hit Ball", "hit Bubble", "hit Bubble");
		Assert.Contains("balls=10/10 in-play=0", output);
		Assert.Single(output.Split('\n'), l => l.StartsWith("nothing to hit: hit Bubble"));
		Assert.Contains("nothing to hit: hit Ball", output);
	}

	// Each hit adds 0.25 to the multiplier and scores 100 (200 on the hit that breaks the peg) times
	// the multiplier; a peg breaks on its second hit and the next hits go to another peg.
	[Fact]
	public void Peg_hits_score_raise_the_multiplier_and_break_the_peg()
	{
		string output = Play(new HostRun(), "tap DropArea", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "wall", "state", "bucket 0", "state");
		Assert.Contains("score=0 high=0 multiplier=2 ", output);
		Assert.Contains("score=1000 high=1000 multiplier=2 ", output);
	}

	[Fact]
	public void Special_pegs_of_the_player_level_appear_and_do_their_effect()
	{
		string output = Play(new HostRun(), "tap DropArea", "hit TreasurePeg", "hit MultiplierPeg", "hit ShieldPeg", "state");
		Assert.Contains("multiplier=2 coins=35", output);
		Assert.Contains("nothing to hit: hit ShieldPeg", output);
	}

	[Fact]
	public void A_ball_in_a_bucket_banks_its_score_and_collects_the_item()
	{
		string[] states = HostRun.Lines(Play(new HostRun(), "wait 21", "state", "tap DropArea", "hit Peg", "bucket Coin10", "state"), "state: ");
		Assert.Contains("score=0 high=0 multiplier=1 coins=30 bucks=0 xp=0 ", states[0]);
		Assert.Contains("Coin10", states[0]);
		Assert.Contains("score=125 high=125 multiplier=1.25 coins=40 bucks=0 xp=1 ", states[1]);
		Assert.DoesNotContain("Coin10", states[1]);
	}

	[Fact]
	public void Items_appear_in_the_buckets_on_their_timer()
	{
		string[] states = HostRun.Lines(Play(new HostRun(), "wait 4", "state", "wait 2", "state"), "state: ");
		Assert.Contains("buckets=-,-,-,-,- ", states[0]);
		Assert.Matches("buckets=[-,]*Coin10[-,]*( |$)", states[1]);
	}

	// The scripted items and a puzzle piece fill the buckets; the next free one gets a slime (green
	// here); it halves the score (425 to 212.5), and the ball that lands on it scores nothing. The
	// score shown still counts up to the next high score, and then the high-score pop-up comes.
	[Fact]
	public void A_slime_halves_the_score_and_the_next_high_score_pops_up()
	{
		string output = Play(new HostRun(), "wait 81", "tap DropArea", "hit Peg", "hit Peg", "bucket Coin10", "state",
			"wait 15", "state", "tap DropArea", "hit Peg", "bucket GreenSlimeMissScore", "state", "tap DropArea", "hit Peg", "hit Peg", "bucket 3", "wait 8", "state");
		string[] states = HostRun.Lines(output, "state: ");
		Assert.Contains("score=425 high=425", states[0]);
		Assert.Contains("GreenSlime", states[1]);
		Assert.Contains("score=212 high=425", states[2]);
		Assert.DoesNotContain("GreenSlime", states[2]);
		Assert.Contains("score=837 high=837", states[3]);
		Assert.Contains("texts: HighScorePopUp: Title=\"New high score!\"", output);
	}

	// Level 2 (from the XP orb) brings the shield peg; a ball it shields melts the slime it lands on
	// and keeps its score.
	[Fact]
	public void A_shielded_ball_melts_a_slime_and_keeps_the_score()
	{
		string[] states = HostRun.Lines(Play(new HostRun(), "wait 81", "tap DropArea", "bucket XPOrb", "wait 15", "tap DropArea", "hit ShieldPeg",
			"bucket GreenSlimeMissScore", "state"), "state: ");
		Assert.Contains("score=250 high=250 multiplier=1 ", states[0]);
		Assert.Contains("level=2 ", states[0]);
		Assert.DoesNotContain("GreenSlime", states[0]);
	}

	[Fact]
	public void Power_ups_in_buckets_take_effect_with_their_hud_timers()
	{
		string output = Play(new HostRun(), "wait 41", "tap DropArea", "bucket ScoreLock", "state", "wait 10", "tap DropArea",
			"bucket BallSpill", "state");
		Assert.Contains("timers=Score Lock 01:00", output);
		Assert.Contains("balls=9/10 in-play=3", output);
		Assert.Contains("timers=Score Lock 00:47", output);
	}

	// Each power-up with its item id in the scene, what the state shows once a ball lands on it, and
	// in how many of the states printed after the landing: the one right after (1), the one after the
	// return to the main panel that ends each round (2: Point Boost, Peg Explosion and Timed Bonus
	// start there), the one after the next drop (3: the homing ball is the next one; the box opens),
	// those of the next two rounds (6: the box that the next-box power-up brings, not queued itself).
	private static readonly (string Kind, int Id, int States, string Effect)[] PowerUps =
	{
		("HomingBall", 15, 3, "newest-ball=kinematic"),
		("MultiplierBonus", 3, 1, "multiplier=2 "),
		("BonusBonus", 11, 1, "multiplier=3.5 "),
		("StopperBonus", 9, 1, "\\+Stopper|power-ups=[^=]*Stopper"),
		("ShieldBonus", 18, 1, "power-ups=[^=]*Shield"),
		("FirePower", 12, 1, "timers=[^=]*Fire Power"),
		("GreenSlimeReduction", 13, 1, "timers=[^=]*Green Slime"),
		("PurpleSlimeReduction", 14, 1, "timers=[^=]*Purple Slime"),
		("MultiplierLock", 16, 1, "timers=[^=]*Multi Lock"),
		("PointBoost", 6, 2, "timers=[^=]*Point Boost"),
		("PegExplosion", 7, 2, "timers=[^=]*Special Pegs"),
		("TimedBonus", 20, 2, "power-ups=[^=]*Timed Bonus"),
		("AntiGrav", 10, 1, "power-ups=[^=]*Anti Gravity"),
		("RapidFire", 17, 1, "power-ups=[^=]*Rapid Fire"),
		("Extra_Balls_01", 21, 1, ""),
		("Extra_Balls_02", 22, 1, ""),
		("Extra_Balls_03", 23, 1, ""),
		("NextMysteryBox", 19, 6, "buckets=\\S*RandomBox"),
		("RandomBox", 0, 3, "Bonus::BoxCollected \\{BonusEffect=BallSpill\\}"),
	};

	// The saved game holds the power-ups queued to come next (the queue the next-box power-up adds
	// to), so every kind comes to a bucket in turn. Each round a ball lands on a power-up if one has
	// come (else on what else is there, to free the bucket) and the player buys balls in the shop.
	// Extra balls add theirs (1 to 3) to the count.
	[Fact]
	public void Power_ups_that_come_to_the_buckets_show_their_effects()
	{
		HostRun run = new HostRun();
		Play(run, "pause");
		(string Kind, int Id, int States, string Effect)[] queued = PowerUps.Where(p => p.Id > 0).ToArray();
		Queue(run, queued.Select(p => p.Id).ToArray());
		string[] others = { "XPOrb", "ScoreLock", "BallSpill", "Coin5", "Coin10", "Coin25", "GreenSlimeMissScore", "PurpleSlimeMissMultiplier", "GemsCommon", "GemsNormal", "GemsRare", "GemsVeryRare" };
		string[] shop = { "tap Shop", "tap PaplinkoBalls10", "tap ConfirmPurchaseButton", "tap CannotAffordOkButton", "back", "state" };
		string output = run.Play(Enumerable.Range(0, 45).SelectMany(i => new[] { "wait 15", "tap DropArea", "state" }
			.Concat(PowerUps.Select(p => "bucket " + p.Kind)).Append("state").Concat(others.Select(o => "bucket " + o)).Concat(shop))
			.Prepend("tap WelcomeClose").ToArray());
		Assert.DoesNotContain("[Exception]", output);
		foreach ((string Kind, int Id, int States, string Effect) p in PowerUps)
		{
			Match landed = Regex.Match(output, "> bucket " + p.Kind + "\n(?!no |a stopper)");
			Assert.True(landed.Success, p.Kind + " never landed");
			Match shown = Regex.Matches(output.Substring(landed.Index), "^state: .*$", RegexOptions.Multiline)[p.States - 1];
			Assert.Matches(p.Effect, output.Substring(landed.Index, shown.Index + shown.Length));
		}
		MatchCollection added = Regex.Matches(output, "balls=(\\d+)/(?:(?!state: ).*\\n)*?> bucket Extra_Balls_0(\\d)\\n(?!no |a stopper)(?:(?!state: ).*\\n)*?state: balls=(\\d+)");
		Assert.Equal(3, added.Select(m => m.Groups[2].Value).Distinct().Count());
		foreach (Match m in added)
			Assert.Equal(int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
		// The coins that come are counted by their kind (5, 10 or 25) among the spawns.
		string counts = System.IO.File.ReadAllText(System.IO.Path.Combine(run.DataDir, "AggregateMetrics.dat"));
		foreach (string coins in new[] { "Coins5", "Coins10", "Coins25" })
			Assert.Contains("Bucket::BucketSpawn10," + coins + ",", counts);
	}

	// The saved queue of power-ups to come next holds these, by item id.
	private static void Queue(HostRun run, params int[] ids)
	{
		run.EditSavedInts(ints =>
		{
			ints["GP:num_to_spawn"] = ids.Length;
			for (int i = 0; i < ids.Length; i++)
			{
				ints["GP:to_spawn_" + i + "_type"] = 2;   // ITEM_BONUS
				ints["GP:to_spawn_" + i + "_cid"] = 0;
				ints["GP:to_spawn_" + i + "_itid"] = ids[i];
			}
		});
	}

	// Two power-ups of one kind at work at once (the queued ones come after the scripted items, from
	// 76 s): each counts, and what they change comes back only when the last one ends. Two multiplier
	// locks (at 1.75, then 2.75) leave no floor: the purple slime takes the multiplier back to 1; two
	// green slime reductions leave the green slime halving the score (600) again; two score locks (a
	// scripted one and a queued one, at 1000) leave no floor; two peg explosions (from the queue, before
	// the return to the main panel) last 30 s each; a stopper collected after the cheat menu's (stored,
	// no slime yet) is placed over the next slime; a score lock collected as the last one's timer slides
	// away gets a timer of its own.
	[Fact]
	public void Two_power_ups_of_one_kind_at_once_each_count_and_end_with_the_last()
	{
		(int[] Queued, string[] Lines, string Shown)[] cases =
		{
			(new[] { 16, 16 }, new[] { "wait 76", "tap DropArea", "hit Peg", "hit Peg", "hit Peg", "bucket MultiplierLock", "tap DropArea", "bucket Coin10", "wait 30",
				"tap DropArea", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "bucket MultiplierLock", "wait 185", "tap DropArea", "bucket PurpleSlimeMissMultiplier" }, "multiplier=1 "),
			(new[] { 13, 13 }, new[] { "wait 76", "tap DropArea", "bucket GreenSlimeReduction", "tap DropArea", "bucket Coin10", "wait 30", "tap DropArea",
				"bucket GreenSlimeReduction", "wait 185", "tap DropArea", "hit Peg", "hit Peg", "hit Peg", "bucket PuzzlePiece", "tap DropArea", "bucket GreenSlimeMissScore" }, "score=300 "),
			(new[] { 1 }, new[] { "wait 75", "tap DropArea", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "bucket Coin10", "tap DropArea", "bucket ScoreLock",
				"tap DropArea", "bucket ScoreLock", "wait 70", "tap DropArea", "bucket GreenSlimeMissScore" }, "score=500 "),
			(new[] { 7, 7 }, new[] { "wait 76", "tap DropArea", "bucket PegExplosion", "tap DropArea", "bucket Coin10", "tap DropArea", "bucket XPOrb", "wait 32",
				"tap DropArea", "bucket PegExplosion", "tap Shop", "wait 1", "tap ShopBackButton", "wait 20" }, "timers=[^=]*Special Pegs"),
			(new[] { 9 }, new[] { "tap CheatMenu", "tap Stopper", "tap CheatMenu", "wait 76", "tap DropArea", "bucket StopperBonus", "wait 20" },
				"GreenSlimeMissScore\\+Stopper"),
			(new[] { 1 }, new[] { "wait 75", "tap DropArea", "bucket ScoreLock", "wait 58.5", "tap DropArea", "bucket ScoreLock", "wait 3" },
				"timers=[^=]*Score Lock 00:5"),
		};
		foreach ((int[] Queued, string[] Lines, string Shown) c in cases)
		{
			HostRun run = new HostRun();
			Play(run, "pause");
			Queue(run, c.Queued);
			string output = run.Play(c.Lines.Prepend("tap WelcomeClose").Append("state").ToArray());
			Assert.DoesNotContain("[Exception]", output);
			Assert.Matches(c.Shown, HostRun.Lines(output, "state: ").Last());
		}
	}

	// Out of balls (the last one collected), "oh no" comes up until a ball comes back; its buttons
	// lead to the offer wall and to the shop's in-app store. From the second run on, the game first
	// asks PlayHaven for an interstitial (not on Amazon), and "oh no" comes when none comes.
	[Fact]
	public void Out_of_balls_the_oh_no_pop_up_offers_free_balls_waiting_or_the_store()
	{
		string[] run_out = Enumerable.Range(0, 10).SelectMany(i => new[] { "tap DropArea", "bucket 1" }).ToArray();
		string output = Play(new HostRun(), run_out.Concat(new[] { "state", "tap DropArea", "wait 30", "state", "tap DropArea",
			"bucket 1", "state", "tap RespawnFreeBallsButton", "state", "wait 1" }).ToArray());
		string[] states = HostRun.Lines(output, "state: ");
		Assert.Contains("balls=0/10 in-play=0", states[0]);
		Assert.EndsWith("showing=OhNo", states[0].Trim());
		Assert.Contains("balls=1/10", states[1]);
		Assert.DoesNotContain("OhNo", states[1]);
		Assert.EndsWith("showing=OhNo", states[2].Trim());
		Assert.Contains("[Tapjoy] showOffers", output);
		Assert.Contains("[Flurry] logEvent UI::FreeBallsButtonPressed {Type=OhNoScreen}", output);
		Assert.DoesNotContain("OhNo", states[3]);
		Assert.DoesNotContain("interstitial_ad", output);
		foreach (string store in new[] { "google", "amazon" })
		{
			HostRun run = new HostRun();
			run.Env["GAME_STORE"] = store;
			Play(run, "pause");
			output = run.Play("tap WelcomeClose", "tap CheatMenu", "tap Min_Consumables", "tap CheatMenu", "tap DropArea", "bucket 1", "wait 1",
				"state", "tap BuyBalls", "state");
			Assert.Equal(store == "google", output.Contains("[PlayHaven] ContentRequest interstitial_ad: no content"));
			Assert.Matches("showing=.*OhNo", output);
			Assert.Contains("panel=ShopPanel", HostRun.Lines(output, "state: ")[1]);
		}
	}

	// A ball resting on a very rare prize slows the game and zooms the camera on it until the prize
	// is collected.
	[Fact]
	public void A_rare_prize_zooms_the_camera_on_its_ball()
	{
		string output = Play(new HostRun(), "tap CheatMenu", "tap Spawn_Rare_Prize", "wait 2", "tap DropArea", "bucket GemsVeryRare", "wait 2");
		string zoom = output.Substring(output.IndexOf("> bucket GemsVeryRare"));
		Assert.Matches("slow motion x0.5\\ncamera zooms in\\n(.*\\n)*slow motion ends\\n(.*\\n)*camera back", zoom);
	}
}
