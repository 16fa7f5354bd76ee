/*
 * Keeps inactive instances of one prefab on a stack so callers can take and give back scene
 * objects instead of creating them each time. init must run first: it builds the stack and creates
 * initial_count deactivated copies, parented under the optional parent. get_object pops and
 * reactivates a copy, or instantiates a fresh one when the stack is empty, and return_object
 * deactivates, reparents and pushes it back. repopulate swaps the prefab by destroying the idle
 * copies and refilling to the initial count, and one lock serializes stack access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour {

	Stack<GameObject> m_pool;
	readonly object m_pool_lock = new object();
	int m_initial_count;
	GameObject m_prefab;
	Transform m_parent;

	public void init (int initial_capacity, int initial_count, GameObject prefab, Transform parent)
	{
		m_pool = new Stack<GameObject> (initial_capacity);
		m_initial_count = initial_count;
		m_prefab = prefab;
		m_parent = parent;

		for (int i = 0; i < initial_count; i++)
		{
			GameObject tmp = (GameObject)Instantiate(prefab);
			tmp.SetActiveRecursively(false);
			if (parent != null)
				tmp.transform.parent = parent;
			m_pool.Push(tmp);
		}
	}

	public void init(int initial_capacity, int initial_count, Component prefab, Transform parent)
	{
		init (initial_capacity, initial_count, prefab.gameObject, parent);
	}

	/// <summary>
	/// Only the copies sitting in the stack are destroyed; objects already handed out are not
	/// tracked and stay alive.
	/// </summary>
	public void repopulate (GameObject prefab)
	{
		m_prefab = prefab;

		destroy_all_objects ();

		for (int i = 0; i < m_initial_count; i++)
		{
			GameObject tmp = (GameObject)Instantiate(prefab);
			tmp.gameObject.SetActiveRecursively(false);
			if (m_parent != null)
				tmp.transform.parent = m_parent;
			m_pool.Push(tmp);
		}
	}

	public void repopulate (Component prefab)
	{
		repopulate (prefab.gameObject);
	}

	public GameObject get_prefab()
	{
		return m_prefab;
	}
	
	/// <summary>
	/// Matches on name only: for a prefab named "Ball", both "Ball" and "Ball(Clone)", the suffix
	/// Unity's Instantiate adds, count as instances.
	/// </summary>
	public bool is_object_prefab_instance(GameObject item)
	{
		if (item.name == m_prefab.name)
			return true;
		if (item.name == m_prefab.name + "(Clone)")
			return true;
		return false;
	}
	public bool is_object_prefab_instance(Component item)
	{
		return is_object_prefab_instance (item.gameObject);
	}

	public GameObject get_object()
	{
		lock (m_pool_lock)
		{
			if(m_pool.Count == 0)
			{
				// Copies made here are neither parented nor deactivated by the pool; they join it
				// only through return_object.
				return (GameObject)Instantiate(m_prefab);
			}
			GameObject retVal = m_pool.Pop();
			retVal.SetActiveRecursively(true);
			return retVal;
		}
	}

	public T get_component<T>() where T : Component
	{
		return get_object().GetComponent<T>();
	}

	public void return_object(GameObject item)
	{
		if (item == null)
		{
			Debug.LogWarning("cannot return null object to pool");
			return;
		}
		lock (m_pool_lock)
		{
			// Contains scans the whole stack, so each return costs time linear in the pool size; a
			// second return of the same object is refused with a warning.
			if (!m_pool.Contains(item))
			{
				item.SetActiveRecursively(false);
				if (m_parent != null)
					item.transform.parent = m_parent;
				m_pool.Push(item);
			}
			else
			{
				Debug.LogWarning("pool already contains item " + item);
			}
		}
	}

	public void return_object(Component item)
	{
		return_object (item.gameObject);
	}

	public int get_count ()
	{
		lock (m_pool_lock)
		{
			return m_pool.Count;
		}
	}

	public void destroy_all_objects ()
	{
		lock (m_pool_lock)
		{
			// Empties the whole stack; entries already destroyed elsewhere are simply dropped.
			while (m_pool.Count > 0)
			{
				GameObject tmp = m_pool.Pop();
				if (tmp != null)
					Destroy (tmp);
			}
		}
	}
}
