/*
 * Grants a timed bonus when the item is caught. If a timer is already running, a catch adds
 * m_duration to it; if not, the catch is counted and turn_on_bonus is deferred until the main
 * panel is shown. turn_on_bonus hides the item's renderer and children, turns pending catches into
 * timer time, and starts a coroutine that counts down with the game's delta time and calls
 * turn_off_bonus at zero. The timer and pending count are saved per scene, and loading either one
 * above zero turns the bonus back on.
 */
using UnityEngine;
using System.Collections;

public class BonusItemTimedBonus : BonusItem
{
    [SerializeField]
    private float m_duration = 0f;

    protected virtual float m_timer { get; set; }
    [SerializeField]
    private bool m_destroy_if_active = false;

    // Counts how often the bonus was caught before it could run; turn_on_bonus
    // converts this into timer time and clears it
    private int m_times_to_give_bonus = 0;
    protected virtual string m_save_string_id { get; set; }

    protected override void activate_bonus_logic()
    {
        if (m_timer > 0f)
        {
            // Example: 3 seconds left and a duration of 10 gives 13 seconds.
            m_timer += m_duration;

            // The item is destroyed only in this branch, when the bonus was already running.
            if (m_destroy_if_active)
            {
                Destroy(this.gameObject);
            }
        }
		else
        {
            ++m_times_to_give_bonus;
            // Registers only on the first pending catch so the delegate is added once; later
            // catches just raise the count.
            if (GameUIManager.get_instance() != null && m_times_to_give_bonus == 1)
            {
                GameUIManager.get_instance().register_panel_change_delegate(turn_on_bonus, GameUIManager.PanelChange.PANEL_MAIN);
            }
        }
	}

    protected override IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            // Counts down with GameBase's in-game delta rather than Time.deltaTime.
            m_timer -= GameBase.get_in_game_delta_time();
            if (m_timer <= 0f)
            {
                m_bonus_active = false;
                turn_off_bonus();
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);

        // Keys are "s", the scene number and m_save_string_id, followed by "timer" or
        // "m_times_to_give_bonus", so each scene keeps its own values.
        string string_id = "s" + scene + m_save_string_id;
        m_timer = SaveSystem.GetFloat(string_id + "timer", 0f);
        m_times_to_give_bonus = SaveSystem.GetInt(string_id + "m_times_to_give_bonus", 0);
        if (m_timer > 0f || m_times_to_give_bonus > 0)
        {
            turn_on_bonus();
        }
    }
    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);

        string string_id = "s" + scene + m_save_string_id;
        SaveSystem.SetFloat(string_id + "timer", m_timer);
        SaveSystem.SetInt(string_id + "m_times_to_give_bonus", m_times_to_give_bonus);
    }

    public virtual void turn_on_bonus()
    {
        if (GameUIManager.get_instance() != null)
        {
            // Removes the delegate added by activate_bonus_logic, since this may run from the
            // panel change or directly from loading.
            GameUIManager.get_instance().unregister_panel_change_delegate(turn_on_bonus, GameUIManager.PanelChange.PANEL_MAIN);
        }

        GetComponent<Renderer>().enabled = false;

        foreach (Transform child_transform in transform)
        {
            if (child_transform != null)
            {
                child_transform.gameObject.SetActive(false);
            }
        }

        if (m_times_to_give_bonus > 0)
        {
            // Example: two pending catches with a duration of 10 set the timer to 20, replacing
            // any earlier timer value.
            m_timer = m_duration * m_times_to_give_bonus;
            m_times_to_give_bonus = 0;
        }

        if (m_timer > 0f)
        {
            m_bonus_active = true;
            StartCoroutine(active_bonus_coroutine());
        }
    }

    /// <summary>
    /// Hook for subclasses; the coroutine calls it once the timer reaches zero.
    /// </summary>
    public virtual void turn_off_bonus()
    {
    }

    protected float get_remaining_time()
    {
        return m_timer;
    }
}
