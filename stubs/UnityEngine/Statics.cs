// Stand-in for the Unity engine (UnityEngine): the static services the scripts call: Time (fixed
// frame step), Debug (one console line a message), Application, Input, Screen, SystemInfo,
// Handheld, Profiler, Resources, TouchScreenKeyboard, GeometryUtility and Physics (data only).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_real;
		internal static float s_delta, s_time_scale = 1f;
		internal static int s_frame;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_delta; } }
		public static float smoothDeltaTime { get { return s_delta; } }
		public static float timeScale { get { return s_time_scale; } set { s_time_scale = value; } }
		public static float realtimeSinceStartup { get { return (float)s_real; } }
		public static float fixedDeltaTime { get { return EngineHost.FrameStep; } }   // one fixed step a frame
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }   // a release build
		public static void Log(object message) { write("Log", message); }
		public static void LogWarning(object message) { write("Warning", message); }
		public static void LogError(object message) { write("Error", message); }

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				write("Assert", "Assertion failed: " + message);
		}

		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace ?? "";
			int end = trace.IndexOf('\n');
			write("Exception", exception.GetType().Name + ": " + exception.Message + " " + (end < 0 ? trace : trace.Substring(0, end)).Trim());
		}

		static void write(string kind, object message)
		{
			Console.WriteLine("[" + kind + "] " + (message == null ? "Null" : message.ToString().Replace("\r", "").Replace('\n', ' ')));
		}
	}

	public static class Application
	{
		public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		// GAME_DATA_DIR, else ~/.pegboard-game; created on demand.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify), ".pegboard-game");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			Debug.Log("Application.Quit()");
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

		// At the end of the frame: the scene the host registered under that name replaces this one.
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.load_async(levelName); }
	}

	// No touches and no mouse; a key is down for the one frame after EngineHost.PressKey.
	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.s_keys_down.Contains(key); }
	}

	public struct Touch
	{
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	// The size is settable by the host.
	public static class Screen
	{
		public static int width { get; set; } = 480;
		public static int height { get; set; } = 800;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	// Settable by the host.
	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in device";
		public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";
		public static string operatingSystem { get; set; } = "Android OS 4.4.2 / API-19";
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie " + path);
			return true;
		}
	}

	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	// No resources are in this build: a folder holds nothing.
	public static class Resources
	{
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }
	}

	public sealed class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.frustum_planes(); }
	}

	// Data only: contacts come from the host (EngineHost.SendCollision/SendTrigger); rays hit nothing.
	public static class Physics
	{
		internal static readonly Vector3 DEFAULT_GRAVITY = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity { get; set; } = DEFAULT_GRAVITY;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
