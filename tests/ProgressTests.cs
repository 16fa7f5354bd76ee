// Progression as a player reaches it: XP and levels, missions, achievements, the daily bonus.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class ProgressTests
{
	// The first run: the tutorial closed, then items in the buckets (an XP orb among them).
	private static readonly string[] s_first_run = { "wait 11", "tap TutorialClose", "wait 35" };

	private static string[] first_run(params string[] lines)
	{
		return s_first_run.Concat(lines).ToArray();
	}

	// The bucket (from 0) that holds the item, by the last state line's "buckets=".
	private static int bucket_of(string output, string item)
	{
		string buckets = lines(output, "state:").Last().Split(' ').First(w => w.StartsWith("buckets="));
		return System.Array.IndexOf(buckets.Substring("buckets=".Length).Split(','), item);
	}

	// The first run (tutorial), then a second run whose welcome screen starts the daily bonus clock.
	private static HostRun two_runs_today()
	{
		HostRun run = new HostRun();
		run.Play("quit");
		run.Play("tap WelcomeClose");
		return run;
	}

	// Days 1 and 2 of the daily bonus taken; the next run is day 3, whose 150 XP take level 1 to 6.
	private static HostRun day_three()
	{
		HostRun run = two_runs_today();
		for (int day = 1; day <= 2; day++)
		{
			days_pass(run, 1);
			run.Play("tap WelcomeClose");
		}
		days_pass(run, 1);
		return run;
	}

	// The device's clock moves on by `days`: the saved next midnight is that much further back.
	private static void days_pass(HostRun run, int days)
	{
		string file = Path.Combine(run.DataDir, "PlayerPrefs.json");
		JsonNode prefs = JsonNode.Parse(File.ReadAllText(file));
		JsonNode ints = prefs["ints"];
		long midnight = ((long)(int)ints["midnight_top"] << 32) | (uint)(int)ints["midnight_bot"];
		midnight -= days * System.TimeSpan.TicksPerDay;
		ints["midnight_top"] = (int)(midnight >> 32);
		ints["midnight_bot"] = (int)(uint)midnight;
		File.WriteAllText(file, prefs.ToJsonString());
	}

	private static string[] lines(string output, string start)
	{
		return output.Split('\n').Where(l => l.StartsWith(start)).ToArray();
	}

	// J16: the XP orb from a bucket (25 XP) fills level 1 (10 XP): level 2, with level 1's coins.
	// The items stay in their buckets when the game starts again.
	[Fact]
	public void Xp_from_a_bucket_levels_up_and_grants_the_levels_reward()
	{
		HostRun run = new HostRun();
		int orb = bucket_of(run.Play(first_run("state")), "XPOrb");
		Assert.True(orb >= 0);
		string output = run.Play("tap WelcomeClose", "state", "tap DropArea", "bucket " + orb, "state", "wait 1");
		string[] states = lines(output, "state:");
		Assert.Contains("coins=30 bucks=0 xp=0 level=1 ", states[0]);
		Assert.Contains("coins=80 bucks=0 ", states[1]);
		Assert.Contains("level=2 ", states[1]);
		Assert.Contains("Coins::Gain25 {Type=LevelBonus}", output);
		Assert.Contains("Levels::LevelUp {CurrentLevel=2}", output);
	}

	// One gain crossing levels 1 to 5 grants each level's reward in turn (coins, balls, max balls,
	// bucks); when the star's level-up reaches level 3 the shop item unlocked there pops up, and its
	// button opens the shop. The level is saved.
	[Fact]
	public void A_gain_across_levels_grants_each_reward_and_pops_up_the_shop_unlock()
	{
		HostRun run = day_three();
		string output = run.Play("state", "tap WelcomeClose", "state", "tap CloseDailyBonusButton", "wait 12.5",
			"tap ItemUnlockPopUp(Clone)/Button", "state", "wait 1");
		string[] states = lines(output, "state:");
		Assert.Contains("balls=20/10 ", states[0]);
		Assert.Contains("coins=55 bucks=0 xp=0 level=1 ", states[0]);
		Assert.Contains("balls=30/15 ", states[1]);
		Assert.Contains("coins=105 bucks=2 xp=0 level=6 ", states[1]);
		Assert.Contains("Shop::BallCharacterUnlocked {Character=Gold Ball}", output);
		Assert.Contains("panel=ShopPanel", states[2]);
		Assert.Contains("level=6 ", run.Play("state"));
	}

	// Day 3's run up to the missions: level 6, the level-up pop-ups over, the mission screen opened
	// and closed before any mission is done (its skip button hidden).
	private static readonly string[] s_missions_started =
	{
		"tap WelcomeClose", "tap CloseDailyBonusButton", "tap MissionButton", "tap SkipMissionButton", "state",
		"tap CloseMissionButton", "wait 30",
	};

	// Three wall bounces complete the first mission; its pop-up (after the achievement's) opens
	// the mission screen, whose skip button now skips the coin mission.
	private static readonly string[] s_first_mission =
	{
		"tap DropArea", "wall", "wall", "wall", "wait 4", "tap MissionPopUp(Clone)/Button", "state", "tap SkipMissionButton",
		"wait 1", "tap CloseMissionButton", "state",
	};

	// J17: at level 5 the missions start; the first completes, pops up, opens the mission screen,
	// and the next one is skipped (the skip button shows only after a completion).
	[Fact]
	public void Missions_start_at_their_level_complete_and_can_be_skipped()
	{
		string output = day_three().Play(s_missions_started.Concat(s_first_mission).ToArray());
		string[] states = lines(output, "state:");
		Assert.Contains("HelperStar::MissionButtonPoint", output);
		Assert.Contains("showing=MissionScreen", states[0]);
		Assert.Contains("Mission::MissionCompleted {MissionType=Gimmick}", output);
		Assert.Contains("showing=MissionScreen", states[1]);
		Assert.Single(lines(output, "[Log] [Flurry] logEvent Mission::MissionSkipped"));
		Assert.Contains("Mission::MissionSkipped {MissionType=Coin}", output);
		Assert.DoesNotContain("showing=", states[2]);
	}

	// Below their start level (5 in this group) missions do not run: the walls count for nothing.
	[Fact]
	public void Missions_wait_for_their_start_level()
	{
		string output = new HostRun().Play(first_run("tap DropArea", "wall", "wall", "wall", "wall", "wait 1"));
		Assert.Contains("ABTest::Missions {Case=A1}", output);
		Assert.DoesNotContain("Mission::", output);
	}

	// Every second mission point is a buck, and then the mission screen opens by itself; the
	// mission reached and the points are saved, so the peg mission goes on after a restart.
	[Fact]
	public void Two_missions_make_a_buck_and_missions_resume_after_a_restart()
	{
		HostRun run = day_three();
		Assert.Contains("bucks=2 ", lines(run.Play(s_missions_started.Concat(s_first_mission).ToArray()), "state:")[2]);
		string output = run.Play("tap WelcomeClose", "tap DropArea", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "wait 1", "state");
		Assert.Contains("Mission::MissionCompleted {MissionType=Peg}", output);
		Assert.Contains("bucks=3 ", lines(output, "state:")[0]);
		Assert.Contains("showing=MissionScreen", lines(output, "state:")[0]);
	}

	// J18: reaching levels 2 and 5 unlocks their achievements; the first pop-up's button opens the
	// achievements panel. The unlocks are saved, so the next run does not unlock them again.
	[Fact]
	public void Achievements_unlock_pop_up_and_stay_unlocked()
	{
		HostRun run = day_three();
		string output = run.Play("tap WelcomeClose", "tap AchievementPopUp(Clone)/Button", "state", "wait 1");
		Assert.Contains("Achievement::Unlocked {AchievementName=Level 2, Level=1}", output);
		Assert.Contains("Achievement::Unlocked {AchievementName=Level 5, Level=4}", output);
		Assert.Contains("panel=AchievementPanel", lines(output, "state:")[0]);
		string again = run.Play("wait 1", "state");
		Assert.Contains("level=6 ", again);
		Assert.DoesNotContain("Achievement::Unlocked", again);
	}

	// J19: the next day, dismissing the welcome screen grants day 1's coins and shows the daily
	// bonus screen until its close button is tapped.
	[Fact]
	public void Daily_bonus_grants_the_days_reward_and_shows_its_screen()
	{
		HostRun run = two_runs_today();
		days_pass(run, 1);
		string output = run.Play("tap WelcomeClose", "wait 1", "state", "tap CloseDailyBonusButton", "state");
		Assert.Contains("DailyBonus::ConsecutiveDay {DayNumber=1, Type=Currency 25}", output);
		Assert.Contains("coins=55 ", output);
		Assert.Single(lines(output, "state:"), l => l.Contains("showing=DailyBonus"));
	}

	// Only consecutive days count: the same day again gives nothing, a missed day breaks the
	// streak (and gives nothing), then the next day starts again at day 1; past the fixed days the
	// loop items come round.
	[Fact]
	public void Daily_bonus_counts_only_consecutive_days()
	{
		HostRun run = two_runs_today();
		days_pass(run, 1);
		run.Play("tap WelcomeClose");
		string same_day = run.Play("tap WelcomeClose", "wait 1");
		Assert.DoesNotContain("DailyBonus::", same_day);

		days_pass(run, 3);
		Assert.DoesNotContain("DailyBonus::", run.Play("tap WelcomeClose", "wait 1"));
		days_pass(run, 1);
		Assert.Contains("{DayNumber=1, Type=Currency 25}", run.Play("tap WelcomeClose", "wait 1"));

		string[] days = { "Consumables 10", "XP 150", "Currency 100", "Consumables 20", "XP 60", "Consumables 20" };
		for (int i = 0; i < days.Length; i++)
		{
			days_pass(run, 1);
			Assert.Contains("{DayNumber=" + (i + 2) + ", Type=" + days[i] + "}", run.Play("tap WelcomeClose", "wait 5"));
		}
	}
}
