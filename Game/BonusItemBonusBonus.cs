/*
 * Raises the running game's score multiplier by a serialized amount on each activation, and does
 * nothing when no game instance exists.
 */
using UnityEngine;

public class BonusItemBonusBonus : BonusItem
{
	[SerializeField] private float m_multiplier_increase_amount = 1.5f;

	protected override void activate_bonus_logic()
    {
        GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();

        if (paplinko_game)
        {
			paplinko_game.add_to_score_multiplier(m_multiplier_increase_amount,true);
        }
    }
}
