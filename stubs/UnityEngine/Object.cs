// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's
// null semantics (a destroyed object equals null and converts to false), Instantiate, Destroy
// (deferred to the end of the frame) and DontDestroyOnLoad; and the attributes the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;

		// A component's name is its GameObject's name.
		public string name
		{
			get { GameObject go = (this as Component)?.m_game_object; return go is null ? m_name : go.m_name; }
			set { GameObject go = (this as Component)?.m_game_object; if (go is null) m_name = value; else go.m_name = value; }
		}

		internal static bool alive(Object o) { return !(o is null) && !o.m_destroyed; }

		public static implicit operator bool(Object exists) { return alive(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool lx = alive(x), ly = alive(y);
			return lx && ly ? ReferenceEquals(x, y) : lx == ly;
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && !alive(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Clones a GameObject's hierarchy (a component: its GameObject's, returning the clone's
		// matching component) into the scene; any other object is copied.
		public static Object Instantiate(Object original) { return Serialization.instantiate(original); }

		internal Object clone_asset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_name = m_name + "(Clone)";
			return copy;
		}

		public static void Destroy(Object obj) { EngineHost.destroy_later(obj); }

		// Every component of the type on an active scene object.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in EngineHost.SceneObjects)
				if (g.activeInHierarchy)
					found.AddRange(g.m_components.FindAll(c => type.IsInstanceOfType(c) && alive(c)));
			return found.ToArray();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_game_object;
			if (go is null)
				return;
			Transform t = go.m_transform;
			while (!(t.m_parent is null))
				t = t.m_parent;
			t.m_game_object.m_dont_destroy = true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_type;

		public RequireComponent(Type requiredComponent) { m_type = requiredComponent; }
	}
}
