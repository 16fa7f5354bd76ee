/*
 * Collecting this bonus adds m_multiplier_increase_amount to the game's score multiplier, if a
 * game instance exists.
 */
using UnityEngine;


public class BonusItemMultiplierBonus : BonusItem {
	
	[SerializeField]
	private float m_multiplier_increase_amount = 1.0f;
	
	protected override void activate_bonus_logic() 
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko)
		{
            game_paplinko.add_to_score_multiplier(m_multiplier_increase_amount, true);
		}
	}
}
