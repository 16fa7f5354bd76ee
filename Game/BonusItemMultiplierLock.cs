/*
 * Holds the score multiplier's minimum at a share of its value at pickup for a fixed time. Each
 * lock keeps its own timer, the minimum it applied and the minimum it replaced. A static list
 * orders the locks in force so that, whatever order they expire in, the value from before the
 * earliest lock is the one finally restored. Save and load keep the three values per scene, and a
 * lock that is still running rejoins the list. Activation also logs the pre-lock multiplier in a
 * bucketed metrics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusItemMultiplierLock : BonusItem
{
    private float m_timer = 0;
    private float m_current_minimum_multiplier = 0;
    private float m_previous_minimum_multiplier = 0;
    // Locks currently holding the minimum, in the order they were applied.
    private static List<BonusItemMultiplierLock> s_active_locks = new List<BonusItemMultiplierLock>();
    [SerializeField] private float m_minimum_current_multiplier_percentage = 100f;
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
            m_previous_minimum_multiplier = paplinko_game.get_minimum_score_multipler();
            float current_multiplier = paplinko_game.get_current_score_multiplier();
            // Example: a multiplier of 8 at 100 percent gives a minimum of 8; at 50 percent, a
            // multiplier of 6 gives 3.
            m_current_minimum_multiplier = current_multiplier * m_minimum_current_multiplier_percentage / 100f;

            // A result below 1, such as 0.6, is raised to 1, so a lock never sets the minimum
            // under 1.
            if (m_current_minimum_multiplier < 1f)
            {
                m_current_minimum_multiplier = 1f;
            }

            paplinko_game.set_minimum_score_multiplier(m_current_minimum_multiplier);
            // Appended right after its minimum is applied, so the most recently applied lock is
            // the last entry.
            s_active_locks.Add(this);

            send_metrics(current_multiplier);
        }

        m_timer = m_duration;

        GameUIManagerPaplinko game_ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();

        if (game_ui_mgr != null)
        {
            game_ui_mgr.addTimer(get_remaining_time, "Multi Lock");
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
                if (game_paplinko != null)
                {
                    // This restores the value captured at activation, or the value loaded from the
                    // save, unless a later lock is still active; that lock then inherits the value.
                    s_active_locks.RemoveAll(l => l == null);
                    // Example: locks A then B. If A expires first it is not last, so B takes over
                    // A's saved value and the game keeps B's minimum; when B later expires it
                    // restores A's value. If B expires first it restores its own saved value,
                    // which is A's minimum.
                    int index = s_active_locks.IndexOf(this);
                    // A lock missing from the list, with index -1, takes the else branch and
                    // restores its own saved value.
                    if (index >= 0 && index < s_active_locks.Count - 1)
                    {
                        s_active_locks[index + 1].m_previous_minimum_multiplier = m_previous_minimum_multiplier;
                    }
                    else
                    {
                        game_paplinko.set_minimum_score_multiplier(m_previous_minimum_multiplier);
                    }
                    s_active_locks.Remove(this);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private float get_remaining_time()
    {
        return m_timer;
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        string saveKey = "s" + scene + "::" + "bi_ml" + "::";

        m_timer = SaveSystem.GetFloat(saveKey + "timer", m_timer);
        // This instance's current values are the fallbacks for keys absent from the save.
        m_current_minimum_multiplier = SaveSystem.GetFloat(saveKey + "current_minimum_multiplier", m_current_minimum_multiplier);
        m_previous_minimum_multiplier = SaveSystem.GetFloat(saveKey + "previous_minimum_multiplier", m_previous_minimum_multiplier);

        // A positive saved timer means the lock was running. It re-applies its saved minimum
        // rather than recomputing one from the present multiplier, and it joins the end of the
        // list in the order the loads run.
        if(m_timer > 0)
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
            paplinko_game.set_minimum_score_multiplier(m_current_minimum_multiplier);
            s_active_locks.Add(this);
        }


            GameUIManagerPaplinko game_ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();

            if (game_ui_mgr != null)
            {
                game_ui_mgr.addTimer(get_remaining_time, "Multi Lock");
            }

            StartCoroutine(active_bonus_coroutine());
        }
    }

    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);

        // For scene 3 the prefix is "s3::bi_ml::", with one suffix per stored value.
        string saveKey = "s" + scene + "::" + "bi_ml" + "::";
        SaveSystem.SetFloat(saveKey + "timer", m_timer);
        SaveSystem.SetFloat(saveKey + "current_minimum_multiplier", m_current_minimum_multiplier);
        SaveSystem.SetFloat(saveKey + "previous_minimum_multiplier", m_previous_minimum_multiplier);
    }

    /// <summary>
    /// Buckets are five wide and include their lower bound: 12.5 logs "[10-15)", 50 logs
    /// "[&gt;50]", and any value under 5, including below 1, logs "[1-5)".
    /// </summary>
    public void send_metrics(float current_multiplier)
    {
        if(current_multiplier < 5)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[1-5)");
        }
        else if (current_multiplier < 10)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[5-10)");
        }
        else if (current_multiplier < 15)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[10-15)");
        }
        else if (current_multiplier < 20)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[15-20)");
        }
        else if (current_multiplier < 25)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[20-25)");
        }
        else if (current_multiplier < 30)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[25-30)");
        }
        else if (current_multiplier < 35)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[30-35)");
        }
        else if (current_multiplier < 40)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[35-40)");
        }
        else if (current_multiplier < 45)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[40-45)");
        }
        else if (current_multiplier < 50)
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[45-50)");
        }
        else
        {
            MetricsManager.log_event_with_parameters("Power::MultiplierLock", "CurrentMultiplier", "[>50]");
        }
    }
}
