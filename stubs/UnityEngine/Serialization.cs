// Stand-in for the Unity engine (UnityEngine): what Unity's serialization does for the scripts:
// Instantiate's copy of a hierarchy (serialized fields copied, references into the copy remapped)
// and the defaults an unset serialized field gets, with blank placeholders for missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MAX_DEPTH = 7;                // nesting of data classes, arrays and lists, as Unity
		const int MAX_PLACEHOLDER_DEPTH = 2;    // placeholders inside placeholders
		static int s_placeholder_depth;

		// A new instance; its constructor runs when it has a parameterless one.
		internal static object create(Type type)
		{
			bool has_constructor = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			return has_constructor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
		}

		// Public or [SerializeField], not static, not readonly, not [NonSerialized], not a delegate.
		static IEnumerable<FieldInfo> serialized_fields(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						yield return f;
		}

		// A [Serializable] class or struct of the scripts' own (not an engine object, not a System type).
		static bool is_data(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !t.IsArray
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.Namespace ?? "").StartsWith("System");
		}

		static bool is_list(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool is_vector(Type t) { return t.IsArray && t.GetArrayRank() == 1; }

		internal static Object instantiate(Object original)
		{
			if (!Object.alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component component = original as Component;
			GameObject source = component is null ? original as GameObject : component.m_game_object;
			if (source is null)
				return original.clone_asset();
			Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> originals = new List<Component>();
			GameObject root = clone(source, null, map, originals);
			foreach (Component c in originals)
				copy_fields(c, map[c], map, 0);
			root.m_name = source.m_name + "(Clone)";
			root.m_transform.m_local_position = source.m_transform.position;
			root.m_transform.m_local_rotation = source.m_transform.rotation;
			EngineHost.refresh_tree(root);
			return component is null ? root : map[component];
		}

		// The objects and components of the hierarchy (new components: constructors run, fields not
		// yet copied), recorded in map; the clone is in the scene.
		static GameObject clone(GameObject source, Transform parent, Dictionary<object, Object> map, List<Component> originals)
		{
			GameObject go = new GameObject(source.m_name);
			go.m_active_self = source.m_active_self;
			go.m_tag = source.m_tag;
			go.layer = source.layer;
			Transform t = go.m_transform, st = source.m_transform;
			t.m_local_position = st.m_local_position;
			t.m_local_rotation = st.m_local_rotation;
			t.m_local_scale = st.m_local_scale;
			if (!(parent is null))
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.m_components)
				if (!(c is Transform))
				{
					map[c] = go.add_component(c.GetType());
					originals.Add(c);
				}
			foreach (Transform child in st.m_children)
				clone(child.m_game_object, t, map, originals);
			return go;
		}

		static void copy_fields(object from, object to, Dictionary<object, Object> map, int depth)
		{
			foreach (FieldInfo f in serialized_fields(from.GetType()))
				f.SetValue(to, copy(f.GetValue(from), map, depth));
		}

		// Objects inside the copied hierarchy map to their copies, other objects stay; arrays, lists
		// and data classes are copied deeply; anything else is kept.
		static object copy(object value, Dictionary<object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object mapped;
			if (value is Object)
				return map.TryGetValue(value, out mapped) ? mapped : value;
			Type t = value.GetType();
			if (depth >= MAX_DEPTH)
				return value;
			if (is_vector(t))
			{
				Array from = (Array)value, to = Array.CreateInstance(t.GetElementType(), from.Length);
				for (int i = 0; i < from.Length; i++)
					to.SetValue(copy(from.GetValue(i), map, depth + 1), i);
				return to;
			}
			if (is_list(t))
			{
				IList to = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					to.Add(copy(item, map, depth + 1));
				return to;
			}
			if (is_data(t))
			{
				object to = create(t);
				copy_fields(value, to, map, depth + 1);
				return to;
			}
			return value;
		}

		// Each unset serialized field gets Unity's default: "", an empty array or list, a new data
		// class instance (given the same defaults), or a placeholder for an engine/UI-library object.
		internal static void apply_defaults(object o, string owner, bool in_scene, int depth)
		{
			foreach (FieldInfo f in serialized_fields(o.GetType()))
			{
				if (f.GetValue(o) != null)
					continue;
				Type t = f.FieldType;
				string name = owner + "." + f.Name;
				object value = null;
				if (t == typeof(string))
					value = "";
				else if (is_vector(t))
					value = Array.CreateInstance(t.GetElementType(), 0);
				else if (is_list(t))
					value = Activator.CreateInstance(t);
				else if (typeof(Object).IsAssignableFrom(t))
					value = placeholder(t, name, in_scene);
				else if (is_data(t) && depth < MAX_DEPTH)
				{
					value = create(t);
					apply_defaults(value, name, in_scene, depth + 1);
				}
				if (value != null)
					f.SetValue(o, value);
			}
		}

		// Only for concrete types of this assembly (engine or UI library), not the bare bases: a
		// component on a new root object named "<owner>.<field>" in the owner's world, a bare
		// object, or a new asset.
		static Object placeholder(Type t, string name, bool in_scene)
		{
			// A panel manager is UI logic, not art: unset, it stays null (a change-panel button then
			// uses the scene's first manager).
			if (t.Assembly != typeof(Object).Assembly || t.IsAbstract || t == typeof(Object) || t == typeof(Component)
				|| t == typeof(Behaviour) || t == typeof(MonoBehaviour) || typeof(global::UIPanelManager).IsAssignableFrom(t))
				return null;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
			{
				Object asset = (Object)create(t);
				asset.m_name = name;
				return asset;
			}
			if (s_placeholder_depth >= MAX_PLACEHOLDER_DEPTH)
				return null;
			GameObject go = new GameObject(name);
			go.m_in_scene = in_scene;
			if (t == typeof(GameObject))
			{
				go.AddComponent<MeshRenderer>();   // art renders, blank here
				return go;
			}
			if (t == typeof(Transform))
				return go.m_transform;
			s_placeholder_depth++;
			try
			{
				return go.AddComponent(t);
			}
			finally
			{
				s_placeholder_depth--;
			}
		}
	}
}
