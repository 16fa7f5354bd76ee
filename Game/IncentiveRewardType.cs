/// <summary>
/// Kinds of incentive reward; Invalid is zero, so an unset value reads as Invalid.
/// </summary>
public enum IncentiveRewardType
{
	Invalid = 0,
	Balls,
	DailyGift,
	MysteryBox
}
