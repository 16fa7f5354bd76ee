using System.Collections;
using UnityEngine;
using Prime31;

/// <summary>
/// Adds a score multiplier for a limited time. The timer is static, so all point boost instances
/// share one countdown.
/// </summary>
public class BonusItemPointBoost : BonusItem
{
	[SerializeField] private bool m_destroy_if_active;

	private static float s_point_boost_timer = 0;
	private int m_times_to_give_bonus = 0;

	[SerializeField] private float m_temporary_multiplier_amount = 2f;
	[SerializeField] private float m_point_boost_duration = 10f;


	/// <summary>
	/// Once activated, set time and active status.
	/// </summary>
	protected override void activate_bonus_logic()
	{
		// A boost is already running, so this one only extends the shared timer. Example: 4
		// seconds left plus a 10 second duration gives 14.
		if(s_point_boost_timer > 0)
		{
			s_point_boost_timer += m_point_boost_duration;
			if(m_destroy_if_active)
			{
				Destroy(gameObject);
			}

			return;
		}

		// Counts activations that are waiting for the main panel, so several pickups before it
		// shows stack into one longer timer.
		m_times_to_give_bonus++;

		// Give the bonus once the main panel is shown.
		GameUIManager ui_mgr = GameUIManager.get_instance();
		if(ui_mgr != null)
		{
			// The bonus is only granted when the main panel appears. Without a UI manager the
			// delegate is never registered and the bonus is never given.
			ui_mgr.register_panel_change_delegate(give_bonus_to_player, GameUIManager.PanelChange.PANEL_MAIN);
		}
	}


	/// <summary>
	/// Once activated, set time and active status.
	/// </summary>
	public void give_bonus_to_player()
	{
		// Clean up.
		GameUIManager ui_mgr = GameUIManager.get_instance();
		if(ui_mgr != null)
		{
			// Unregisters first so later returns to the main panel do not grant the bonus again.
			ui_mgr.unregister_panel_change_delegate(give_bonus_to_player, GameUIManager.PanelChange.PANEL_MAIN);
		}

		// Another instance already runs the boost, so only extend the shared timer.
		if(s_point_boost_timer > 0)
		{
			s_point_boost_timer += m_point_boost_duration * m_times_to_give_bonus;
			m_times_to_give_bonus = 0;
			if(m_destroy_if_active)
			{
				Destroy(gameObject);
			}
			else
			{
				renderer.enabled = false;
				foreach(Transform child in transform)
				{
					if(child != null)
					{
						child.gameObject.active = false;
					}
				}
			}

			return;
		}

		m_bonus_active = true;

		// Hide the bonus object.
		renderer.enabled = false;
		foreach(Transform child in transform)
		{
			if(child != null)
			{
				child.gameObject.active = false;
			}
		}

		if(GamePaplinko.get_instance_paplinko() != null)
		{
			GamePaplinko.get_instance_paplinko().set_bonus_score_multiplier(m_temporary_multiplier_amount);
		}

		// The timer is set, not added to. Example: two pending activations at 10 seconds each give
		// 20 seconds.
		s_point_boost_timer = m_point_boost_duration * m_times_to_give_bonus;
		m_times_to_give_bonus = 0;

		GameUIManagerPaplinko ui_mgr_p = GameUIManagerPaplinko.get_instance_paplinko();
		if(ui_mgr_p != null)
		{
			// Pass a delegate function for the ui manager to be able to poll the remaining time left
			ui_mgr_p.addTimer(get_remaining_time, "Point Boost");
		}

		if(PeggleManager.get_instance())
		{
			PeggleManager.get_instance().set_peggle_score_text_color(PopUpManager.FontColors.GREEN);
		}

		// Init coroutine block.
		StartCoroutine(active_bonus_coroutine());
	}


	/// <summary>
	/// Run while the bonus is active.
	/// </summary>
	protected override IEnumerator active_bonus_coroutine()
	{
		while(m_bonus_active)
		{
			// Do my job.
			s_point_boost_timer -= GameBase.get_in_game_delta_time();
			// When the timer reaches zero the multiplier goes back to 1 and the score text colour
			// is cleared. The loop then exits because the active flag is false.
			if(s_point_boost_timer <= 0)
			{
				// Finishing up:
				m_bonus_active = false;

				if(GamePaplinko.get_instance_paplinko() != null)
				{
					GamePaplinko.get_instance_paplinko().set_bonus_score_multiplier(1f);
				}

				if(PeggleManager.get_instance())
				{
					PeggleManager.get_instance().set_peggle_score_text_color(PopUpManager.FontColors.NONE);
				}
			}

			// Wait until next frame.
			yield return new WaitForEndOfFrame();
		}
	}


	/// <summary>
	/// Get the remaining time for the point boost.
	/// </summary>
	private float get_remaining_time()
	{
		return s_point_boost_timer;
	}


	/// <summary>
	/// Continue loading a bonus item instance.
	/// </summary>
	public override void load_instance_data(int scene)
	{
		base.load_instance_data(scene);

		// The timer is shared: once an instance loaded earlier runs the boost, this one restores
		// nothing, so it neither hides itself nor drains the timer a second time.
		foreach(BonusItemPointBoost other in FindObjectsOfType(typeof(BonusItemPointBoost)))
		{
			if(other.m_bonus_active)
			{
				return;
			}
		}

		string base_key = "s" + scene + "::bi_pb::";
		// The saved timer overrides the current static value. The current value is used only when
		// no saved value exists.
		s_point_boost_timer = SaveSystem.GetFloat(base_key + "timer", s_point_boost_timer);
		m_times_to_give_bonus = SaveSystem.GetInt(base_key + "m_times_to_give_bonus", 0);

		// Activations still waiting for the main panel at save time are turned straight into boost
		// time on load, with no wait for the panel.
		if(m_times_to_give_bonus > 0)
		{
			s_point_boost_timer += m_point_boost_duration * m_times_to_give_bonus;
			m_times_to_give_bonus = 0;
		}

		if(s_point_boost_timer > 0)
		{
			m_bonus_active = true;

			// Hide the bonus object.
			renderer.enabled = false;
			foreach(Transform child in transform)
			{
				if(child != null)
				{
					child.gameObject.active = false;
				}
			}

			if(GamePaplinko.get_instance_paplinko() != null)
			{
				GamePaplinko.get_instance_paplinko().set_bonus_score_multiplier(m_temporary_multiplier_amount);
			}

			GameUIManagerPaplinko ui_mgr_p = GameUIManagerPaplinko.get_instance_paplinko();
			if(ui_mgr_p != null)
			{
				// Pass a delegate function for the ui manager to be able to poll the remaining time left
				ui_mgr_p.addTimer(get_remaining_time, "Point Boost");
			}

			if(PeggleManager.get_instance())
			{
				PeggleManager.get_instance().set_peggle_score_text_color(PopUpManager.FontColors.GREEN);
			}

			// Init coroutine block.
			StartCoroutine(active_bonus_coroutine());
		}
	}


	/// <summary>
	/// Save instance data.
	/// </summary>
	public override void save_instance_data(int scene)
	{
		base.save_instance_data(scene);

		string base_key = "s" + scene + "::bi_pb::";
		// The pending count is saved along with the timer so a boost that was waiting is not lost
		// across save and load.
		SaveSystem.SetFloat(base_key + "timer", s_point_boost_timer);
		SaveSystem.SetInt(base_key + "m_times_to_give_bonus", m_times_to_give_bonus);
	}
}
