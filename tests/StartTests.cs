// The start: boot, restoring saved progress, pause and resume, ball refill, the first run.
using System;
using Xunit;

public class StartTests
{
	[Fact]
	public void Boots_through_the_loading_scene_into_the_game_scene()
	{
		string output = new HostRun().Play("state");
		Assert.Contains("game scene ready", output);
		Assert.Contains("panel=MainPanel", output);
	}

	// Score, coins, balls and the items left in the buckets (the spawner's save file) come back.
	[Fact]
	public void A_new_start_restores_the_saved_progress_and_the_bucket_contents()
	{
		HostRun run = new HostRun();
		string before = run.Play("wait 31", "tap DropArea", "hit Peg", "bucket Coin10", "state");
		string after = run.Play("state");
		string saved = before.Substring(before.IndexOf("state: "));
		Assert.Contains("XPOrb", saved);
		Assert.Contains(saved.Substring(0, saved.IndexOf('\n')).Replace(" showing=StartupTutorial", ""), after);
	}

	// The first run shows the tutorial (its close button after 10 s) and rolls the mission group
	// once; later runs show neither.
	[Fact]
	public void The_first_run_shows_the_tutorial_whose_close_button_starts_the_game()
	{
		HostRun run = new HostRun();
		string first = run.Play("state", "tap TutorialClose", "wait 10", "tap TutorialClose", "state",
			"tap DropArea", "tap DropArea", "tap DropArea", "tap DropArea", "tap DropArea", "wait 3", "tap DropArea", "state");
		Assert.Contains("showing=StartupTutorial", first);
		Assert.Contains("nothing to touch at TutorialClose", first);
		Assert.Contains("logEvent ABTest::Missions", first);
		Assert.Contains("balls=5/10 in-play=5", first);
		string second = run.Play("state");
		Assert.DoesNotContain("StartupTutorial", second);
		Assert.DoesNotContain("ABTest::Missions", second);
	}

	// Back from the background, a ball held for aiming is given back and the game goes on.
	[Fact]
	public void Pausing_saves_and_resuming_restores_the_game()
	{
		HostRun run = new HostRun();
		run.Play("quit");
		string output = run.Play("tap WelcomeClose", "press DropArea 0 7", "drag DropArea 1 1", "drag DropArea 1 1", "state", "pause", "resume",
			"state", "tap DropArea", "state");
		Assert.DoesNotContain("[Exception]", output);
		string[] states = HostRun.Lines(output, "state: ");
		Assert.Contains("balls=9/10 in-play=1", states[0]);
		Assert.Contains("balls=10/10 in-play=0", states[1]);
		Assert.Contains("balls=9/10 in-play=1", states[2]);
	}

	// A ball comes back every minute of play, and while away one every 15 minutes; the welcome
	// screen shows on the return. The test moves the last log-off an hour back, as an hour away.
	[Fact]
	public void Balls_refill_while_playing_and_while_away_with_a_welcome_back()
	{
		HostRun run = new HostRun();
		string playing = run.Play(HostRun.FirstRun("tap DropArea", "tap DropArea", "tap DropArea", "state", "wait 55", "state"));
		Assert.Contains("balls=7/10", playing);
		Assert.Contains("balls=8/10", playing);
		run.TimePasses("scene0::last_logoff", TimeSpan.FromHours(1));
		string output = run.Play("state", "tap WelcomeClose", "state");
		Assert.DoesNotContain("[Exception]", output);
		string[] back = HostRun.Lines(output, "state: ");
		Assert.Matches("^state: balls=10/10 .* showing=WelcomeScreen$", back[0]);
		Assert.Matches("^state: balls=10/10 ", back[1]);
		Assert.DoesNotContain("showing", back[1]);
	}
}
