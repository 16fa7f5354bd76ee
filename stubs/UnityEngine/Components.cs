// Stand-in for the Unity engine (UnityEngine): the built-in components the scripts use. They hold
// their values; nothing is drawn, heard or simulated. With nothing to show, a played sound,
// animation or particle effect ends after the frame it started in (a looping sound plays on).
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_enabled = true;
		[SerializeField] Material m_material;
		bool m_material_is_own;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		// As Unity: the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_material_is_own && !(m_material is null))
					m_material = (Material)Instantiate(m_material);
				m_material_is_own = true;
				return m_material;
			}
			set { m_material = value; m_material_is_own = true; }
		}

		public Material sharedMaterial { get { return m_material; } set { m_material = value; m_material_is_own = false; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[0];

		public void SetVertexCount(int count) { System.Array.Resize(ref m_positions, count); }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		[SerializeField] string m_text;

		public string text { get { return m_text; } set { m_text = value; } }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_clip;
		[SerializeField] float m_volume = 1f;
		[SerializeField] bool m_mute, m_loop;
		[SerializeField] int m_priority = 128;
		int m_play_frame = Playback.NEVER;

		public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
		public float volume { get { return m_volume; } set { m_volume = value; } }
		public bool mute { get { return m_mute; } set { m_mute = value; } }
		public bool loop { get { return m_loop; } set { m_loop = value; } }
		public int priority { get { return m_priority; } set { m_priority = value; } }
		public bool isPlaying { get { return m_play_frame != Playback.NEVER && (m_loop || Playback.this_frame(m_play_frame)); } }
		public void Play() { m_play_frame = Time.s_frame; }
		public void Stop() { m_play_frame = Playback.NEVER; }
		/// <summary>
		/// Does nothing in this stub; Unity plays the clip once through this source.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Animation : Behaviour
	{
		int m_play_frame = Playback.NEVER;

		public bool isPlaying { get { return Playback.this_frame(m_play_frame); } }
		public bool Play() { m_play_frame = Time.s_frame; return true; }
		/// <summary>
		/// The name is ignored and true is always returned; Unity plays the named clip and returns
		/// false when there is none.
		/// </summary>
		public bool Play(string animation) { return Play(); }
		public bool Play(string animation, PlayMode mode) { return Play(); }
		public void Stop() { m_play_frame = Playback.NEVER; }
		public AnimationClip GetClip(string name) { return null; }   // no clips here
	}

	public class ParticleSystem : Component
	{
		int m_play_frame = Playback.NEVER;

		public void Play() { Play(true); }
		public void Stop() { Stop(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in systems(withChildren))
				p.m_play_frame = Time.s_frame;
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in systems(withChildren))
				p.m_play_frame = Playback.NEVER;
		}

		/// <summary>
		/// Empty here; Unity removes the system's live particles.
		/// </summary>
		public void Clear(bool withChildren) { }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in systems(withChildren))
				if (Playback.this_frame(p.m_play_frame))
					return true;
			return false;
		}

		ParticleSystem[] systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this }; }
	}

	// The legacy particle emitter.
	public class ParticleEmitter : Component
	{
		[SerializeField] float m_min_emission, m_max_emission;
		[SerializeField] bool m_emit = true;

		public float minEmission { get { return m_min_emission; } set { m_min_emission = value; } }
		public float maxEmission { get { return m_max_emission; } set { m_max_emission = value; } }
		public bool emit { get { return m_emit; } set { m_emit = value; } }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity's default camera values, fixed here since the stub offers no way to change the
		/// field of view or clip planes.
		/// </summary>
		const float FIELD_OF_VIEW = 60f, NEAR = 0.3f, FAR = 1000f;

		[SerializeField] float m_orthographic_size = 5f;
		[SerializeField] bool m_orthographic;

		public float orthographicSize { get { return m_orthographic_size; } set { m_orthographic_size = value; } }
		public bool isOrthoGraphic { get { return m_orthographic; } set { m_orthographic = value; } }

		// The first enabled scene camera tagged MainCamera, else the first scene camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject g in EngineHost.s_objects)
				{
					Camera c = g.m_in_scene && g.activeInHierarchy ? g.GetComponent<Camera>() : null;
					if (c is null)
						continue;
					if (c.enabled && g.m_tag == "MainCamera")
						return c;
					// With no enabled camera tagged MainCamera this falls back to an active scene
					// camera, even a disabled or untagged one, where Unity returns null.
					if (first is null)
						first = c;
				}
				return first;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = 2f * position.x / Screen.width - 1f, y = 2f * position.y / Screen.height - 1f;
			Transform t = transform;
			if (m_orthographic)
				return new Ray(t.position + t.rotation * new Vector3(x * m_orthographic_size * aspect, y * m_orthographic_size, NEAR), t.rotation * Vector3.forward);
			return new Ray(t.position, t.rotation * new Vector3(x * tan_half_fov * aspect, y * tan_half_fov, 1f));
		}

		static float aspect { get { return (float)Screen.width / Screen.height; } }
		static float tan_half_fov { get { return (float)System.Math.Tan(FIELD_OF_VIEW * System.Math.PI / 360.0); } }

		// Left, right, bottom, top, near, far; normals point inwards.
		internal Plane[] frustum_planes()
		{
			Vector3 p = transform.position;
			Quaternion r = transform.rotation;
			Vector3[] normals, points;
			if (m_orthographic)
			{
				float h = m_orthographic_size, w = h * aspect;
				normals = new Vector3[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down };
				points = new Vector3[] { new Vector3(-w, 0f, 0f), new Vector3(w, 0f, 0f), new Vector3(0f, -h, 0f), new Vector3(0f, h, 0f) };
			}
			else
			{
				float tv = tan_half_fov, th = tv * aspect;
				normals = new Vector3[] { new Vector3(1f, 0f, th), new Vector3(-1f, 0f, th), new Vector3(0f, 1f, tv), new Vector3(0f, -1f, tv) };
				points = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
			}
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 4; i++)
				planes[i] = new Plane(r * normals[i], p + r * points[i]);
			planes[4] = new Plane(r * Vector3.forward, p + r * new Vector3(0f, 0f, NEAR));
			planes[5] = new Plane(r * Vector3.back, p + r * new Vector3(0f, 0f, FAR));
			return planes;
		}
	}

	// Physics as data: forces are only recorded (m_force), nothing moves by itself.
	public class Rigidbody : Component
	{
		[SerializeField] bool m_is_kinematic;
		[SerializeField] bool m_use_gravity = true;
		internal Vector3 m_force;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get { return m_is_kinematic; } set { m_is_kinematic = value; } }
		public bool useGravity { get { return m_use_gravity; } set { m_use_gravity = value; } }
		public void AddForce(Vector3 force) { m_force += force; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			// Applies the whole force away from the explosion at any distance; Unity weakens it
			// with distance and gives none beyond explosionRadius.
			AddForce((transform.position - explosionPosition).normalized * explosionForce);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			// upwardsModifier and mode are ignored here.
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius);
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool m_is_trigger;

		public bool isTrigger { get { return m_is_trigger; } set { m_is_trigger = value; } }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_mesh;

		public Mesh mesh
		{
			get
			{
				// Unity's getter hands out its own copy of a shared mesh; here the assigned mesh
				// itself is returned and changed.
				if (m_mesh is null)
					m_mesh = new Mesh();
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}

	// A contact the host delivers (EngineHost.SendCollision), describing the other object.
	public class Collision
	{
		readonly GameObject m_other;
		readonly ContactPoint[] m_contacts;

		internal Collision(GameObject other, GameObject self)
		{
			m_other = other;
			// The midpoint of the two objects' positions, not a point where the colliders touch as
			// in Unity.
			m_contacts = new ContactPoint[] { new ContactPoint((self.transform.position + other.transform.position) * 0.5f) };
		}

		public GameObject gameObject { get { return m_other; } }
		public Transform transform { get { return m_other.transform; } }
		// The collider hit: the object's own, or one on a child (a ball's collider is on a child of its body).
		public Collider collider { get { return m_other.GetComponentInChildren<Collider>(); } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public struct ContactPoint
	{
		readonly Vector3 m_point;

		internal ContactPoint(Vector3 point) { m_point = point; }

		public Vector3 point { get { return m_point; } }
	}

	static class Playback
	{
		internal const int NEVER = -1;

		// Nothing to show: a playback lasts the frame it started in.
		internal static bool this_frame(int play_frame) { return play_frame != NEVER && play_frame >= Time.s_frame; }
	}
}
