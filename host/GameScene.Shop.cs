// The game scene's shop, effects, in-app purchases, free balls, ads.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_shop()
	{
	}
}
