/*
 * Purchase action registered as "BucksVariable". It adds premium currency in an amount that
 * ABVariables gives for the key passed to initialize. It then reports the gain as a critical
 * "Earned" metric with the source IAP.
 */
using System.Collections.Generic;
using UnityEngine;

[IAPOfferActionName("BucksVariable")]
public class Offer_PaplinkoBucksVariable : IAPOfferActionConsumable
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
		if (player == null) { return; }
		player.change_current_premium_currency(get_num_consumables(), true);

		// The amount is looked up a second time here rather than reusing the value granted above.
		Singleton<MetricsManager>.Instance.track_event(
			new MetricEventData(
				"Earned",
				"Resources",
				"PaplinkoBucks",
				new Dictionary<string, string>() { { "Source", "IAP" } },
				get_num_consumables()
			),
			MetricsLevel.Critical
		);
	}
	
	public override int get_num_consumables()
	{
		return ABVariables.get_iap_reward_amount(m_offer_lookup_key);
	}
}
