/*
 * Blinks a set of arrow objects on a repeating cycle and scrolls a list between fixed stops.
 * Update derives the blink from real time since Start. move_list_down and move_list_up pick a
 * target from m_scroll_locations, which they read as ascending, and start a half-second lerp
 * coroutine. A lock flag lets only one lerp run at a time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A second attempt at a way of moving through different sub panels.
/// Because we like to do things the hard way apparently.
/// </summary>
public class ShopArrows : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_arrows;

    [SerializeField]
    private float[] m_scroll_locations;

    [SerializeField]
    private int m_num_blink_times;

    [SerializeField]
    private float m_arrow_blink_time;

    [SerializeField]
    private float m_arrow_blink_fade_time;

    [SerializeField]
    private float m_arrow_blink_period;

    [SerializeField]
    private float m_arrow_wait_to_return;

    [SerializeField]
    private UIScrollList m_scroll_list;

    private float begin_time_stamp;
    private float time_since_began;
    private float blinks_phase;
    private float blink_phase;

    private bool m_scroll_to_position_lerped_locked = false;

    private void Start ()
    {
        if (!m_scroll_list)
        {
            Debug.LogWarning("ShopArrows: m_scroll_list not setup!");
        }
        begin_time_stamp = RealTimeReplacement.real_time_since_startup;
    }

    private void Update()
    {       
        time_since_began = RealTimeReplacement.real_time_since_startup - begin_time_stamp;
        // The whole blink cycle restarts every m_arrow_wait_to_return seconds, and each blink
        // repeats every m_arrow_blink_period within it.
        blinks_phase = time_since_began % m_arrow_wait_to_return;
        blink_phase = (blinks_phase) % m_arrow_blink_period;

        //Make the arrows show up first because prizelines MIGHT be used.
        foreach (GameObject arrow in m_arrows)
        {
            // Arrows are reactivated every frame, so anything that hides them is undone on the
            // next Update.
            arrow.SetActiveRecursively(true);
        }

        //Arrow blinks to indicate movement
        if (blink_phase < m_arrow_blink_fade_time)
        {
            Color new_color = new Color(.5f, .5f, .5f, blink_phase / m_arrow_blink_fade_time * .5f);
            foreach (GameObject arrow in m_arrows)
            {
                arrow.renderer.material.color = new_color;
            }
        }
        else if (blink_phase >= m_arrow_blink_time - m_arrow_blink_fade_time)
        {
            // Alpha falls to zero at m_arrow_blink_time; with a blink time of 1 and a fade of 0.2,
            // a phase of 0.9 gives 0.25.
            Color new_color = new Color(.5f, .5f, .5f, (m_arrow_blink_time - blink_phase) / m_arrow_blink_fade_time * .5f);
            foreach (GameObject arrow in m_arrows)
            {
                arrow.renderer.material.color = new_color;
            }
        }
        else
        {
            foreach (GameObject arrow in m_arrows)
            {
                arrow.renderer.material.color = Color.gray;
            }
        }
    }

    private void OnDisable()
    {
        // A coroutine halted by deactivation never reaches its unlock line, so clearing the flag
        // here keeps later scrolls from being refused.
        m_scroll_to_position_lerped_locked = false;
    }

    private IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos)
    {
        if (m_scroll_to_position_lerped_locked)
        {
            Debug.LogWarning("attempting to call locked coroutine scroll_to_position_lerped");
            yield break;
        }
        m_scroll_to_position_lerped_locked = true;
        float start_pos = m_scroll_list.ScrollPosition;
        float end_timestamp = Time.time + amount_of_time;

        while (Time.time < end_timestamp)
        {
            // t is the elapsed fraction; with 0.5 seconds total and 0.2 remaining, t is 0.6.
            float t = Mathf.Clamp01(1f - (end_timestamp - Time.time) / amount_of_time);

            m_scroll_list.ScrollPosition = Mathf.Lerp(start_pos, scroll_to_pos, t);

            yield return new WaitForEndOfFrame();
        }
        m_scroll_to_position_lerped_locked = false;
        // Snaps to the exact target, since the loop ends before t reaches 1.
        m_scroll_list.ScrollPosition = scroll_to_pos;
    }

    public void move_list_down()
    {
        float new_scroll_position = 0f;
        // The last stop at or below the position wins; with stops 0, 300, 600, a position of 350
        // goes to 600, 600 wraps to 0, and a position below every stop also goes to 0.
        for (int i = 0; i < m_scroll_locations.Length; i++)
        {
            if (m_scroll_list.ScrollPosition >= m_scroll_locations[i])
            {
                new_scroll_position = (i < m_scroll_locations.Length - 1) ? m_scroll_locations[i+1] : 0f;
            }
        }

        StartCoroutine(scroll_to_position_lerped(0.5f, new_scroll_position));
    }

    public void move_list_up()
    {
        // At or before the first stop, index 0 matches last, so the list wraps to the last
        // stop. Otherwise the result is the stop before the lowest stop at or past the current
        // position.
        float new_scroll_position = m_scroll_locations[m_scroll_locations.Length - 1];
        // With stops 0, 300, 600 and position 350, the lowest match is 600, so the target is 300.
        for ( int i = m_scroll_locations.Length-1; i >= 0; i-- )
        {
            if (m_scroll_list.ScrollPosition <= m_scroll_locations[i])
            {
                new_scroll_position = (i > 0) ? m_scroll_locations[i-1] : m_scroll_locations[m_scroll_locations.Length - 1];
            }
        }

        StartCoroutine(scroll_to_position_lerped(0.5f, new_scroll_position));
    }
}
