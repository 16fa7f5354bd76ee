/*
 * Pools particle effects by prefab name and plays them as one-shot effects that go back to their
 * pool once finished. The first instance to wake in the scene becomes the shared instance. init,
 * which must be called separately, builds the pools listed in the inspector, and a prefab without
 * a pool gets a one-object pool the first time it is requested. play_one_shot_effect takes a
 * system from the pool, places it, plays it and records it as active. Update then passes each
 * active system whose particles have all died to return_particle_system, which resets it and hands
 * it back to the matching pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSystemManager : MonoBehaviour 
{
	#region Defined Classes

	[System.Serializable]
	private class ParticleWithCount
	{
		public GameObject particle_system_prefab;		
		public int num_to_create;
	}

	#endregion

	[SerializeField]
	private GameObject m_particle_pool_parent;

	[SerializeField]
	private GameObject m_one_shot_particle_parent;

	[SerializeField]
	private ParticleWithCount[] m_particles_to_init_on_start;

	/// <summary>
	/// Pools are keyed by prefab name, so two different prefabs with the same name share one pool.
	/// </summary>
	private Dictionary<string, GameObjectPool> m_particle_pools = new Dictionary<string, GameObjectPool> ();
	/// <summary>
	/// Systems started by play_one_shot_effect; Update drains this list as they finish.
	/// </summary>
	private List<ParticleSystem> m_active_particle_systems = new List<ParticleSystem>();

	private static ParticleSystemManager s_instance = null;

	public static ParticleSystemManager get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// A later instance only logs an error and is left running, but get_instance and the static
	/// methods never reach it.
	/// </summary>
	public void Awake()
	{
		if(s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one ParticleSystemManager in scene");
		}
	}

	public void init()
	{
		if(m_particle_pool_parent == null)
		{
			Debug.LogWarning("m_particle_pool_parent missing");
		}

		if(m_one_shot_particle_parent == null)
		{
			Debug.LogWarning("m_one_shot_particle_parent missing");
		}

		// Null entries are skipped, and an entry with a null prefab passes through
		// create_particle_pool without effect.
		for(int i=0; i<m_particles_to_init_on_start.Length; ++i)
		{
			if(m_particles_to_init_on_start[i] != null)
			{
				create_particle_pool(m_particles_to_init_on_start[i].particle_system_prefab, m_particles_to_init_on_start[i].num_to_create);
			}
		}
	}

	public void play_one_shot_effect(GameObject particle_prefab, Transform parent)
	{
		// Goes to the five-argument form, so the effect starts at the parent's origin and is then
		// moved under the one-shot parent.
		play_one_shot_effect(particle_prefab, Vector3.zero, Quaternion.identity, Vector3.one, parent);
	}

	public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Transform parent)
	{
		play_one_shot_effect(particle_prefab, position, Quaternion.identity, Vector3.one, parent, true);
	}

	public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Transform parent, bool remove_from_parent)
	{
		play_one_shot_effect(particle_prefab, position, Quaternion.identity, Vector3.one, parent, remove_from_parent);
	}

	public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent)
	{
		play_one_shot_effect(particle_prefab, position, rotation, scale, parent, true);
	}

	/// <summary>
	/// Position, rotation and scale are applied in the parent's local space. With
	/// remove_from_parent the system is then moved under the one-shot parent. Assigning
	/// transform.parent keeps the world pose, so the effect stays where it was placed but no longer
	/// follows the parent.
	/// </summary>
	public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent, bool remove_from_parent)
	{
		ParticleSystem particle_system = get_particle_system(particle_prefab);

		particle_system.transform.parent = parent;	
		particle_system.transform.localPosition = position;
		particle_system.transform.localRotation = rotation;
		particle_system.transform.localScale = scale;

		if(remove_from_parent)
		{
			particle_system.transform.parent = m_one_shot_particle_parent.transform;
		}
		// Play(true) also starts child systems. Registering the system as active is what lets
		// Update return it to the pool later.
		particle_system.Play(true);
		m_active_particle_systems.Add(particle_system);
	}

	/// <summary>
	/// The static forms do nothing when no instance has woken yet, so callers need no null check.
	/// </summary>
	public static void play_one_shot_effect_static(GameObject particle_prefab, Transform parent)
	{
		if(s_instance != null)
		{
			s_instance.play_one_shot_effect(particle_prefab, parent);
		}
	}

	public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Transform parent)
	{
		if(s_instance != null)
		{
			s_instance.play_one_shot_effect(particle_prefab, position, parent, true);
		}
	}

	public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Transform parent, bool remove_from_parent)
	{
		if(s_instance != null)
		{
			s_instance.play_one_shot_effect(particle_prefab, position, parent, remove_from_parent);
		}
	}

	public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent)
	{
		if(s_instance != null)
		{
			s_instance.play_one_shot_effect(particle_prefab, position, rotation, scale, parent, true);
		}
	}

	public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent, bool remove_from_parent)
	{
		if(s_instance != null)
		{
			s_instance.play_one_shot_effect(particle_prefab, position, rotation, scale, parent, remove_from_parent);
		}
	}

	/// <summary>
	/// If the name already has a pool, the existing pool is kept and this count is ignored.
	/// </summary>
	public void create_particle_pool(GameObject particle_prefab, int count)
	{
		if(particle_prefab != null)
		{
			GameObjectPool pool;
			m_particle_pools.TryGetValue(particle_prefab.name, out pool);
			if(pool == null)
			{
				pool = (GameObjectPool)gameObject.AddComponent(typeof(GameObjectPool));
				pool.init(count, count, particle_prefab, m_particle_pool_parent.transform);
				m_particle_pools.Add(particle_prefab.name, pool);
			}
			else
			{
				Debug.Log("pool already exists");
			}
		}
	}

	/// <summary>
	/// Looks up the pool by prefab name and takes a system from it. An unknown prefab first gets a
	/// one-object pool; for example, the first request for a prefab named "Spark" adds a "Spark"
	/// entry. A null prefab yields null.
	/// </summary>
	public ParticleSystem get_particle_system(GameObject particle_prefab)
	{
		ParticleSystem particle_system = null;

		if(particle_prefab != null)
		{
			GameObjectPool pool;
			m_particle_pools.TryGetValue(particle_prefab.name, out pool);
			if(pool != null)
			{
				particle_system = pool.get_component<ParticleSystem>();
			}
			else
			{
				// create new pool for this system
				pool = (GameObjectPool)gameObject.AddComponent(typeof(GameObjectPool));
				pool.init(1, 1, particle_prefab, m_particle_pool_parent.transform);
				m_particle_pools.Add(particle_prefab.name, pool);
				particle_system = pool.get_component<ParticleSystem>();
			}
		}

		return particle_system;
	}

	public void return_particle_system(ParticleSystem particle_system)
	{
		GameObjectPool pool = null;
		
		// Tries the object's own name first, then the name with its last seven characters dropped.
		// An instance named after its prefab plus a seven-character suffix therefore still finds
		// the prefab's pool.
		if(!m_particle_pools.TryGetValue(particle_system.gameObject.name, out pool))
		{
			m_particle_pools.TryGetValue(particle_system.gameObject.name.Substring(0,particle_system.gameObject.name.Length-7), out pool);
		}

		if(pool != null)
		{
			// Resets the local transform and stops and clears the system and its children, so the
			// next user gets it in a neutral state with no leftover particles.
			particle_system.transform.localPosition = Vector3.zero;
			particle_system.transform.localRotation = Quaternion.identity;
			particle_system.transform.localScale = Vector3.one;				
			particle_system.Stop(true);
			particle_system.Clear(true);
			pool.return_object(particle_system);
		}
		else
		{
			// A system with no matching pool is destroyed instead of pooled.
			Debug.Log("no pool to return particle system to, destroying...");
			GameObject.Destroy(particle_system.gameObject);
		}
	}
	
	/// <summary>
	/// Wraps get_particle_system for callers that work with GameObjects; returns null when no
	/// system was obtained.
	/// </summary>
	public GameObject get_particle_system_object(GameObject particle_prefab)
	{
		if(particle_prefab != null)
		{
			ParticleSystem particle_system = get_particle_system(particle_prefab);
			if(particle_system != null)
			{
				return particle_system.gameObject;
			}
		}
		return null;
	}
	
	/// <summary>
	/// An object without a ParticleSystem component is ignored silently; only a null object is
	/// logged.
	/// </summary>
	public void return_particle_system_object(GameObject particle_object)
	{
		if(particle_object != null)
		{
			ParticleSystem particle_system = particle_object.GetComponent<ParticleSystem>();
			if(particle_system != null)
			{
				return_particle_system(particle_system);
			}
		}
		else
		{
			Debug.Log("cannot return null object to pool");
		}
	}

	public void Update()
	{
		// Iterates backwards so removing a finished entry does not shift entries still to be
		// visited. IsAlive(true) counts child systems, so an effect is kept until every child has
		// finished.
		for(int i = m_active_particle_systems.Count - 1; i >= 0; i--)
		{
			if(!m_active_particle_systems[i].IsAlive(true))
			{
				return_particle_system(m_active_particle_systems[i]);
				m_active_particle_systems.Remove(m_active_particle_systems[i]);
			}
		}
	}
}
