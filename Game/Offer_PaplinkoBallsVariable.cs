/*
 * Purchase action registered as "BallsVariable". It grants balls in an amount that ABVariables
 * gives for the key passed to initialize, and it reads that amount again at each unlock.
 */
using UnityEngine;

[IAPOfferActionName("BallsVariable")]
public class Offer_PaplinkoBallsVariable : IAPOfferActionConsumable
{
	[SerializeField] protected string m_offer_lookup_key = string.Empty; // For retrieving from the AB variables for the amount rewarded

	public override bool initialize(string val)
	{
		m_offer_lookup_key = val;

		// For debugging
		return !string.IsNullOrEmpty(m_offer_lookup_key);
	}

	public override void unlock_from_purchase()
	{
		var player = Player.get_instance();
		// With no Player instance, the purchase grants nothing.
		if (player == null) { return; }
		player.increment_current_consumable (get_num_consumables (), false, true);
	}

	public override int get_num_consumables()
	{
		return ABVariables.get_iap_reward_amount(m_offer_lookup_key);
	}
}
