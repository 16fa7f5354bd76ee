/*
 * Grants free balls when an incentive such as a rewarded video succeeds. The amount is added to
 * the player's consumables, and a fly-off popup carries the number from the screen center to the
 * consumables display. A stationary banner also shows the amount for four seconds. When the
 * fly-off finishes, pop_up_complete refreshes the consumables display. Any reward below 1 goes to
 * on_failure's generic error popup instead.
 */
using System;
using System.Collections;
using UnityEngine;

public class IncentiveRewardBalls : IncentiveReward
{
    #region Singleton stuff
    protected static IncentiveRewardBalls s_instance = null;
    /// <summary>
    /// Points at the instance from the most recent Awake, or null before any Awake has run.
    /// </summary>
    public static IncentiveRewardBalls Instance
    {
        get
        {
            return s_instance == null ? null : s_instance;
        }
    }
    #endregion singleton stuff

    const int VIDEO_AD_REWARD = 6;

    // The amount of time a static popup should display
    const int STATIC_POPUP_DISPLAY_TIME = 4;

    // Popup for the flying ball popup
    [SerializeField] private GameObject m_flyoff_popup;

    // Static popup
    [SerializeField] private GameObject m_stationary_popup;
    [SerializeField] private TextMesh m_stationary_popup_text;
    
    public override IncentiveRewardType Identifier { get { return IncentiveRewardType.Balls; } }
    public override int DefaultReward { get { return VIDEO_AD_REWARD; } }

    #region Callbacks
    public static event Action<int> on_balls_earned_event;
    #endregion Callbacks

    void Awake()
    {
        s_instance = this;
    }

    public override void on_success(int reward)
    {
        if (reward < 1)
        {
            on_failure();
            return;
        }
        var player = Player.get_instance();
        if (player != null)
        {
            player.increment_current_consumable(reward, false, false);
            // Pop a popup on top of the scene
            if (m_flyoff_popup != null)
            {
                GameObject obj = (GameObject)Instantiate (m_flyoff_popup);
                if (obj != null)
                {
                    TextMesh text = obj.GetComponentInChildren<TextMesh> ();
                    if (text != null)
                    {
                        text.text = reward.ToString ();
                    }
                    GameUIManagerPaplinko manager = GameUIManagerPaplinko.get_instance_paplinko ();
                    // Moves the popup to the screen center, then to the consumables display, and
                    // calls pop_up_complete when the motion ends.
                    manager.make_object_into_popup (obj, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.CENTER_BACK, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.CONSUMABLES, null, pop_up_complete);
                }
            }
            StartCoroutine(show_static_popup (reward));
        }
        // The event fires for every reward of 1 or more, even when no Player instance exists and
        // nothing was granted.
        if (on_balls_earned_event != null)
        {
            on_balls_earned_event(reward);
        }
    }

    public override void on_failure()
    {
        PopUpContainer.get_instance().GenericPopup.show_popup("Unknown Error Occurred", "Please Try\nAgain Later");
    }

    // Flying balls pop is done
    void pop_up_complete()
    {
        Player player = Player.get_instance();
        if (player != null)
        {
            player.update_consumable_display();
        }
    }

    // Show the static balls pop up
    IEnumerator show_static_popup(int points_rewarded)
    {
        // Certain scenes work differently, don't break those scenes
        if (m_stationary_popup_text == null || m_stationary_popup == null)
        {
            yield break;
        }

        // The pop up is active
        m_stationary_popup_text.text = "+" + points_rewarded + " Free Balls!";
        m_stationary_popup.SetActive(true);

        // After a certain amount of time the structure should be deactivated
        yield return new WaitForSeconds(STATIC_POPUP_DISPLAY_TIME);
        // A second reward within the display time rewrites the same banner, and whichever
        // coroutine finishes first hides it.
        m_stationary_popup.SetActive(false);
    }
}
