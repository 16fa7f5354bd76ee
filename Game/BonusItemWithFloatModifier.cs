/// <summary>
/// Class BonusItemWithFloatModifier : BonusItem
/// Bonus type with single float.
/// </summary>
using UnityEngine;

/// <summary>
/// Bonus that carries tuning floats chosen by index or by type. Every lookup returns 1 when nothing
/// matches, which is neutral for a multiplier.
/// </summary>
public class BonusItemWithFloatModifier : BonusItem
{
	#region Bonus item with float.
	// Believe forming up a list of different objects would give more flexibility than multiple instances declared in this source file.
	// Holder for my class.
	public enum BonusFloatModifierTypes
	{
		BFM_STRONG_ARM_MULTIPLIER, // 0
		BFM_BONUS_DURATION, // 1
		BFM_TRACTOR_STARTING_ACCURACY, // 2
		BFM_SIZE = 3, // end
	};

	// Class to hold float modifier values.
	[System.Serializable]
	private class FloatModifier
	{
		public BonusFloatModifierTypes m_type = BonusFloatModifierTypes.BFM_STRONG_ARM_MULTIPLIER; // Specific type of this class.
		public float m_modifier = 1f;
	}

	// Formated to m_float_modifiers[BonusFloatModifierTypes] @LightweightMode.
	[SerializeField] private FloatModifier[] m_float_modifiers = new FloatModifier[1];
	#endregion


	/// <summary>
	/// Get first 'float' in list.
	/// </summary>
	public float get_first_float()
	{
		// An empty array returns 1 instead of throwing.
		if(m_float_modifiers.Length > 0)
		{
			return m_float_modifiers[0].m_modifier;
		}
		return 1;
	}
	
	
	/// <summary>
	/// Get 'float' by index. Don't use 'magic number' but call function is better.
	/// </summary>
	public float get_float_by_index(int index)
	{
		// Only the upper bound is checked, so a negative index is not guarded here.
		if(m_float_modifiers.Length > index)
		{
			return m_float_modifiers[index].m_modifier;
		}
		return 1;
	}
	
	
	/// <summary>
	/// Get a specific 'float' by type.
	/// </summary>
	public float get_float_by_type(BonusFloatModifierTypes float_modifier_type)
	{
		// Returns the first entry of the matching type; later entries of the same type are
		// ignored.
		foreach (FloatModifier bfm in m_float_modifiers) 
		{
			if(bfm.m_type == float_modifier_type)
			{
				return bfm.m_modifier;
			}
		}
		return 1;
	}
}
