// Core play (J6-J15, J48), driven through the host as a player would: taps on the drop area, a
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

	// What each power-up shows once a ball lands on it: in the state line, the HUD timers or the log.
	// The short ones (rapid fire, anti-gravity) come last, so the state right after shows them.
	private static readonly Dictionary<string, string> PowerUps = new Dictionary<string, string>
	{
		["HomingBall"] = "newest-ball=[^=]*kinematic",
		["MultiplierBonus"] = "multiplier=[2-9]",
		["BonusBonus"] = "multiplier=[2-9]",
		["NextMysteryBox"] = "buckets=\\S*RandomBox",
		["RandomBox"] = "Bonus::BoxCollected",
		["StopperBonus"] = "\\+Stopper|power-ups=[^=]*Stopper",
		["ShieldBonus"] = "power-ups=[^=]*Shield",
		["FirePower"] = "timers=[^=]*Fire Power",
		["GreenSlimeReduction"] = "timers=[^=]*Green Slime",
		["PurpleSlimeReduction"] = "timers=[^=]*Purple Slime",
		["MultiplierLock"] = "timers=[^=]*Multi Lock",
		["PointBoost"] = "timers=[^=]*Point Boost",
		["PegExplosion"] = "timers=[^=]*Special Pegs",
		["TimedBonus"] = "power-ups=[^=]*Timed Bonus",
		["AntiGrav"] = "power-ups=[^=]*Anti Gravity",
		["RapidFire"] = "power-ups=[^=]*Rapid Fire",
	};

	// Twenty minutes of play: every 15 s a ball lands on what the game's own spawns brought
	// (extra balls or a power-up first; never the puzzle piece), and every minute the player buys
	// balls with coins in the shop, whose visit also brings in the power-ups that wait for the main
	// panel. Extra balls add theirs (1 to 3) to the count.
	[Fact]
	public void Power_ups_that_come_to_the_buckets_show_their_effects()
	{
		string[] extra_balls = { "Extra_Balls_01", "Extra_Balls_02", "Extra_Balls_03" };
		string[] others = { "XPOrb", "ScoreLock", "BallSpill", "Coin10", "Coin25", "Coin50", "GreenSlimeMissScore", "PurpleSlimeMissMultiplier", "GemsCommon", "GemsNormal", "GemsRare", "GemsVeryRare" };
		string[] shop = { "tap Shop", "tap PaplinkoBalls10", "tap ConfirmPurchaseButton", "tap CannotAffordOkButton", "back" };
		string output = Play(new HostRun(), Enumerable.Range(0, 80).SelectMany(i => new[] { "wait 15", "tap DropArea", "state" }
			.Concat(extra_balls.Concat(PowerUps.Keys).Select(p => "bucket " + p)).Append("state").Concat(others.Select(o => "bucket " + o))
			.Concat(i % 4 == 3 ? shop : new string[0])).ToArray());
		HashSet<string> landed = new HashSet<string>();
		foreach (Match m in Regex.Matches(output, "> bucket (\\w+)\\n(?!no |a stopper)"))
		{
			if (PowerUps.ContainsKey(m.Groups[1].Value) && landed.Add(m.Groups[1].Value))
				Assert.Matches(PowerUps[m.Groups[1].Value], output.Substring(m.Index));
		}
		Assert.True(landed.Count >= 3, string.Join(",", landed));
		MatchCollection added = Regex.Matches(output, "balls=(\\d+)/(?:(?!state: ).*\\n)*?> bucket Extra_Balls_0(\\d)\\n(?!no |a stopper)(?:(?!state: ).*\\n)*?state: balls=(\\d+)");
		Assert.NotEmpty(added);
		foreach (Match m in added)
			Assert.Equal(int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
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
				"state", "tap BuyBalls", "tap IAP_balls_50");
			Assert.Equal(store == "google", output.Contains("[PlayHaven] ContentRequest interstitial_ad: no content"));
			Assert.Matches("showing=.*OhNo", output);
			Assert.Contains(store == "google" ? "[IAB] purchaseProduct balls_50: failed" : "[AmazonIAP] initiatePurchaseRequest balls_50: failed", output);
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
