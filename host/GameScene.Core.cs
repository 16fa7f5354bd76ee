// The game scene's board, balls, buckets, items, pop-ups, sound, welcome screen, tutorial, respawn pop-up.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_core()
	{
	}
}
