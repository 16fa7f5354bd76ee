// Collections, played through the host: prizes and puzzle pieces land in buckets, the
// prize lines and puzzles fill, and the prizes and puzzle screens trade, browse and reset them.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CollectionTests
{
	private static readonly string[] WANTED =
	{
		"PuzzlePiece", "GemsCommon", "GemsNormal", "GemsRare", "GemsVeryRare", "FossilsCommon", "FossilsNormal", "FossilsRare", "FossilsVeryRare",
	};

	// The first run's tutorial is closed, then each minute (a ball comes back each minute) a ball
	// drops into the bucket holding a prize or a puzzle piece, else into the next bucket in turn.
	// `after` runs right after each ball lands; its taps reach only the screen that is up, and each
	// round ends back on the main panel.
	private static string[] Rounds(int count, params string[] after)
	{
		return Rounds(count, new string[0], after);
	}

	// `first` runs once, after the tutorial.
	private static string[] Rounds(int count, string[] first, string[] after)
	{
		List<string> lines = new List<string>(HostRun.FirstRun(first));
		for (int i = 0; i < count; i++)
		{
			lines.Add("wait 60");
			lines.Add("tap DropArea");
			lines.AddRange(WANTED.Select(item => "bucket " + item));
			lines.Add("bucket " + i % 5);
			lines.AddRange(after);
			lines.Add("tap PrizesPanel/CloseButton");
			lines.Add("tap PuzzlePanel/CloseButton");
		}
		return lines.ToArray();
	}

	// The prize-line-complete pop-up's button, tapped as soon as the pop-up is up (it may wait its
	// turn behind other pop-ups), then `then`.
	private static string[] OnLineComplete(params string[] then)
	{
		string tap = "tap PrizeLineComplete(Clone)/PrizeLineButton";
		return new[] { "wait 1", tap, "wait 2", tap, "wait 4", tap }.Concat(then).ToArray();
	}

	// "coins=N collections: ..." for each state printed while the given panel was up.
	private static string[] On(string output, string panel)
	{
		string[] states = HostRun.Lines(output, "state: "), collections = HostRun.Lines(output, "collections: ");
		return Enumerable.Range(0, states.Length).Where(i => states[i].Contains("panel=" + panel))
			.Select(i => Regex.Match(states[i], "coins=\\d+").Value + " " + collections[i]).ToArray();
	}

	[Fact]
	public void Prizes_from_buckets_fill_a_line_whose_pop_up_opens_the_prizes_screen()
	{
		string output = new HostRun().Play(Rounds(98, OnLineComplete("state")));
		string[] shown = On(output, "PrizesPanel");
		Assert.Single(shown);
		Assert.Matches(" Gems=[1-9]\\d*/[1-9]\\d*/[1-9]\\d*/[1-9]\\d* rank=Novice level=0,", shown[0]);
		Assert.Contains("[Flurry] logEvent Prize::PrizelineCompletePopupInteraction", output);
	}

	private static int Coins(string shown)
	{
		return int.Parse(Regex.Match(shown, "coins=(\\d+)").Groups[1].Value);
	}

	// The Gems line's counts, by rarity.
	private static int[] Gems(string shown)
	{
		return Regex.Match(shown, " Gems=([\\d/]+)").Groups[1].Value.Split('/').Select(int.Parse).ToArray();
	}

	// From the start the prizes screen (through the menu) refuses the locked line's prizes with the
	// locked screen. Once a line is full, its first prize is traded copy by copy: the last copy
	// waits for a confirmation, then trades for its value and the screen closes.
	[Fact]
	public void A_prize_trades_for_coins_after_a_confirmation_for_the_last_copy_and_a_locked_line_refuses()
	{
		string[] trade = { "tap PrizeTradeIn/TradeInButton", "state" };
		string[] shown = On(new HostRun().Play(Rounds(59, new[] { "menu", "tap PrizesButton", "tap Slot0#2", "state", "tap PrizelineLockedPopup/CloseButton", "tap PrizesPanel/CloseButton" },
			OnLineComplete(new[] { "tap Slot0" }.Concat(trade).Concat(trade).Concat(trade).Concat(new[] { "tap PrizeTradeInConfirm/YesButton", "state" }).ToArray()))),
			"PrizesPanel");
		Assert.EndsWith(" locked rank=Novice level=0, puzzle=Puzzle 1-1 0% done=0 shown=Puzzle 1-1 up=PrizelineLockedPopup", shown[0]);
		int confirm = System.Array.FindLastIndex(shown, l => l.EndsWith(" up=PrizeTradeIn,PrizeTradeInConfirm"));
		Assert.Contains(" Gems=1/", shown[confirm]);
		Assert.Contains(" Gems=0/", shown[shown.Length - 1]);
		Assert.Equal(Coins(shown[confirm]) + 1, Coins(shown[shown.Length - 1]));
		Assert.DoesNotContain(" up=", shown[shown.Length - 1]);
	}

	// A full line trades for its first bonus tier, takes one of each prize and moves up a rank;
	// without a full line the trade button does nothing; the rank and level are saved.
	[Fact]
	public void A_complete_line_trades_for_its_bonus_and_the_rank_is_kept()
	{
		HostRun run = new HostRun();
		string[] shown = On(run.Play(Rounds(59, OnLineComplete("state", "tap TradeButton", "tap PrizelineTradeIn/TradeInButton", "state",
			"tap TradeButton", "tap PrizelineTradeIn/TradeInButton", "state", "tap PrizelineTradeIn/CloseButton"))), "PrizesPanel");
		Assert.Equal(3, shown.Length);
		Assert.Equal(Coins(shown[0]) + 50, Coins(shown[1]));
		Assert.Equal(Gems(shown[0]).Select(n => n - 1), Gems(shown[1]));
		Assert.Contains(" rank=Collector level=1,", shown[1]);
		Assert.Equal(shown[1] + " up=PrizelineTradeIn", shown[2]);
		Assert.Contains(" rank=Collector level=1, Fossils", run.Play("state"));
	}

	// The cheat fills puzzle 1-1 (a hundred pieces) to 99%, before the rounds.
	private static readonly string[] NINETY_NINE = { "tap CheatMenu", "tap 99%_Puzzle", "tap CheatMenu" };

	// A piece from a bucket finishes puzzle 1-1: its pop-up opens the puzzle screen, and the next
	// puzzle, locked until then, is the one being played; the progress is saved.
	[Fact]
	public void Puzzle_pieces_from_buckets_complete_a_puzzle_and_the_next_one_starts()
	{
		HostRun run = new HostRun();
		string output = run.Play(Rounds(2, NINETY_NINE, new[] { "wait 15", "state" }));
		Assert.Contains("puzzle=Puzzle 1-1 99% done=0 ", output);
		string[] shown = On(output, "PuzzlePanel");
		Assert.Single(shown);
		Assert.Contains(" puzzle=Puzzle 1-2 0% done=0 ", shown[0]);
		Assert.Contains(" puzzle=Puzzle 1-2 ", run.Play("state"));
	}

	// On the puzzle screen after finishing puzzle 1-1: a swipe shows it again, it is reset and
	// selected. On the next run the puzzle screen opens on it and its finished picture is viewed and
	// put away; in the puzzle menu the locked puzzle 1-3 cannot be chosen and puzzle 1-2 can.
	[Fact]
	public void Puzzles_are_browsed_viewed_reset_and_selected()
	{
		HostRun run = new HostRun();
		string[] shown = On(run.Play(Rounds(2, NINETY_NINE, new[] { "wait 15", "state", "press PuzzlePanel/Background 0 0", "release PuzzlePanel/Background 4 0", "state",
			"tap PuzzlePanel/ResetButton", "state", "tap PuzzleResetPopup/YesButton", "tap PuzzlePanel/SelectButton", "state" })), "Puzzle");
		Assert.Equal(4, shown.Length);
		Assert.Contains(" shown=Puzzle 1-2", shown[0]);
		Assert.EndsWith(" shown=Puzzle 1-1", shown[1]);
		Assert.EndsWith(" up=PuzzleResetPopup", shown[2]);
		Assert.Contains(" puzzle=Puzzle 1-1 0% done=1 ", shown[3]);
		shown = On(run.Play("tap WelcomeClose", "menu", "tap PuzzleButton", "tap PuzzlePanel/ViewButton", "state", "tap PuzzlePanel/ViewButton", "state",
			"tap PuzzlePanel/MenuButton", "tap Story(Clone)/Puzzle3", "state", "tap Story(Clone)/Puzzle2", "state", "tap PuzzleMenuPanel/CloseButton"), "Puzzle");
		Assert.EndsWith(" shown=Puzzle 1-1 viewing", shown[0]);
		Assert.EndsWith(" shown=Puzzle 1-1", shown[1]);
		Assert.Contains(" puzzle=Puzzle 1-1 ", shown[2]);
		Assert.Contains(" puzzle=Puzzle 1-2 0% done=0 shown=Puzzle 1-2", shown[3]);
	}
}
