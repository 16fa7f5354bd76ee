// The project's own BonusManagerBase, absent from the first commit, written from its callers: base of the bonus manager.
using UnityEngine;

/// <summary>
/// Base of the scene's bonus manager. Holds the bonus kinds and the trade-in icon shown for each
/// reward type of a generic reward bonus.
/// </summary>
public class BonusManagerBase : MonoBehaviour
{
	public enum BonusTypes
	{
		BONUS_NONE = 0,
		BONUS_PRIZE_LINE
	}

	/// <summary>
	/// One icon per BonusItemWithGenericReward.RewardTypes value, in enum order (REWARD_CURRENCY
	/// first).
	/// </summary>
	[SerializeField] private SpriteBase[] m_reward_type_icons;

	protected static BonusManagerBase s_instance = null;

	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one BonusManager in scene");
		}
	}

	/// <summary>
	/// REWARD_NONE, or a type with no icon set, gives null.
	/// </summary>
	public SpriteBase get_trade_in_icon_for_reward_type(BonusItemWithGenericReward.RewardTypes reward_type)
	{
		if (MathHelper.within((int)reward_type, 0, m_reward_type_icons.Length))
		{
			return m_reward_type_icons[(int)reward_type];
		}
		return null;
	}
}
