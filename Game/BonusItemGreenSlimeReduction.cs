/*
 * Lowers the share of score kept after a miss for a fixed time. Each pickup runs its own timer and
 * coroutine. A static count of overlapping pickups and a static saved share let the first
 * activation record the original value and the last expiry put it back.
 */
using UnityEngine;
using System.Collections;

public class BonusItemGreenSlimeReduction : BonusItem
{
    private float m_timer = 0;
    /// <summary>
    /// Static despite its prefix, so all instances share the one captured value.
    /// </summary>
    private static float m_previous_score_to_keep = 0;
    /// <summary>
    /// Number of pickups whose effect is running; expiry clamps it back to zero if it would go
    /// negative.
    /// </summary>
    private static int s_active_count = 0;
    [SerializeField] private float m_total_score_reduction = 0.25f;
    [SerializeField] private float m_duration = 3 * 60;

    protected override void activate_bonus_logic()
    {
        m_bonus_active = true;
        renderer.enabled = false;

        foreach(Transform child in transform)
        {
            if(child != null)
            {
                child.gameObject.active = false;
            }
        }

        GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
        if(paplinko_game != null)
        {
            // The earlier share is captured by the first active pickup before it is overwritten, so
            // that expiry can restore it.
            if(s_active_count == 0)
            {
                m_previous_score_to_keep = paplinko_game.get_score_to_keep_after_a_miss();
            }
            s_active_count++;
            // Example: a reduction of 0.25 keeps 0.75 of the score; a reduction above 1 clamps to
            // 0 and a negative one to 1, so the share stays within 0 to 1.
            float current_score_to_keep = Mathf.Clamp(1 - m_total_score_reduction, 0f, 1f);
            paplinko_game.set_score_to_keep_after_a_miss(current_score_to_keep);
        }

        // Each pickup starts its own full duration; overlapping pickups do not extend one another,
        // they each count down separately.
        m_timer = m_duration;

        GameUIManagerPaplinko game_ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();
        if(game_ui_mgr != null)
        {
            game_ui_mgr.addTimer(get_remaining_time, "Green Slime");
        }

        StartCoroutine(active_bonus_coroutine());
    }


    protected override IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            m_timer -= GameBase.get_in_game_delta_time();

            if(m_timer <= 0)
            {
                m_bonus_active = false;
                GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
                if(game_paplinko != null)
                {
                    // Restores the share captured at activation, not a fixed default, once the last
                    // active pickup expires.
                    s_active_count--;
                    if(s_active_count <= 0)
                    {
                        s_active_count = 0;
                        game_paplinko.set_score_to_keep_after_a_miss(m_previous_score_to_keep);
                    }
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private float get_remaining_time()
    {
        return m_timer;
    }

}
