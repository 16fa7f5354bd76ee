/*
 * Raises the game's minimum score to a share of the score at pickup for a fixed time, then puts
 * the earlier minimum back. Overlapping locks coordinate by scanning the loaded instances rather
 * than through shared state. A new lock copies the saved minimum of a lock already running, and an
 * expiring lock restores only when no other lock is still active. Save and load keep the timer,
 * the applied minimum and the replaced minimum per scene. Activation also logs the pre-lock score
 * in a bucketed metrics event.
 */
using UnityEngine;
using System.Collections;

public class BonusItemScoreLock : BonusItem
{
    private float m_timer = 0;
    private float m_current_minimum = 0;
    private float m_previous_minimum = 0;
    [SerializeField] private float m_minimum_current_score_percentage = 100f;
    [SerializeField] private float m_duration = 3 * 60;

    protected override void activate_bonus_logic()
    {
        m_bonus_active = true;
        renderer.enabled = false;

        foreach (Transform child in transform)
        {
            if (child != null)
            {
                child.gameObject.active = false;
            }
        }

        GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
        if (paplinko_game != null)
        {
            BonusItemScoreLock other_lock = find_other_active_lock();
            // Copying the running lock's saved value keeps the minimum from before the first lock,
            // not that lock's own raised minimum, as the value to restore.
            m_previous_minimum = other_lock != null ? other_lock.m_previous_minimum : paplinko_game.get_minimum_score();
            float current_score = paplinko_game.get_current_score();
            // Example: a score of 40000 at 100 percent gives a minimum of 40000; at 50 percent it
            // gives 20000. No floor is applied.
            m_current_minimum = current_score * m_minimum_current_score_percentage/100f;
            // Replaces any minimum set by an earlier lock that is still running, even if that one
            // was higher.
            paplinko_game.set_minimum_score(m_current_minimum);
            send_metrics(current_score);
        }

        m_timer = m_duration;

        GameUIManagerPaplinko game_ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();

        if (game_ui_mgr != null)
        {
            game_ui_mgr.addTimer(get_remaining_time, "Score Lock");
        }

        StartCoroutine(active_bonus_coroutine());
    }


    protected override IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            m_timer -= GameBase.get_in_game_delta_time();

            if (m_timer <= 0)
            {
                m_bonus_active = false;
                GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
                // When another lock is still active nothing changes, so the minimum in force stays
                // until the last lock expires and restores the saved value.
                if (game_paplinko != null && find_other_active_lock() == null)
                {
                    game_paplinko.set_minimum_score(m_previous_minimum);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private float get_remaining_time()
    {
        return m_timer;
    }

    /// <summary>
    /// Scans the loaded, active instances with FindObjectsOfType and returns the first other one
    /// whose effect is running, or null. A hidden pickup is still found, because only its renderer
    /// and children are switched off.
    /// </summary>
    private BonusItemScoreLock find_other_active_lock()
    {
        foreach (BonusItemScoreLock other in FindObjectsOfType(typeof(BonusItemScoreLock)))
        {
            if (other != this && other.m_bonus_active)
            {
                return other;
            }
        }
        return null;
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        string saveKey = "s" + scene + "::" + "bi_sl" + "::";

        // This instance's current values are the fallbacks for keys absent from the save.
        m_timer = SaveSystem.GetFloat(saveKey + "timer", m_timer);
        m_current_minimum = SaveSystem.GetFloat(saveKey + "current_minimum", m_current_minimum);
        m_previous_minimum = SaveSystem.GetFloat(saveKey + "previous_minimum", m_previous_minimum);

        // A running lock re-applies its saved minimum instead of recomputing it from the present
        // score.
        if (m_timer > 0)
        {
            m_bonus_active = true;
            renderer.enabled = false;

            foreach (Transform child in transform)
            {
                if (child != null)
                {
                    child.gameObject.active = false;
                }
            }

            GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
            if (paplinko_game != null)
            {
                paplinko_game.set_minimum_score(m_current_minimum);
            }

            GameUIManagerPaplinko game_ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();

            if (game_ui_mgr != null)
            {
                game_ui_mgr.addTimer(get_remaining_time, "Score Lock");
            }

            StartCoroutine(active_bonus_coroutine());
        }
    }

    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);

        string saveKey = "s" + scene + "::" + "bi_sl" + "::";
        SaveSystem.SetFloat(saveKey + "timer", m_timer);
        SaveSystem.SetFloat(saveKey + "current_minimum", m_current_minimum);
        SaveSystem.SetFloat(saveKey + "previous_minimum", m_previous_minimum);
    }

    /// <summary>
    /// Buckets include their lower bound and widen as the score grows: 75000 logs "[50k-100k)", and
    /// 10000000 or more logs "[&gt;10000k]".
    /// </summary>
    public void send_metrics(float current_score)
    {
        if(current_score < 25000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[0-25k)");
        }
        else if(current_score < 50000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[25k-50k)");
        }
        else if (current_score < 100000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[50k-100k)");
        }
        else if (current_score < 250000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[100k-250k)");
        }
        else if (current_score < 500000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[250k-500k)");
        }
        else if (current_score < 1000000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[500k-1000k)");
        }
        else if (current_score < 2000000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[1000k-2000k)");
        }
        else if (current_score < 3000000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[2000k-3000k)");
        }
        else if (current_score < 4000000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[3000k-4000k)");
        }
        else if (current_score < 5000000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[4000k-5000k)");
        }
        else if (current_score < 10000000)
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[5000k-10000k)");
        }
        else
        {
            MetricsManager.log_event_with_parameters("Power::ScoreLock", "CurrentScore", "[>10000k]");
        }
    }
}
