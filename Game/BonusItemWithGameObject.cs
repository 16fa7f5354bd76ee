using UnityEngine;

/// <summary>
/// Bonus that holds scene objects chosen by index or by type. Lookups return null when nothing
/// matches.
/// </summary>
public class BonusItemWithGameObject : BonusItem
{
	#region Bonus item with game object.
	// Believe forming up a list of different objects would give more flexibility than multiple instances declared in this source file.
	// Holder for my class.
	public enum BonusGameObjectTypes
	{
		BP_MAGNET_HIT_BOX, // 0
		BP_LASER, // 1
		BP_DESTINATION, // 2
		BP_SIZE = 3, // end
	};

	// Class to hold game objects.
	[System.Serializable]
	private class BonusGameObjectContainer
	{
		public BonusGameObjectTypes m_type = BonusGameObjectTypes.BP_LASER; // Specific type of this class.
		public GameObject m_game_object;
	};

	// Formated to m_bonus_game_object[BonusGameObjectTypes] @LightweightMode.
	[SerializeField] private BonusGameObjectContainer[] m_bonus_game_object = new BonusGameObjectContainer[1];
	#endregion


	/// <summary>
	/// Get first 'game object' in list.
	/// </summary>
	public GameObject get_first_game_object()
	{
		if(m_bonus_game_object.Length > 0)
		{
			return m_bonus_game_object[0].m_game_object;
		}
		return null;
	}


	/// <summary>
	/// Get 'game object' by index. Don't use 'magic number' but call function is better.
	/// </summary>
	public GameObject get_game_object_by_index(int index)
	{
		// Only the upper bound is checked, so a negative index is not guarded here.
		if(m_bonus_game_object.Length > index)
		{
			return m_bonus_game_object[index].m_game_object;
		}
		return null;
	}


	/// <summary>
	/// Get a specific 'game object' by type.
	/// </summary>
	public GameObject get_game_object_by_type(BonusGameObjectTypes bonus_game_object_type)
	{
		// Returns the first entry of the matching type; later entries of the same type are
		// ignored.
		foreach (BonusGameObjectContainer bgb in m_bonus_game_object) 
		{
			if(bgb.m_type == bonus_game_object_type)
			{
				return bgb.m_game_object;
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Get all 'game object' in list.
	/// </summary>
	public GameObject[] get_all_game_objects()
	{
		// An empty array returns null rather than an empty array. A filled array can still contain
		// null slots.
		if(m_bonus_game_object.Length > 0)
		{
			GameObject[] all = new GameObject[(int)m_bonus_game_object.Length];
			for(int i=0; i<all.Length; ++i)
			{
				all[i] = m_bonus_game_object[i].m_game_object;
			}

			return all;
		}
		return null;
	}
}
