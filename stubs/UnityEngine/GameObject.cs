// Stand-in for the Unity engine (UnityEngine): GameObject, with its active flags, tag, layer,
// components (lookup, AddComponent honouring [RequireComponent]), SendMessage and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly Transform m_transform;
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active_self = true;
		internal bool m_in_scene = true;      // false for prefabs (EngineHost.CreatePrefab) and their children
		internal bool m_dont_destroy;
		internal string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_game_object = this;
			m_components.Add(m_transform);
			EngineHost.s_objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public int layer { get; set; }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeInHierarchy
		{
			get { return m_active_self && (m_transform.m_parent is null || m_transform.m_parent.m_game_object.activeInHierarchy); }
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			m_active_self = value;
			EngineHost.refresh_tree(this);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (GameObject g in tree())
				g.m_active_self = state;
			EngineHost.refresh_tree(this);
		}

		// This object and every descendant, parents before children.
		internal List<GameObject> tree()
		{
			List<GameObject> list = new List<GameObject>();
			add_tree(list);
			return list;
		}

		void add_tree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in m_transform.m_children)
				child.m_game_object.add_tree(list);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		// As Unity: only components on active objects, this one first.
		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			foreach (GameObject g in tree())
				if (g.activeInHierarchy)
					foreach (Component c in g.m_components)
						if (c is T)
							found.Add((T)(object)c);
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_type) == null)
					AddComponent(r.m_type);
			Component c = add_component(componentType);
			Serialization.apply_defaults(c, m_name, m_in_scene, 0);
			EngineHost.refresh(c);
			return c;
		}

		// Creates and attaches a component: its constructor runs, no defaults and no messages.
		internal Component add_component(Type type)
		{
			Component c = (Component)Serialization.create(type);
			c.m_game_object = this;
			m_components.Add(c);
			if (c is MonoBehaviour)
				EngineHost.s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		public void SendMessage(string methodName, object value) { send_message(methodName, new object[] { value }); }

		// Calls the method of that name (with the value, or without arguments) on every script here.
		void send_message(string methodName, object[] args)
		{
			bool received = false;
			if (m_in_scene && activeInHierarchy)
				foreach (Component c in m_components.ToArray())
					if (c is MonoBehaviour && EngineHost.send(c, methodName, args))
						received = true;
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// An active scene object by name or by path ("A/B/C").
		public static GameObject Find(string name) { return EngineHost.find(name, false); }
	}
}
