/*
 * Handles a successful daily-gift incentive by raising on_daily_double_earned_event, which leaves
 * any doubling to its subscribers. Rewards below 1 show the generic error popup instead.
 */
using System;

public class IncentiveRewardDaily : IncentiveReward
{
    const int VIDEO_AD_REWARD = 1;
    #region Singleton stuff
    private static IncentiveRewardDaily s_instance = null;
    /// <summary>
    /// Returns the instance from the latest Awake, or null before one has run.
    /// </summary>
    public static IncentiveRewardDaily Instance
    {
        get
        {
            return s_instance == null ? null : s_instance;
        }
    }
    #endregion singleton stuff

    public override IncentiveRewardType Identifier { get { return IncentiveRewardType.DailyGift; } }
    public override int DefaultReward { get { return VIDEO_AD_REWARD; } }
    public static event Action on_daily_double_earned_event;

    void Awake()
    {
        s_instance = this;
    }

    /// <summary>
    /// The reward amount is used only for the below-1 check; subscribers receive no value.
    /// </summary>
    public override void on_success(int reward)
    {
        if (reward < 1)
        {
            on_failure();
            return;
        }
        // The video reward is to just make the daily gift count twice as much, so dropping to empty
        if (on_daily_double_earned_event != null)
        {
            on_daily_double_earned_event();
        }
    }

    public override void on_failure()
    {
        PopUpContainer.get_instance().GenericPopup.show_popup("Unknown Error Occurred", "Please Try\nAgain Later");
    }
}
