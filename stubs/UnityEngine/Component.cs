// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (coroutines,
// Invoke) and Transform (hierarchy and local/world position, rotation and scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_game_object;

		public GameObject gameObject { get { return m_game_object; } }
		public Transform transform { get { return m_game_object.m_transform; } }
		public string tag { get { return m_game_object.m_tag; } }
		public bool CompareTag(string tag) { return m_game_object.m_tag == tag; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() { return m_game_object.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_game_object.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_game_object.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_game_object.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; EngineHost.refresh(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_on, m_started, m_ended;   // Awake sent; OnEnable sent (and no OnDisable since); Start sent; being destroyed

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.start_coroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) { return EngineHost.start_coroutine(this, methodName, value); }
		public void StopCoroutine(string methodName) { EngineHost.stop_coroutines(this, c => c.m_method == methodName); }
		public void StopAllCoroutines() { EngineHost.stop_coroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineHost.add_invoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.add_invoke(this, methodName, time, repeatRate); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_local_position = Vector3.zero;
		internal Quaternion m_local_rotation = Quaternion.identity;
		internal Vector3 m_local_scale = Vector3.one;

		public Vector3 localPosition { get { return m_local_position; } set { m_local_position = value; } }
		public Quaternion localRotation { get { return m_local_rotation; } set { m_local_rotation = value; } }
		public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; } }
		public Vector3 localEulerAngles { set { m_local_rotation = Quaternion.Euler(value); } }   // only written by callers

		public Vector3 position
		{
			get { return m_parent is null ? m_local_position : m_parent.to_world(m_local_position); }
			set { m_local_position = m_parent is null ? value : m_parent.to_local(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent is null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return m_parent is null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// A point in this transform's space to world space, and back.
		Vector3 to_world(Vector3 p)
		{
			Vector3 r = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, p);
			return m_parent is null ? r : m_parent.to_world(r);
		}

		Vector3 to_local(Vector3 world)
		{
			Vector3 p = Quaternion.Inverse(m_local_rotation) * ((m_parent is null ? world : m_parent.to_local(world)) - m_local_position);
			return new Vector3(divide(p.x, m_local_scale.x, 0f), divide(p.y, m_local_scale.y, 0f), divide(p.z, m_local_scale.z, 0f));
		}

		static float divide(float a, float b, float if_zero) { return b == 0f ? if_zero : a / b; }

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				for (Transform t = value; !(t is null); t = t.m_parent)
					if (ReferenceEquals(t, this))
						return;
				Vector3 world_position = position, world_scale = lossyScale;
				Quaternion world_rotation = rotation;
				if (!(m_parent is null))
					EngineHost.remove(m_parent.m_children, this);
				m_parent = value;
				if (!(value is null))
				{
					value.m_children.Add(this);
					foreach (GameObject g in m_game_object.tree())
						g.m_in_scene = value.m_game_object.m_in_scene;
				}
				position = world_position;
				rotation = world_rotation;
				Vector3 s = m_parent is null ? Vector3.one : m_parent.lossyScale;
				m_local_scale = new Vector3(divide(world_scale.x, s.x, m_local_scale.x), divide(world_scale.y, s.y, m_local_scale.y), divide(world_scale.z, s.z, m_local_scale.z));
				EngineHost.refresh_tree(m_game_object);
			}
		}

		public int childCount { get { return m_children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// A child by name, or a descendant by relative path ("a/b"), inactive ones included.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.m_children.Find(c => c.m_game_object.m_name == part);
				if (t is null)
					return null;
			}
			return t;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_local_rotation = m_local_rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
