// Runs the start (host/) as a player would, with its own data folder, fed typed lines: as a separate
// process (Play), or inside this test process in an assembly context of its own (Session), so that a
// test can also make the calls that only tests may make to the stand-ins.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;

public sealed class HostRun
{
	private static readonly string s_bin = Path.GetDirectoryName(typeof(HostRun).Assembly.Location);
	private static readonly object s_console = new object();

	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());

	// Settings of the device and store the game runs on (environment variables of Play's process).
	public readonly System.Collections.Generic.Dictionary<string, string> Env = new System.Collections.Generic.Dictionary<string, string>();

	// A first run's lines: the tutorial, whose close button shows after 10 s, is closed first.
	public static string[] FirstRun(params string[] lines)
	{
		return new[] { "wait 10", "tap TutorialClose" }.Concat(lines).ToArray();
	}

	// The lines printed that start with `start` ("state: " for the state lines), in order.
	public static string[] Lines(string output, string start)
	{
		return output.Split('\n').Where(l => l.StartsWith(start)).ToArray();
	}

	// The device's clock moves on: a time the game saved (as `key`_top and `key`_bot) is moved back.
	public void TimePasses(string key, TimeSpan time)
	{
		EditSavedInts(ints => MoveBack(k => (int)ints[k], (k, v) => ints[k] = v, key, time));
	}

	// A saved time (`key`_top and `key`_bot, read and written through `get` and `set`) moved back.
	public static void MoveBack(Func<string, int> get, Action<string, int> set, string key, TimeSpan time)
	{
		long saved = ((long)get(key + "_top") << 32) | (uint)get(key + "_bot");
		saved -= time.Ticks;
		set(key + "_top", (int)(saved >> 32));
		set(key + "_bot", (int)(uint)saved);
	}

	// Between two runs, `edit` changes the whole numbers the game saved (PlayerPrefs' ints).
	public void EditSavedInts(Action<JsonNode> edit)
	{
		EditSaved("ints", edit);
	}

	// Between two runs, `edit` changes the saved values of one kind ("ints", "floats", "strings").
	public void EditSaved(string kind, Action<JsonNode> edit)
	{
		string file = Path.Combine(DataDir, "PlayerPrefs.json");
		JsonNode prefs = JsonNode.Parse(File.ReadAllText(file));
		edit(prefs[kind]);
		File.WriteAllText(file, prefs.ToJsonString());
	}

	// Starts the game, types the lines, and returns everything it printed.
	public string Play(params string[] lines)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(s_bin, "host.dll") + "\" --seed 1")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		info.Environment["GAME_DATA_DIR"] = DataDir;
		foreach (System.Collections.Generic.KeyValuePair<string, string> setting in Env)
			info.Environment[setting.Key] = setting.Value;
		using (Process p = Process.Start(info))
		{
			System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
			foreach (string line in lines)
				p.StandardInput.WriteLine(line);
			p.StandardInput.Close();
			p.WaitForExit();
			return output.Result;
		}
	}

	// The game in this process, with fresh statics; `call` runs between typed lines and may call the
	// stand-ins' test-only members through `Invoke`. Returns everything printed.
	public string Session(Action<Session> script)
	{
		lock (s_console)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			string data_dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			GameContext context = new GameContext();
			try
			{
				Console.SetOut(output);
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
				Session session = new Session(context);
				session.Invoke("HostProgram", "start", (object)new[] { "--seed", "1" });
				script(session);
				session.Invoke("HostProgram", "leave");
			}
			finally
			{
				Console.SetOut(console);
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", data_dir);
				context.Unload();
			}
			return output.ToString();
		}
	}
}

// Loads the host, the game and the stand-ins afresh, so each session has its own statics.
public sealed class GameContext : AssemblyLoadContext
{
	public GameContext() : base("game", true)
	{
	}

	protected override Assembly Load(AssemblyName name)
	{
		string path = Path.Combine(Path.GetDirectoryName(typeof(HostRun).Assembly.Location), name.Name + ".dll");
		return name.Name == "host" || name.Name == "Game" || name.Name == "Stubs" ? LoadFromAssemblyPath(path) : null;
	}
}

public sealed class Session
{
	private readonly AssemblyLoadContext m_context;

	public Session(AssemblyLoadContext context)
	{
		m_context = context;
	}

	public void Type(params string[] lines)
	{
		foreach (string line in lines)
			Invoke("HostProgram", "run", line);
	}

	// A public static method of a type in the host, the game or the stand-ins, in this session.
	public object Invoke(string type, string method, params object[] args)
	{
		foreach (string dll in new[] { "host", "Game", "Stubs" })
		{
			Type t = load(dll).GetType(type);
			if (t != null)
				return t.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
		}
		throw new ArgumentException("No type " + type);
	}

	private Assembly load(string name)
	{
		return m_context.LoadFromAssemblyName(new AssemblyName(name));
	}
}
