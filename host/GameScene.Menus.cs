// The game scene's pop-out menu, options, help, social, exit pop-up, cheat menu.
using UnityEngine;
using static SceneBuild;

public static partial class GameScene
{
	private static void build_menus()
	{
	}
}
