/*
 * An in-app purchase offer that grants balls: initialize parses the ball count from a string, and
 * a purchase adds that many to the player.
 */
using UnityEngine;

[IAPOfferActionNameAttribute("Balls")]
public class Offer_PaplinkoBalls : IAPOfferActionConsumable
{
    [SerializeField]
    private int m_num_balls = 0;

    public override bool initialize(string val)
    {
        // When parsing fails, TryParse sets the count to 0 and the offer reports failure.
        return (int.TryParse(val, out m_num_balls));
    }

    public override void unlock_from_purchase()
    {
        Player player = Player.get_instance();
        player.increment_current_consumable(m_num_balls, false, true);
    }

    public override int get_num_consumables()
    {
        return m_num_balls;
    }
}
