using UnityEngine;
using System.Collections;

/// <summary>
/// Class <c>BonusItemWithCooldown</c> extends BonusItem.
/// Once activated, this bonus has a cooldown time before it can be activated again.
/// </summary>
public class BonusItemWithCooldown : BonusItem
{

	[SerializeField] private float m_cooldown_time = 60f;
	private float m_timer_until_activation;

	/// <summary>
	/// Obtains time before cooldown is finished, for UI display.
	/// </summary>	
	public float get_timer()
	{
		// The countdown can go slightly below zero on its last step, so the displayed value is
		// clamped at zero.
		return Mathf.Max(m_timer_until_activation, 0);
	}

	/// <summary>
	/// Extends can_activate_bonus to check cooldown.
	/// </summary>
	public override bool can_activate_bonus()
	{
		return (m_timer_until_activation <= 0 && base.can_activate_bonus());
	}

	/// <summary>
	/// Activates this bonus and begins cooldown.
	/// </summary>
	protected override void activate_bonus_logic()
	{
		// Each activation restarts the cooldown at its full length and starts a new countdown
		// coroutine.
		m_timer_until_activation = m_cooldown_time;

		StartCoroutine(count_down_timer());
	}
         

	private IEnumerator count_down_timer()
	{
		// Counts down in in-game time, so the cooldown follows that clock rather than real time.
		while(m_timer_until_activation > 0)
		{
			yield return new WaitForEndOfFrame();
			m_timer_until_activation -= GameBase.get_in_game_delta_time();
		}
	}
}
