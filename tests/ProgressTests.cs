// Progression as a player reaches it: XP and levels, missions, achievements, the daily bonus.
using System;
using System.Linq;
using Xunit;

public class ProgressTests
{
	// The first run: the tutorial closed, then items in the buckets (an XP orb among them).
	private static string[] first_run(params string[] lines)
	{
		return HostRun.FirstRun(new[] { "wait 36" }.Concat(lines).ToArray());
	}

	// The bucket (from 0) that holds the item, by the last state line's "buckets=".
	private static int bucket_of(string output, string item)
	{
		string buckets = HostRun.Lines(output, "state:").Last().Split(' ').First(w => w.StartsWith("buckets="));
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

	// Days 1 and 2 of the daily bonus taken (day 2's run goes on with `day_two`); the next run is
	// day 3, whose 150 XP take level 1 to 6.
	private static HostRun day_three(params string[] day_two)
	{
		HostRun run = two_runs_today();
		for (int day = 1; day <= 2; day++)
		{
			run.TimePasses("midnight", TimeSpan.FromDays(1));
			run.Play(new[] { "tap WelcomeClose" }.Concat(day == 2 ? day_two : new string[0]).ToArray());
		}
		run.TimePasses("midnight", TimeSpan.FromDays(1));
		return run;
	}

	// The XP orb from a bucket (25 XP) fills level 1 (10 XP): level 2, with level 1's coins.
	// The items stay in their buckets when the game starts again.
	[Fact]
	public void Xp_from_a_bucket_levels_up_and_grants_the_levels_reward()
	{
		HostRun run = new HostRun();
		int orb = bucket_of(run.Play(first_run("state")), "XPOrb");
		Assert.True(orb >= 0);
		string output = run.Play("tap WelcomeClose", "state", "tap DropArea", "bucket " + orb, "state", "wait 1");
		string[] states = HostRun.Lines(output, "state:");
		Assert.Contains("coins=30 bucks=0 xp=0 level=1 ", states[0]);
		Assert.Contains("coins=80 bucks=0 ", states[1]);
		Assert.Contains("level=2 ", states[1]);
		Assert.Contains("Coins::Gain25 {Type=LevelBonus}", output);
		Assert.Contains("Levels::LevelUp {CurrentLevel=2}", output);
	}

	// One gain crossing levels 1 to 5 grants each level's reward in turn (coins, balls, max balls,
	// bucks); when the star's level-up reaches level 3 the shop item unlocked there pops up, and its
	// button opens the shop; back from the shop, level 4's backboard pops up. The level is saved.
	// Past the six levels of the table each level costs 10 XP more than the one before: from level
	// 12 (120 XP), day 3's 150 XP reach level 13.
	[Fact]
	public void A_gain_across_levels_grants_each_reward_and_pops_up_the_shop_unlock()
	{
		HostRun run = day_three();
		string output = run.Play("state", "tap WelcomeClose", "state", "tap CloseDailyBonusButton", "wait 12.5",
			"tap ItemUnlockPopUp(Clone)/ItemButton", "state", "wait 1", "tap ShopBackButton", "wait 4.5", "state", "tap ItemUnlockPopUp(Clone)/ItemButton", "wait 1");
		string[] states = HostRun.Lines(output, "state:");
		Assert.Contains("balls=20/10 ", states[0]);
		Assert.Contains("coins=55 bucks=0 xp=0 level=1 ", states[0]);
		Assert.Contains("balls=30/15 ", states[1]);
		Assert.Contains("coins=105 bucks=2 xp=0 level=6 ", states[1]);
		Assert.Contains("Shop::BallCharacterUnlocked {Character=Gold Ball}", output);
		Assert.Contains("[Flurry] logEvent Shop::BallCharacterPopupInteraction", output);
		Assert.Contains("panel=ShopPanel", states[2]);
		Assert.Contains("showing=ItemUnlockPopUp", states[3]);
		Assert.Contains("Shop::BackgroundUnlocked {Background=Star Backboard}", output);
		Assert.Contains("[Flurry] logEvent Shop::BackgroundPopupInteraction", output);
		Assert.Contains("level=6 ", run.Play("state"));
		run = day_three(new[] { "tap CloseDailyBonusButton", "tap CheatMenu" }.Concat(Enumerable.Repeat("tap Level_Up", 11)).ToArray());
		Assert.Contains("xp=30 level=13 ", run.Play("tap WelcomeClose", "state"));
	}

	// Day 3's run up to the missions: level 6, the level-up pop-ups over, the mission screen opened
	// and closed before any mission is done (its skip button hidden).
	private static readonly string[] s_missions_started =
	{
		"tap WelcomeClose", "tap CloseDailyBonusButton", "tap Mission", "tap SkipMissionButton", "state",
		"tap CloseMissionButton", "wait 30",
	};

	// Three wall bounces complete the first mission; its pop-up (after the achievement's) opens
	// the mission screen, whose skip button now skips the coin mission.
	private static readonly string[] s_first_mission =
	{
		"tap DropArea", "wall", "wall", "wall", "wait 4", "tap MissionPopUp(Clone)/MissionButton", "state", "tap SkipMissionButton",
		"wait 1", "tap CloseMissionButton", "state",
	};

	// At level 5 the missions start and come in turn, each type and gimmick once, the mission
	// screen showing the current one: walls, a treasure peg's coins (it comes when a chop peg breaks),
	// pegs, the multiplier, the score, the mission peg, two special pegs with one ball, a ball's
	// score, a ball's pegs, a prize, points, balls bouncing off each other, drops. The first one's
	// pop-up opens the screen, as does every second completion (a buck); the skip button, hidden
	// until a completion, skips the walls when they come round again.
	[Fact]
	public void Missions_of_each_type_and_gimmick_come_in_turn_complete_and_can_be_skipped()
	{
		string[] play =
		{
			"tap DropArea", "wall", "wall", "wall", "wait 4", "tap MissionPopUp(Clone)/MissionButton", "state", "tap CloseMissionButton",
			"hit ChopPeg", "wait 1", "hit TreasurePeg", "wait 1", "state", "tap CloseMissionButton",
			"hit Peg", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "wait 1", "hit Peg", "hit Peg", "hit Peg", "wait 1", "state", "tap CloseMissionButton",
			"bucket 0", "tap DropArea", "hit MissionPeg", "hit MissionPeg", "wait 1", "state", "tap CloseMissionButton", "bucket 0",
			"tap DropArea", "hit Peg", "hit Peg", "bucket 0", "wait 1", "state", "tap CloseMissionButton",
			"tap DropArea", "hit Peg", "hit Peg", "hit Peg", "bucket 0", "tap DropArea", "bucket GemsNormal", "wait 1", "state", "tap CloseMissionButton",
			"tap DropArea", "hit Peg", "hit Peg", "bucket 0", "wait 1", "tap DropArea", "tap DropArea", "hit Ball", "hit Ball", "wait 1", "state",
			"tap CloseMissionButton", "bucket 0", "bucket 0", "tap DropArea", "tap DropArea", "tap DropArea", "wait 1",
			"tap Mission", "tap SkipMissionButton", "wait 1", "state",
		};
		string output = day_three().Play(s_missions_started.Concat(play).ToArray());
		Assert.DoesNotContain("[Exception]", output);
		Assert.Contains("HelperStar::MissionButtonPoint", output);
		Assert.Contains("[Flurry] logEvent Mission::PopupInteraction", output);
		string[] done = HostRun.Lines(output, "[Log] [Flurry] logEvent Mission::MissionCompleted").Select(l => l.Split('=')[1].TrimEnd('}')).ToArray();
		Assert.Equal(new[] { "Gimmick", "Coin", "Peg", "Multiplier", "Score", "Gimmick", "Gimmick", "Ball_Score", "Ball_Hit", "Prize", "Point", "Gimmick", "Gimmick" }, done);
		string[] shown = HostRun.Lines(output, "texts: MissionScreen: ");
		string[] missions =
		{
			"Bounce off the walls 3 times", "Collect 5 coins", "Hit 5 pegs", "Reach a score of 2000", "Hit 2 special pegs with one ball",
			"Hit 3 pegs with one ball", "Score 1000 points", "Drop 3 balls", "Collect 10 coins",
		};
		Assert.Equal(missions, shown.Select(l => l.Split('"')[1]).ToArray());
		Assert.Contains("Completed=\"13\" Ball_ScoreDone=\"1\" Ball_HitDone=\"1\" CoinDone=\"1\" MultiplierDone=\"1\" PegDone=\"1\" PrizeDone=\"1\" PointDone=\"1\" ScoreDone=\"1\" GimmickDone=\"5\"", shown.Last());
		Assert.Single(HostRun.Lines(output, "[Log] [Flurry] logEvent Mission::MissionSkipped {MissionType=Gimmick}"));
		Assert.Single(HostRun.Lines(output, "[Log] [Flurry] logEvent Mission::MissionSkipped"));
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
	// mission reached and the points are saved, so the peg mission goes on after a restart. The
	// coin mission's skip, after the walls were done, skips no gimmick: the next is the mission peg.
	[Fact]
	public void Two_missions_make_a_buck_and_missions_resume_after_a_restart()
	{
		HostRun run = day_three();
		Assert.Contains("bucks=2 ", HostRun.Lines(run.Play(s_missions_started.Concat(s_first_mission).ToArray()), "state:")[2]);
		string output = run.Play("tap WelcomeClose", "tap DropArea", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "wait 1", "state",
			"tap CloseMissionButton", "hit Peg", "hit Peg", "hit Peg", "bucket 0", "wait 1", "state");
		Assert.Contains("Mission::MissionCompleted {MissionType=Peg}", output);
		Assert.Contains("bucks=3 ", HostRun.Lines(output, "state:")[0]);
		Assert.Contains("showing=MissionScreen", HostRun.Lines(output, "state:")[0]);
		Assert.Contains("Description=\"Break the mission peg\"", HostRun.Lines(output, "texts: MissionScreen: ").Last());
	}

	// Each kind of achievement unlocks as play counts it: levels, a mission, coins, the high
	// score and its value, the multiplier, drops, a fling, balls played, a treasure peg, a prize
	// collected and traded, prize lines traded up to the top rank and a story's puzzles finished
	// (from the cheat menu, a visit to the puzzle screen bringing up the next one). The first
	// pop-up's button opens the achievements panel, which shows each one's progress; the top menu's
	// achievements button, up after the pop-ups, goes back to it with all unlocked. The unlocks are
	// saved, so the next run does not unlock them again.
	[Fact]
	public void Achievements_of_each_kind_unlock_pop_up_and_stay_unlocked()
	{
		HostRun run = day_three();
		string output = run.Play("tap WelcomeClose", "tap AchievementPopUp(Clone)/AchievementButton", "state", "back", "wait 30",
			"tap DropArea", "hit ChopPeg", "wait 1", "hit TreasurePeg",
			"hit Peg", "hit Peg", "hit Peg", "hit Peg", "hit Peg", "wall", "wall", "wall", "bucket GemsNormal",
			"press DropArea 0 7", "drag DropArea 1 1", "drag DropArea 1 1", "release DropArea", "frames 30", "tap DropArea", "tap DropArea", "tap DropArea",
			"menu", "tap PrizesButton", "tap Slot1", "tap PrizeTradeIn/TradeInButton", "tap PrizeTradeInConfirm/YesButton", "tap PrizesPanel/CloseButton",
			"tap CheatMenu", "tap Trade_In_Prizeline_1", "tap Trade_In_Prizeline_1", "tap Trade_In_Prizeline_1",
			"tap Finish_Curr_Puzzle", "menu", "tap PuzzleButton", "tap PuzzlePanel/CloseButton", "tap Finish_Curr_Puzzle", "menu", "tap PuzzleButton", "tap PuzzlePanel/CloseButton",
			"tap Finish_Curr_Puzzle", "tap CheatMenu", "tap ContextButtonAchievements", "state");
		Assert.Contains("Achievement::Unlocked {AchievementName=Level 2, Level=1}", output);
		Assert.Contains("Achievement::Unlocked {AchievementName=Level 5, Level=4}", output);
		Assert.Contains("[Flurry] logEvent Achievement::PopupInteraction", output);
		string[] panel = HostRun.Lines(output, "texts: AchievementPanel: ");
		Assert.Contains("Title=\"Level 2\" Description=\"Reached level 2\" Points=\"5\"", panel[0]);
		Assert.Contains("Title=\"Coin Collector\" Description=\"Collect 200 coins\" Points=\"5\" Percent=\"52%\"", panel[0]);
		Assert.Contains("TotalPoints=\"10\"", panel[0]);
		Assert.Contains("panel=AchievementPanel", HostRun.Lines(output, "state:")[1]);
		Assert.Contains("Title=\"Storyteller\" Description=\"Finished a story\"", panel[1]);
		Assert.Contains("TotalPoints=\"85\"", panel[1]);
		string again = run.Play("wait 1", "state");
		Assert.Contains("level=6 ", again);
		Assert.DoesNotContain("Achievement::Unlocked", again);
		// A save of the first version (no version saved, an extra entry at 2) keeps its unlocks, the last one too.
		HostRun old = new HostRun();
		old.Play(HostRun.FirstRun("pause"));
		old.EditSaved("floats", floats => floats.AsObject().Remove("Achvmnt::version"));
		old.EditSavedInts(ints => { ints["Achvmnt::len"] = 18; ints["Achvmnt::00"] = 1 << 17; });
		string story = HostRun.Lines(old.Play("tap WelcomeClose", "press Menu", "release Menu", "tap PopoutMenuPanel/Achievements", "state"), "texts: AchievementPanel: ")[0];
		Assert.Contains("Title=\"Storyteller\" Description=\"Finished a story\"", story);
	}

	// The next day, dismissing the welcome screen grants day 1's coins and shows the daily
	// bonus screen, with the amounts of days 1 and 2, until its close button is tapped.
	[Fact]
	public void Daily_bonus_grants_the_days_reward_and_shows_its_screen()
	{
		HostRun run = two_runs_today();
		run.TimePasses("midnight", TimeSpan.FromDays(1));
		string output = run.Play("tap WelcomeClose", "wait 1", "state", "tap CloseDailyBonusButton", "state");
		Assert.Contains("DailyBonus::ConsecutiveDay {DayNumber=1, Type=Currency 25}", output);
		Assert.Contains("coins=55 ", output);
		Assert.Single(HostRun.Lines(output, "state:"), l => l.Contains("showing=DailyBonus"));
		Assert.Contains("texts: DailyBonus: Day=\"1 Day\" Amount=\"25\" Day=\"2\" Amount=\"10\"", output);
	}

	// Only consecutive days count: the same day again gives nothing, a missed day breaks the
	// streak (and gives nothing), then the next day starts again at day 1; past the fixed days the
	// loop items come round.
	[Fact]
	public void Daily_bonus_counts_only_consecutive_days()
	{
		HostRun run = two_runs_today();
		run.TimePasses("midnight", TimeSpan.FromDays(1));
		run.Play("tap WelcomeClose");
		string same_day = run.Play("tap WelcomeClose", "wait 1");
		Assert.DoesNotContain("DailyBonus::", same_day);

		run.TimePasses("midnight", TimeSpan.FromDays(3));
		Assert.DoesNotContain("DailyBonus::", run.Play("tap WelcomeClose", "wait 1"));
		run.TimePasses("midnight", TimeSpan.FromDays(1));
		Assert.Contains("{DayNumber=1, Type=Currency 25}", run.Play("tap WelcomeClose", "wait 1"));

		for (int day = 2; day < 7; day++)
		{
			run.TimePasses("midnight", TimeSpan.FromDays(1));
			run.Play("tap WelcomeClose");
		}
		run.TimePasses("midnight", TimeSpan.FromDays(1));
		Assert.Contains("{DayNumber=7, Type=Consumables 20}", run.Play("tap WelcomeClose", "wait 5"));
	}

	// A pause across midnight pays the day's bonus on return and shows its screen, once: the next
	// pause and return pay nothing. A finished puzzle's unlock pop-up goes when its button opens the
	// shop, so on the way back it is no longer there to tap.
	[Fact]
	public void A_return_after_midnight_shows_the_daily_bonus_and_an_unlock_pop_up_goes_with_its_button()
	{
		string output = two_runs_today().Session(s =>
		{
			s.Type("tap WelcomeClose", "pause");
			HostRun.MoveBack(k => (int)s.Invoke("SaveSystem", "GetInt", k, 0), (k, v) => s.Invoke("SaveSystem", "SetInt", k, v), "midnight", TimeSpan.FromDays(1));
			s.Type("resume", "wait 1", "state", "pause", "resume", "wait 1", "state");
		});
		string[] states = HostRun.Lines(output, "state:");
		Assert.Contains("coins=55 ", states[0]);
		Assert.Contains("showing=DailyBonus", states[0]);
		Assert.Contains("coins=55 ", states[1]);

		output = new HostRun().Play(HostRun.FirstRun("tap CheatMenu", "tap Finish_Curr_Puzzle", "tap CheatMenu", "wait 5", "tap PuzzlePanel/CloseButton",
			"wait 3", "tap ItemUnlockPopUp(Clone)/ItemButton", "tap ShopBackButton", "tap ItemUnlockPopUp(Clone)/ItemButton"));
		Assert.Contains("[Flurry] logEvent Shop::BallCharacterPopupInteraction", output);
		Assert.Contains("nothing to touch at ItemUnlockPopUp(Clone)/ItemButton", output);
	}
}
