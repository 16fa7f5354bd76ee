// Stand-in for the Unity engine (UnityEngine): the engine's player loop and scene management, driven
// by the host through EngineHost (not a Unity API): scenes built in code, fixed-step frames, the
// messages Unity sends by reflection (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, ...),
// coroutines, Invoke, deferred Destroy, contacts delivered by the host, PlayerPrefs persistence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		const int DEFAULT_SEED = 12345;
		const double TIME_EPSILON = 1e-5;   // absorbs float drift when summing 1/30 s steps

		sealed class Invocation
		{
			internal MonoBehaviour m_owner;
			internal string m_method;
			internal double m_due;
			internal float m_rate;
			internal int m_frame;
			internal bool m_cancelled;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();           // creation order
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();   // creation order
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<Object> s_pending_destroys = new List<Object>();
		static readonly List<AsyncOperation> s_pending_loads = new List<AsyncOperation>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		static HashSet<KeyCode> s_keys_pressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> s_keys_down = new HashSet<KeyCode>();
		internal static System.Random s_random = new System.Random(DEFAULT_SEED);
		static bool s_loading;    // a scene is being built: Awake/OnEnable wait until it is done
		static bool s_in_frame;   // inside a frame, before its end-of-frame phase

		public static float FrameStep { get { return 1f / 30f; } }
		public static bool QuitRequested { get; internal set; }
		// GAME_OFFLINE set: the device has no network; unset: it is on a local network.
		public static NetworkReachability Reachability { get; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_OFFLINE"))
			? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		// Destroys every scene root not kept with DontDestroyOnLoad, then builds the scene. Awake and
		// OnEnable run for the new active objects, in creation order, once the builder returns.
		public static void LoadScene(string name)
		{
			Action build;
			if (!s_scenes.TryGetValue(name, out build))
				throw new ArgumentException("No scene registered as '" + name + "'");
			foreach (GameObject g in s_objects.ToArray())
				if (g.m_in_scene && g.m_transform.m_parent is null && !g.m_dont_destroy)
					destroy_now(g);
			s_loading = true;
			try
			{
				build();
			}
			finally
			{
				s_loading = false;
			}
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				refresh(b);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				run_frame();
		}

		static void run_frame()
		{
			Time.s_frame++;
			Time.s_delta = FrameStep * Time.s_time_scale;
			Time.s_time += Time.s_delta;
			Time.s_real += FrameStep;
			s_keys_down = s_keys_pressed;
			s_keys_pressed = new HashSet<KeyCode>();
			s_in_frame = true;
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				if (b.m_on && !b.m_started)
				{
					b.m_started = true;
					send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.m_on && b.m_started)
					send(b, "Update");
			resume_coroutines(false);
			run_invokes();
			s_in_frame = false;
			resume_coroutines(true);
			flush_destroys();
			foreach (AsyncOperation op in s_pending_loads.ToArray())
			{
				s_pending_loads.Remove(op);
				if (s_scenes.ContainsKey(op.m_scene))
					LoadScene(op.m_scene);
				else
					Debug.LogError("Level '" + op.m_scene + "' couldn't be loaded: no scene registered under that name");
				op.m_done = true;
			}
			s_keys_down.Clear();
		}

		// OnApplicationPause(paused) to every active scene script; pausing also saves PlayerPrefs.
		public static void Pause(bool paused)
		{
			broadcast("OnApplicationPause", paused);
			if (paused)
				PlayerPrefs.Save();
		}

		public static void Quit()
		{
			broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		static void broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.m_awoken && !b.m_ended && b.m_game_object.m_in_scene && b.m_game_object.activeInHierarchy)
					send(b, message, args);
		}

		// A root outside the scene: it and everything parented under it get no messages and are not
		// found by GameObject.Find until Instantiate puts a clone in the scene.
		public static GameObject CreatePrefab(string name)
		{
			GameObject g = new GameObject(name);
			g.m_in_scene = false;
			return g;
		}

		// A scene object by name or by path ("A/B/C"), inactive ones included.
		public static GameObject Find(string name) { return find(name, true); }

		internal static GameObject find(string name, bool include_inactive)
		{
			foreach (GameObject g in s_objects)
			{
				if (!g.m_in_scene || !(include_inactive || g.activeInHierarchy))
					continue;
				string path = g.m_name;
				for (Transform t = g.m_transform.m_parent; !(t is null); t = t.m_parent)
					path = t.m_game_object.m_name + "/" + path;
				if (path == name || path.EndsWith("/" + name) || "/" + path == name)
					return g;
			}
			return null;
		}

		public static IEnumerable<GameObject> SceneObjects { get { return s_objects.FindAll(g => g.m_in_scene); } }

		public static void PressKey(KeyCode key) { s_keys_pressed.Add(key); }

		// Unity's defaults for the unset serialized fields, as AddComponent gives them (data rows too).
		public static void ApplyDefaults(object o)
		{
			Component c = o as Component;
			string owner = c is null ? (o is Object ? ((Object)o).name : o.GetType().Name) : c.name;
			Serialization.apply_defaults(o, owner, c is null || c.m_game_object.m_in_scene, 0);
		}

		public static void Seed(int seed) { s_random = new System.Random(seed); }

		// OnCollisionEnter/OnCollisionExit (the message given) to both objects' scripts, each with a
		// Collision describing the other.
		public static void SendCollision(GameObject a, GameObject b, string message)
		{
			Collision to_a = new Collision(b, a), to_b = new Collision(a, b);
			deliver(a, message, to_a);
			deliver(b, message, to_b);
		}

		// OnTriggerEnter/OnTriggerStay/OnTriggerExit (the message given) to self's scripts.
		public static void SendTrigger(GameObject self, Collider other, string message) { deliver(self, message, other); }

		static void deliver(GameObject g, string message, object arg)
		{
			if (g && g.m_in_scene && g.activeInHierarchy)
				foreach (Component c in g.m_components.ToArray())
					if (c is MonoBehaviour)
						send(c, message, arg);
		}

		// ---- messages ----

		// Calls the named method (any access level, base classes included) with the arguments, or
		// without any if it takes none. A handler that throws is logged and the caller goes on.
		internal static bool send(object target, string name, params object[] args)
		{
			MethodInfo m = find_method(target.GetType(), name, args.Length);
			if (m == null && args.Length > 0)
				m = find_method(target.GetType(), name, 0);
			if (m == null)
				return false;
			invoke(target, m, m.GetParameters().Length == 0 ? null : args);
			return true;
		}

		static object invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				return null;
			}
		}

		static MethodInfo find_method(Type type, string name, int argc)
		{
			(Type, string, int) key = (type, name, argc);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
					{
						found = m;
						break;
					}
			s_methods[key] = found;
			return found;
		}

		// Brings a script's state in line with its object: Awake when the object is first active in
		// the scene, then OnEnable/OnDisable as it turns on and off; deactivation stops its coroutines.
		internal static void refresh(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b is null || s_loading || b.m_ended || b.m_destroyed)
				return;
			GameObject go = b.m_game_object;
			bool live = go.m_in_scene && go.activeInHierarchy;
			if (!live)
				stop_coroutines(b, x => true);
			if (live && !b.m_awoken)
			{
				b.m_awoken = true;
				send(b, "Awake");
			}
			bool on = go.m_in_scene && go.activeInHierarchy && b.enabled;   // again: Awake may change it
			if (on != b.m_on)
			{
				b.m_on = on;
				send(b, on ? "OnEnable" : "OnDisable");
			}
		}

		internal static void refresh_tree(GameObject go)
		{
			if (s_loading)
				return;
			foreach (GameObject g in go.tree())
				foreach (Component c in g.m_components.ToArray())
					refresh(c);
		}

		// ---- destroy ----

		internal static void destroy_later(Object o)
		{
			if (Object.alive(o))
				s_pending_destroys.Add(o);
		}

		static void flush_destroys()
		{
			while (s_pending_destroys.Count > 0)
			{
				Object[] batch = s_pending_destroys.ToArray();
				s_pending_destroys.Clear();
				foreach (Object o in batch)
					destroy_now(o);
			}
		}

		static void destroy_now(Object o)
		{
			if (!Object.alive(o))
				return;
			GameObject go = o as GameObject;
			Component component = o as Component;
			if (component is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
				return;
			}
			if (!(component is null))
			{
				end(component);
				remove(component.m_game_object.m_components, component);
			}
			if (go is null)
			{
				o.m_destroyed = true;
				return;
			}
			List<GameObject> tree = go.tree();
			foreach (GameObject g in tree)
				foreach (Component c in g.m_components.ToArray())
					end(c);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components)
					c.m_destroyed = true;
				g.m_destroyed = true;
				remove(s_objects, g);
			}
			if (!(go.m_transform.m_parent is null))
				remove(go.m_transform.m_parent.m_children, go.m_transform);
		}

		// OnDisable and OnDestroy as Unity sends them; its coroutines and invokes end with it.
		static void end(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b is null || b.m_ended)
				return;
			b.m_ended = true;
			if (b.m_on)
			{
				b.m_on = false;
				send(b, "OnDisable");
			}
			if (b.m_awoken)
				send(b, "OnDestroy");
			stop_coroutines(b, x => true);
			cancel_invokes(b);
			remove(s_behaviours, b);
		}

		internal static void remove<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
				list.RemoveAt(i);
		}

		// ---- coroutines ----

		internal static Coroutine start_coroutine(MonoBehaviour owner, string method, object value)
		{
			MethodInfo m = find_method(owner.GetType(), method, 1) ?? find_method(owner.GetType(), method, 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + method + "' couldn't be started!");
				return null;
			}
			return start_coroutine(owner, invoke(owner, m, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator, method);
		}

		// Runs the routine at once up to its first yield.
		internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.m_game_object.m_in_scene || !owner.m_game_object.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_method = method;
			s_coroutines.Add(c);
			advance(c);
			return c;
		}

		internal static void stop_coroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_coroutines)
				if (ReferenceEquals(c.m_owner, owner) && which(c))
					c.m_done = true;
		}

		static void advance(Coroutine c)
		{
			object yielded;
			try
			{
				if (!c.m_routine.MoveNext())
				{
					finish(c);
					return;
				}
				yielded = c.m_routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				finish(c);
				return;
			}
			if (c.m_done)
				return;
			if (yielded is IEnumerator)
				yielded = c.m_owner.StartCoroutine((IEnumerator)yielded);
			c.m_wait = yielded;
			c.m_frame = Time.s_frame;
			if (yielded is WaitForSeconds)
				c.m_until = Time.s_time + ((WaitForSeconds)yielded).m_seconds;
			if (yielded is WaitForEndOfFrame)
				c.m_end_of_frame = s_in_frame ? Time.s_frame : Time.s_frame + 1;
		}

		// A coroutine waiting for this one goes on at once.
		static void finish(Coroutine c)
		{
			c.m_done = true;
			foreach (Coroutine waiting in s_coroutines.ToArray())
				if (ReferenceEquals(waiting.m_wait, c) && !waiting.m_done && Time.s_frame > waiting.m_frame)
					advance(waiting);
		}

		// Resumes the coroutines whose wait is over: the end-of-frame ones, or all others.
		static void resume_coroutines(bool end_of_frame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (!c.m_done && (end_of_frame ? c.m_wait is WaitForEndOfFrame && c.m_end_of_frame <= Time.s_frame : !(c.m_wait is WaitForEndOfFrame) && ready(c)))
					advance(c);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		static bool ready(Coroutine c)
		{
			if (Time.s_frame <= c.m_frame)
				return false;
			if (c.m_wait is WaitForSeconds)
				return Time.s_time + TIME_EPSILON >= c.m_until;
			if (c.m_wait is Coroutine)
				return ((Coroutine)c.m_wait).m_done;
			if (c.m_wait is WWW)
				return ((WWW)c.m_wait).isDone;
			if (c.m_wait is AsyncOperation)
				return ((AsyncOperation)c.m_wait).isDone;
			return true;   // null, WaitForFixedUpdate, anything else: the next frame
		}

		// ---- Invoke ----

		internal static void add_invoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			Invocation i = new Invocation();
			i.m_owner = owner;
			i.m_method = method;
			i.m_due = Time.s_time + delay;
			i.m_rate = rate;
			i.m_frame = Time.s_frame;
			s_invokes.Add(i);
		}

		static void cancel_invokes(MonoBehaviour owner)
		{
			foreach (Invocation i in s_invokes)
				if (ReferenceEquals(i.m_owner, owner))
					i.m_cancelled = true;
		}

		static void run_invokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
				while (!i.m_cancelled && Time.s_frame > i.m_frame && Time.s_time + TIME_EPSILON >= i.m_due)
				{
					if (i.m_rate > 0f)
						i.m_due += i.m_rate;
					else
						i.m_cancelled = true;
					if (!send(i.m_owner, i.m_method))
						Debug.LogError("Trying to Invoke method: " + i.m_owner.GetType().Name + "." + i.m_method + " couldn't be called.");
				}
			s_invokes.RemoveAll(i => i.m_cancelled);
		}

		// ---- scene loading from the game (Application.LoadLevelAsync) ----

		internal static AsyncOperation load_async(string name)
		{
			AsyncOperation op = new AsyncOperation();
			op.m_scene = name;
			s_pending_loads.Add(op);
			return op;
		}
	}
}
