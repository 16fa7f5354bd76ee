/*
 * Makes an object grow and shrink in a repeating cycle: it waits for `m_pulse_delay`, then scales
 * up and back down over `m_pulse_interval`. `disable` stops it and restores the scale captured at
 * `Start`.
 */
using UnityEngine;

public class Pulse : MonoBehaviour {

    [SerializeField] private float m_pulse_interval = 1.75f;
    [SerializeField] private float m_pulse_delay = 1.0f;
    [SerializeField] private float m_scale_up_amount = 0.2f;

    private Vector3 m_original_scale = Vector3.one;

	// Use this for initialization
	public void Start () 
    {
        m_original_scale = transform.localScale;
	}

    public void Update()
    {
        // With an interval of 1.75 and a delay of 1.0, each 2.75 cycle is idle for its first 1.0,
        // then pulses.
        float current_time = Time.time % (m_pulse_interval + m_pulse_delay);
        current_time -= m_pulse_delay;
        if (current_time < 0.0f)
        {
            return;
        }

        // A triangle wave that goes 0 to 1 to 0 and peaks halfway through the interval.
        current_time = 1.0f - Mathf.Abs(((current_time / m_pulse_interval) - 0.5f) * 2.0f);

        // The sign factors make mirrored (negative) axes grow away from zero too.
        transform.localScale = m_original_scale + new Vector3(m_scale_up_amount * current_time * Mathf.Sign(m_original_scale.x), 
                                                              m_scale_up_amount * current_time * Mathf.Sign(m_original_scale.y), 
                                                              m_scale_up_amount * current_time * Mathf.Sign(m_original_scale.z));
    }

    public void enable()
    {
        enabled = true;
    }

    public void disable()
    {
        enabled = false;
        transform.localScale = m_original_scale;
    }
}
