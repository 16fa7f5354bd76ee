using UnityEngine;

/// <summary>
/// As its name implies, this script hooks up the buttons.
/// This can be problematic for very specific scripts (IAP, earning balls, etc)
/// Therefore it is recommended to only use this for really generic scripts, where we
/// want to capture functionality larger than its individual gameobject.  (For instance,
/// don't use ShopItemIAP).  (See, I told you it was problematic).
/// </summary>
public class ShopButtonHookups : MonoBehaviour 
{
    [System.Serializable]
    protected class ValueButtonPair
    {
        public int m_value;
        public ShopItemWithDelegate m_shop_item;
    }

    [SerializeField]
    private ValueButtonPair[] m_buy_consumable_buttons = new ValueButtonPair[4];
	
    public void init()
    {
        foreach (ValueButtonPair button_pair in m_buy_consumable_buttons)
        {
            if (button_pair.m_shop_item)
            {
		        // Every registered item shares one handler, and the item passed in decides which
		        // pair pays out.
		        button_pair.m_shop_item.register_delegate(redeem_consumables);
            }
        }
	}

	public void redeem_consumables(ShopItemBase shop_item)
	{
		foreach (ValueButtonPair button_pair in m_buy_consumable_buttons )
		{
			// Each pair that references this item pays out, so an item listed twice grants its
			// value twice.
			if (button_pair.m_shop_item == shop_item)
			{
				Player current_player = Player.get_instance();
		        if (current_player)
		        {
			        current_player.increment_current_consumable(button_pair.m_value, false, true);
                    MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "Trade", button_pair.m_value);
		        }
			}
		}
	}
}
