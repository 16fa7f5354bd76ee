using UnityEngine;

/// <summary>
/// Bonus that creates new instances of stored prefabs. Each call instantiates fresh objects, and
/// the caller owns them.
/// </summary>
public class BonusItemWithPrefab : BonusItem
{
	#region Bonus item with prefab.
	// Believe forming up a list of different objects would give more flexibility than multiple instances declared in this source file.
	public enum BonusPrefabTypes
	{
		BP_BOMB, 		// 0
		BP_MULTICLAW, 	// 1
		BP_SIZE = 2, 	// end
	};

	// Class to hold prefabs holding (usually) game objects -- kind of confusing.
	[System.Serializable]
	private class BonusPrefabContainer
	{
		public BonusPrefabTypes m_type = BonusPrefabTypes.BP_BOMB; // Specific type of this class.
		public GameObject m_prefab;
	};

	// Formated to m_bonus_prefabs[BonusPrefabTypes] @LightweightMode.
	[SerializeField] private BonusPrefabContainer[] m_bonus_prefabs = new BonusPrefabContainer[1];

	#endregion


	/// <summary>
	/// Get and instantiate first 'prefab' in list.
	/// </summary>
	public GameObject instantiate_first_object()
	{
		// Entries with no prefab assigned are skipped and give null rather than an instance.
		if(m_bonus_prefabs.Length > 0 && m_bonus_prefabs[0].m_prefab)
		{
			return (GameObject)Instantiate(m_bonus_prefabs[0].m_prefab);
		}
		return null;
	}


	/// <summary>
	/// Get and instantiate 'prefab' by index.
	/// </summary>
	public GameObject instantiate_object(int index)
	{
		// Only the upper bound is checked, so a negative index is not guarded here.
		if(m_bonus_prefabs.Length > index && m_bonus_prefabs[index].m_prefab)
		{
			return (GameObject)Instantiate(m_bonus_prefabs[index].m_prefab);
		}
		return null;
	}


	/// <summary>
	/// Get and instantiate a specific 'prefab' by type.
	/// </summary>
	public GameObject instantiate_object(BonusPrefabTypes bonus_prefab_type)
	{
		foreach (BonusPrefabContainer bpc in m_bonus_prefabs) 
		{
			if(bpc.m_type == bonus_prefab_type && bpc.m_prefab)
			{
				return (GameObject)Instantiate(bpc.m_prefab);
			}
		}
		return null;
	}


	/// <summary>
	/// Get and instantiate all 'prefabs' in list.
	/// </summary>
	public GameObject[] instantiate_all_objects()
	{
		if(m_bonus_prefabs.Length > 0)
		{
			// The result keeps the index positions, so slots with no prefab stay null.
			GameObject[] all = new GameObject[(int)m_bonus_prefabs.Length];
			for(int i=0; i<m_bonus_prefabs.Length; ++i)
			{
				if(m_bonus_prefabs[i].m_prefab)
				{
					all[i] = (GameObject)Instantiate(m_bonus_prefabs[i].m_prefab);
				}
			}

			return all;
		}
		return null;
	}


	/// <summary>
	/// Get and instantiate all 'prefabs' in list with given type.
	/// </summary>
	public GameObject[] instantiate_all_objects_with_type(BonusPrefabTypes bonus_prefab_type)
	{
		if(m_bonus_prefabs.Length > 0)
		{
			// The first pass counts matches so the result array is sized exactly, with no null
			// slots.
			int id_count = 0;
			for(int i=0; i<m_bonus_prefabs.Length; ++i)
			{
				// Process count.
				if(m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab)
				{
					++id_count;
				}
			}

			GameObject[] all = new GameObject[id_count];
			// The second pass fills the array in source order and stops once every counted match
			// is placed.
			for(int i=0, ok_count=0; i<m_bonus_prefabs.Length && ok_count<id_count; ++i)
			{
				// Process search.
				if(m_bonus_prefabs[i].m_type == bonus_prefab_type && m_bonus_prefabs[i].m_prefab)
				{
					all[ok_count++] = (GameObject)Instantiate(m_bonus_prefabs[i].m_prefab);
				}
			}

			return all;
		}
		return null;
	}
}
