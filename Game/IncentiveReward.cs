/// <summary>
/// The base class for all incentive rewards (ads, promo codes etc.)
/// </summary>
using UnityEngine;

/// <summary>
/// Identifier tells the reward types apart; DefaultReward is the amount used when the service gives
/// none.
/// </summary>
public abstract class IncentiveReward : MonoBehaviour
{
    public string Reward { get; protected set; }
    public abstract IncentiveRewardType Identifier {get; }
    public abstract int DefaultReward { get; }

    // Success methods should show some type of popup or change to indicate a success from the service
    public abstract void on_success(int reward);

    // A failure method should be a popup that says something wrong happened
    public abstract void on_failure();
}
