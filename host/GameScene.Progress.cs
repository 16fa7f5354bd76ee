// The game scene's levels, level-up HUD, messages, missions, achievements, daily bonus, help star.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_progress()
	{
	}
}
