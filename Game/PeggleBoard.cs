/*
 * Manages a board of fixed peg slots, each described by a local position, a destructible flag and
 * whether it is filled at set-up. set_up_peggles fills the default slots from a pool of peg
 * objects and splits the other slots between a list of free slots and a queue of held-back ones.
 * init_peggle_to_random_location places a peg in a random free slot and releases the oldest queued
 * slot back to the free list. remove_peggle empties a slot and queues it, so a cleared slot is not
 * refilled until later placements have cycled it out of the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Node in Peggle map
/// </summary>
public class PeggleBoard : MonoBehaviour 
{
    #region Defined Classes

    [Serializable]
    public class PeggleDescription
    {
        public bool default_peggle = false;
        public Vector3 local_position = Vector3.zero;
        public bool is_destructible = true;
    }

    #endregion

    [SerializeField]
    private PeggleDescription[] m_peggle_descriptions;

    /// <summary>
    /// Live pegs, indexed like m_peggle_descriptions; a null entry is an empty slot. The array
    /// stays null until set_up_peggles runs during play.
    /// </summary>
    private PeggleBase[] m_peggles;

    /// <summary>
    /// Slot indices that may receive a randomly placed peg.
    /// </summary>
    private List<int> m_available_peggle_locations;

    // Object pool
    private GameObjectPool m_peggle_pool;

    // Some space buffer to make sure we don't spawn a peggle where it was just spawned
    [SerializeField]
    private int m_do_not_spawn_buffer_size = 5;
    /// <summary>
    /// Slots held back from random placement, released in first-in-first-out order. The initial
    /// capacity of 5 is only a starting size.
    /// </summary>
    private Queue<int> m_do_not_spawn_buffer = new Queue<int>(5);

    public void set_peggle_descriptions(PeggleDescription[] peggle_descriptions)
    {
        m_peggle_descriptions = peggle_descriptions;
    }

    /// <summary>
    /// During play the pool component is added only once and reused on later calls, and the slot
    /// arrays are rebuilt from the current descriptions.
    /// </summary>
    public void set_up_peggles(PeggleBase peggle_prefab)
    {
        if (Application.isPlaying)
        {
            if (m_peggle_pool == null)
            {
                m_peggle_pool = (GameObjectPool)gameObject.AddComponent(typeof(GameObjectPool));
            }
            m_peggle_pool.init(30, 30, peggle_prefab, transform);

            m_peggles = new PeggleBase[m_peggle_descriptions.Length];
            m_available_peggle_locations = new List<int>(m_peggle_descriptions.Length);
        }

		if(peggle_prefab)
		{
            for(int i=0; i<m_peggle_descriptions.Length; ++i)
			{
                // Outside play mode every slot is requested for display. During play only default
                // slots are filled and the rest become free slots.
                if(!Application.isPlaying || m_peggle_descriptions[i].default_peggle)
                {
                    PeggleBase p = instantiate_peggle_from_pool(m_peggle_descriptions[i].local_position,
                                        i,
                                        m_peggle_descriptions[i].is_destructible,
                                        PopUpManager.FontColors.NONE);
                    if (Application.isPlaying && p != null)
                    {
                        m_peggles[i] = p;
                    }
                }
                else
                {
                    m_available_peggle_locations.Add(i);
                }
			}
		}

        // Moves m_do_not_spawn_buffer_size random free slots into the buffer, which needs at least
        // that many non-default slots. Example: 10 slots with 3 defaults leave 7 free; a buffer
        // size of 5 leaves 2 free and 5 queued.
        for (int i=0; i < m_do_not_spawn_buffer_size; ++i)
        {
            int available_peggle_location_index = UnityEngine.Random.Range(0, m_available_peggle_locations.Count);
            m_do_not_spawn_buffer.Enqueue(m_available_peggle_locations[available_peggle_location_index]); // mark this location off limits
            m_available_peggle_locations.RemoveAt(available_peggle_location_index);
        }
	}

    /// <summary>
    /// True once set_up_peggles has built the peg array during play.
    /// </summary>
    public bool is_instantiated()
    {
        if(m_peggles == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Counts slot descriptions, not live pegs.
    /// </summary>
    public int get_count()
    {
        return m_peggle_descriptions.Length;
    }
    
    // take a peggle instance and init with a random position, return whether successful
    public bool init_peggle_to_random_location(PeggleBase peggle, PopUpManager.FontColors font_color)
    {
        // Fails when the buffer is empty, because each success moves one queued slot back to the
        // free list. Continuing the example, a placement takes one of the 2 free slots and frees
        // the oldest queued one, leaving 2 free and 4 queued.
        if (peggle && m_do_not_spawn_buffer.Count > 0 && m_available_peggle_locations.Count > 0)
        {
            // The integer form of Random.Range excludes the upper bound, so the index always falls
            // inside the list.
            int available_peggle_location_index = UnityEngine.Random.Range(0, m_available_peggle_locations.Count);
            int peggle_idx = m_available_peggle_locations[available_peggle_location_index];
            m_available_peggle_locations.RemoveAt(available_peggle_location_index);
            m_available_peggle_locations.Add(m_do_not_spawn_buffer.Dequeue());

            peggle.transform.parent = transform;
            peggle.transform.localPosition = m_peggle_descriptions[peggle_idx].local_position;
            peggle.set_destructible_peggle(m_peggle_descriptions[peggle_idx].is_destructible);
            peggle.init(peggle_idx, font_color, m_peggle_pool);

            m_peggles[peggle_idx] = peggle;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null when there is no pool or its get_count reports none left.
    /// </summary>
    public PeggleBase get_peggle_from_pool()
    {
        if (m_peggle_pool && m_peggle_pool.get_count() > 0)
        {
            return m_peggle_pool.get_component<PeggleBase>();
        }

        return null;
    }

    // get peggle object from pool and init
    public PeggleBase instantiate_peggle_from_pool(Vector3 local_pos, int idx, bool destructible, PopUpManager.FontColors font_color)
    {
        if (m_peggle_pool && m_peggle_pool.get_count() > 0)
        {
            PeggleBase peggle = m_peggle_pool.get_component<PeggleBase>();
            peggle.transform.parent = transform;
            peggle.transform.localPosition = local_pos;
            peggle.set_destructible_peggle(destructible);
            peggle.init(idx, font_color, m_peggle_pool);
            return peggle;
        }

        return null;
    }

    /// <summary>
    /// Only returns the object to the pool; clearing the slot in m_peggles and queuing it is done
    /// by remove_peggle.
    /// </summary>
    public void return_peggle_to_pool(GameObject peggle)
    {
        if (m_peggle_pool && peggle)
        {
            m_peggle_pool.return_object(peggle);
        }
    }	
	
	public PeggleBase get_peggle(int index)
	{
        // Returns null for any index that MathHelper.within rejects.
        if (MathHelper.within(index, 0, m_peggles.Length))
		{
			return m_peggles [index];
		}
		return null;
	}

    public PeggleDescription[] get_peggle_descriptions()
    {
        return m_peggle_descriptions;
    }

    /// <summary>
    /// Ignored if the index is already free. Otherwise the slot is emptied and queued at the back,
    /// so with 4 slots queued ahead of it, the fifth successful placement makes it free again.
    /// </summary>
    public void remove_peggle(int index)
    {
        if (!m_available_peggle_locations.Contains(index))
        {
            m_do_not_spawn_buffer.Enqueue(index);
            m_peggles[index] = null;
        }
    }
	
	/// <summary>
	/// Returns the internal array itself, so callers see later changes to the slots.
	/// </summary>
	public PeggleBase[] get_peggle_list()
	{
		return m_peggles;
	}
}
