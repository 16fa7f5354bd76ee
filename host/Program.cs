// The start: does what Unity does for this game and no more. It registers the two scenes, loads the
// loading scene (whose LoadingScreen loads the game scene), runs frames with the engine's fixed step,
// and turns each typed line into a touch, a physics contact, a key or a number of frames.
using System;
using UnityEngine;

public static class HostProgram
{
	public static int Main(string[] args)
	{
		int seed = Environment.TickCount;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seed")
				seed = int.Parse(args[i + 1]);
		}
		EngineHost.Seed(seed);
		EngineHost.RegisterScene(LoadingScene.NAME, LoadingScene.build);
		EngineHost.RegisterScene(GameScene.NAME, GameScene.build);
		EngineHost.LoadScene(LoadingScene.NAME);
		Commands.wait_for_game_scene();

		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!Commands.run(line))
				break;
		}
		// Leaving, by the quit command, the end of input or the game's own Application.Quit.
		EngineHost.Quit();
		Console.WriteLine("quit");
		return 0;
	}
}
