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
}
