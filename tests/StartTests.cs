// The start (J1-J5): boot, restoring saved progress, pause and resume, ball refill, the first run.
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
}
