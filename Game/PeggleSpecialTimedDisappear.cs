using UnityEngine;

/// <summary>
/// Includes ability to wait for the ball to hit the peggle to have it start the timed disappear.
/// 
/// Also has built in ability for effects.
/// </summary>
public class PeggleSpecialTimedDisappear : PeggleSpecialBase
{
    [SerializeField]
    private float m_time_to_disappear = 1f;

    [SerializeField]
    private float m_time_before_effect = 0.5f;

    [SerializeField]
    private bool m_wait_for_hit = false;

    private bool m_called_invoke_methods = false;

    /// <summary>
    /// Without waiting for a hit, the countdown starts at init.
    /// </summary>
    protected override void do_init_logic()
    {
        if (!m_wait_for_hit)
        {
            invoke_methods();
        }
    }

    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        if (m_wait_for_hit)
        {
            invoke_methods();
        }
    }

    void invoke_methods()
    {
        // Guards so repeated hits never schedule the timers twice.
        if (!m_called_invoke_methods)
        {
            m_called_invoke_methods = true;

            // Invoke looks methods up by name, so renaming either target silently stops it firing.
            Invoke("turn_on_going_away_effect", m_time_before_effect);
            Invoke("turn_off_peggle", m_time_to_disappear);
        }
    }

    void turn_on_going_away_effect()
    {
    }
}
