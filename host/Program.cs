// The start: does what Unity does for this game and no more. It registers the two scenes, loads the
// loading scene (whose LoadingScreen loads the game scene), runs frames with the engine's fixed step,
// and turns each typed line into a touch, a physics contact, a key or a number of frames.
using System;
using UnityEngine;

public static class HostProgram
{
	public static int Main(string[] args)
	{
		start(args);
		string line;
		while ((line = Console.ReadLine()) != null && run(line))
		{
		}
		leave();
		return 0;
	}

	public static void start(string[] args)
	{
		int seed = Environment.TickCount;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seed")
				seed = int.Parse(args[i + 1]);
		}
		EngineHost.Seed(seed);
		// The device's model, a setting of the device the game runs on.
		SystemInfo.deviceModel = Environment.GetEnvironmentVariable("GAME_DEVICE_MODEL") ?? SystemInfo.deviceModel;
		// Its screen's size in pixels, WIDTHxHEIGHT.
		string[] size = (Environment.GetEnvironmentVariable("GAME_SCREEN_SIZE") ?? "").Split('x');
		if (size.Length == 2)
		{
			Screen.width = int.Parse(size[0]);
			Screen.height = int.Parse(size[1]);
		}
		EngineHost.RegisterScene(LoadingScene.NAME, LoadingScene.build);
		EngineHost.RegisterScene(GameScene.NAME, GameScene.build);
		EngineHost.LoadScene(LoadingScene.NAME);
		Commands.wait_for_game_scene();
	}

	// One typed line; false once the player quits or the game has asked to quit.
	public static bool run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return !EngineHost.QuitRequested;
		Console.WriteLine("> " + line);
		return Commands.run(line) && !EngineHost.QuitRequested;
	}

	// Leaving, by the quit line, the end of input or the game's own Application.Quit.
	public static void leave()
	{
		EngineHost.Quit();
		Console.WriteLine("quit");
	}
}
