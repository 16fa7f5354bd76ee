/*
 * Gives a timed effect that sets the scene's special peg count and spawns that many special pegs,
 * then restores the earlier count when time runs out. Activation does not apply the effect at
 * once: it counts a pending grant and waits for the UI to switch to the main panel. A static timer
 * and a static owner mean only one instance runs the effect; grants that land while it runs add
 * time instead. Save and load keep the timer and the pending grants per scene.
 */
using UnityEngine;
using System.Collections;

public class BonusItemPegExplosion : BonusItem
{
    [SerializeField] private int m_num_of_special_pegs = 8;
    [SerializeField] private float m_time_between_spawns = 0.5f;
    [SerializeField] private bool m_destroy_if_active = false;
    private int m_initial_special_pegs = 0;
    [SerializeField] private float m_duration = 30f;
    /// <summary>
    /// Shared remaining time; zero or less means no effect is running.
    /// </summary>
    static private float s_timer = 0;
    /// <summary>
    /// The instance whose coroutine drives the shared timer; cleared when that timer expires.
    /// </summary>
    static private BonusItemPegExplosion s_active_owner = null;
	/// <summary>
	/// Grants collected by this instance that wait for the panel change; each one is worth one
	/// duration.
	/// </summary>
	private int m_times_to_give_bonus = 0;

	protected override void activate_bonus_logic()
	{
        // With the effect running, the grant is added straight to the shared timer and never waits
        // for the panel change.
        if (s_timer > 0)
        {
            s_timer += m_duration;
            if(m_destroy_if_active)
            {
                Object.Destroy(this.gameObject);
            }
        }
		else
		{
			m_times_to_give_bonus ++;
			if(GameUIManager.get_instance() != null)
			{
				GameUIManager.get_instance().register_panel_change_delegate(give_bonus_to_player,GameUIManager.PanelChange.PANEL_MAIN);
			}
		}
	}

	/// <summary>
	/// On the owner path with no pending grants, the timer is set to 0 and the coroutine ends on
	/// its first pass, putting the previous peg count back.
	/// </summary>
	public void give_bonus_to_player()
	{
		if(GameUIManager.get_instance() != null)
		{
			GameUIManager.get_instance().unregister_panel_change_delegate(give_bonus_to_player,GameUIManager.PanelChange.PANEL_MAIN);
		}

        if (s_active_owner != null)
        {
            // Example: two pending grants of 30 seconds each add 60 seconds to the running effect.
            s_timer += m_duration * m_times_to_give_bonus;
            m_times_to_give_bonus = 0;
            if (m_destroy_if_active)
            {
                Object.Destroy(this.gameObject);
            }
            else
            {
                renderer.enabled = false;
                foreach (Transform child in transform)
                {
                    if (child != null)
                    {
                        child.gameObject.active = false;
                    }
                }
            }
            return;
        }

        m_bonus_active = true;
        renderer.enabled = false;

        foreach (Transform child in transform)
        {
            if (child != null)
            {
                child.gameObject.active = false;
            }
        }

        PeggleManager peggle_manager = PeggleManager.get_instance();
        if (peggle_manager != null)
        {
            m_initial_special_pegs = peggle_manager.get_special_peggles_in_scene();
            peggle_manager.set_special_peggles_in_scene(m_num_of_special_pegs);
            peggle_manager.instantiate_special_peggles(m_num_of_special_pegs, m_time_between_spawns);
        }

        s_timer = m_duration * m_times_to_give_bonus;
		m_times_to_give_bonus = 0;

        if (GameUIManagerPaplinko.get_instance_paplinko() != null)
        {
            GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Special Pegs");
        }

        s_active_owner = this;
        StartCoroutine(active_bonus_coroutine());
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while (m_bonus_active)
		{
			s_timer -= GameBase.get_in_game_delta_time();

			if (s_timer <= 0)
			{
				m_bonus_active = false;
				if (s_active_owner == this)
				{
					s_active_owner = null;
				}

				PeggleManager peggle_manager = PeggleManager.get_instance();
				if (peggle_manager != null)
				{

					peggle_manager.set_special_peggles_in_scene(m_initial_special_pegs);
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

    private float get_remaining_time()
    {
        return s_timer;
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        // Only one instance re-applies the effect, so a later load returns once another instance
        // owns it.
        if (s_active_owner != null && s_active_owner != this)
        {
            return;
        }
        string saveKey = "s" + scene + "::" + "bi_pe" + "::";
        s_timer = SaveSystem.GetFloat(saveKey + "timer", s_timer);
		m_times_to_give_bonus = SaveSystem.GetInt(saveKey + "m_times_to_give_bonus",0);

		if(m_times_to_give_bonus > 0)
		{
            // Pending grants saved before the panel change are turned into time at once. Example:
            // 10 seconds saved plus two grants of 30 seconds gives 70.
            s_timer += m_duration* m_times_to_give_bonus;
            m_times_to_give_bonus= 0;
		}

        if (s_timer > 0)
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

            PeggleManager peggle_manager = PeggleManager.get_instance();
            if (peggle_manager != null)
            {
                // Records the count in force before the effect so that expiry can put it back.
                m_initial_special_pegs = peggle_manager.get_special_peggles_in_scene();
                peggle_manager.set_special_peggles_in_scene(m_num_of_special_pegs);
                peggle_manager.instantiate_special_peggles(m_num_of_special_pegs, m_time_between_spawns);
            }

            if (GameUIManagerPaplinko.get_instance_paplinko() != null)
            {
                GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Special Pegs");
            }

            s_active_owner = this;
            StartCoroutine(active_bonus_coroutine());
        }
    }

    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);

        string saveKey = "s" + scene + "::" + "bi_pe" + "::";
        SaveSystem.SetFloat(saveKey + "timer", s_timer);
        SaveSystem.SetInt(saveKey + "m_times_to_give_bonus", m_times_to_give_bonus);
    }
}
