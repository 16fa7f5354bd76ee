// The project's own Singleton<T>, absent from the first commit, written from its callers: one shared instance per type, made on first use.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A plain class gets one instance made with new T(). A component type hands back the scene's own
/// instance, found through the type's static get_instance() as the managers declare it; without
/// one, a new object carrying the component is made and kept across scene loads.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T s_instance = null;

	public static T Instance
	{
		get
		{
			instantiate();
			return s_instance;
		}
	}

	public static void instantiate()
	{
		// A destroyed component counts as absent, so the next use finds or makes a live one.
		if (s_instance is UnityEngine.Object && !(s_instance as UnityEngine.Object))
		{
			s_instance = null;
		}

		if (s_instance != null)
		{
			return;
		}

		if (!typeof(Component).IsAssignableFrom(typeof(T)))
		{
			s_instance = new T();
			return;
		}

		MethodInfo get_instance = typeof(T).GetMethod("get_instance", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
		if (get_instance != null)
		{
			s_instance = get_instance.Invoke(null, null) as T;
		}

		if (s_instance == null || !(s_instance as UnityEngine.Object))
		{
			GameObject owner = new GameObject(typeof(T).Name);
			UnityEngine.Object.DontDestroyOnLoad(owner);
			s_instance = owner.AddComponent(typeof(T)) as T;
		}
	}
}
