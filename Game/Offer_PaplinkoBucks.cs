/*
 * An in-app purchase offer that grants premium currency: initialize parses the amount, and a
 * purchase adds it to the player and logs a gain event.
 */
using UnityEngine;
using System.Collections.Generic;

[IAPOfferActionNameAttribute("Bucks")]
public class Offer_PaplinkoBucks : IAPOfferActionConsumable
{
    [SerializeField]
    private int m_num_bucks = 0;

    public override bool initialize(string val)
    {
        return (int.TryParse(val, out m_num_bucks));
    }

    public override void unlock_from_purchase()
    {
        Player player = Player.get_instance();
        // The amount parsed in initialize is credited here.
        player.change_current_premium_currency(m_num_bucks, true);

        // The event carries a "GainTransaction" value of "IAP" along with the amount, so currency
        // gains from purchases can be told apart.
        Dictionary<string, string> paramMap = new Dictionary<string, string>();
        paramMap.Add("GainTransaction", "IAP");
        Metrics.track_event(new MetricEventData("PaplinkoBucks_Gained", MetricsManager.CATEGORY_PAPLINKO_BUCKS, "Gained", m_num_bucks, paramMap));
    }

    public override int get_num_consumables()
    {
        return m_num_bucks;
    }
}
