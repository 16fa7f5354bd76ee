/*
 * Purchase confirmation pop-up. display_confirm_purchase_item shows the cost and the player's
 * balance, moves the shop screen's selected icon onto the pop-up, and filters currency icons.
 * confirm_purchase_item spends the currency through Player, logs metrics, and unlocks or invokes
 * the selected item. It then tells the shop screen and closes through deactivate_screen, which
 * also destroys that icon. cancel_purchase_item only closes.
 */
using UnityEngine;

public class ShopScreenPopUpConfirmPurchase : ShopScreenPopUpBase
{
    #region Editor Fields
    [SerializeField]
    private TextMesh m_current_currency_text_mesh;

    [SerializeField]
    private ShopScreenCurrencyIconDescription[] m_currency_icon_list;

    [SerializeField]
    private string m_confirm_purchase_prefix = "x ";
    #endregion
    
    /// <summary>
    /// The cost shown comes from the caller, but confirm_purchase_item later charges the selected
    /// item's own cost and currency.
    /// </summary>
    public void display_confirm_purchase_item(int item_cost, ShopItemBase.CurrencyType currency_type)
    {
        if (m_shop_screen)
        {
            m_shop_screen.set_display_pop_up_screen(true);
        }

        if (m_screen_main_text_mesh)
        {
            // With the default prefix "x " and a cost of 50, the text reads "x 50".
            m_screen_main_text_mesh.text = m_confirm_purchase_prefix + item_cost.ToString();
        }
        

        // This shows the player's balance in the chosen currency; other currency types leave the
        // text as it was.
        if (m_current_currency_text_mesh)
        {
            if (currency_type == ShopItemBase.CurrencyType.BONUS_CURRENCY)
            {
                Player player = Player.get_instance();
                if (player)
                {
                    m_current_currency_text_mesh.text = player.get_current_bonus_currency().ToString();
                }
            }
            else if (currency_type == ShopItemBase.CurrencyType.PREMIUM_CURRENCY)
            {
                Player player = Player.get_instance();
                if(player)
                {
                    m_current_currency_text_mesh.text = player.get_current_premium_currency().ToString();
                }
            }
        }


        if (m_shop_screen)
        {
            GameObject currently_selected_icon = m_shop_screen.get_currently_selected_icon();
            if (currently_selected_icon)
            {
                // The icon is reparented under the pop-up's icon location and centred on it.
                // m_icon_location must be assigned for this to work.
                currently_selected_icon.transform.parent = m_icon_location.transform;
                currently_selected_icon.transform.localPosition = Vector3.zero;

                foreach (Transform t in currently_selected_icon.transform)
                {
                    TextMesh text_mesh = t.gameObject.GetComponent<TextMesh>();
                    if(text_mesh != null)
                    {
                        // Each direct child TextMesh is moved by -1 on local z. The offset is
                        // added rather than set, so it accumulates each time the same icon is
                        // displayed.
                        text_mesh.transform.localPosition += new Vector3(0.0f, 0.0f, -1.0f);
                    }
                }
            }
        }


        // The tree is activated before icon filtering because recursive activation would turn the
        // hidden currency icons back on.
        this.gameObject.SetActiveRecursively(true);
        foreach (ShopScreenCurrencyIconDescription icon_description in m_currency_icon_list)
        {
            icon_description.show_icons(icon_description.currency_type == currency_type);
        }
    }

    public void confirm_purchase_item()
    {
        // Nothing is bought unless the pop-up is showing and a shop screen is set. The pop-up is
        // closed in every case.
        if (this.gameObject.active && m_shop_screen)
        {
            ShopItemBase shop_item = m_shop_screen.get_currently_selected_item();
            if (shop_item != null)
            {
                // This stays false when the player is missing, lacks funds, or the item's currency
                // is neither bonus nor premium.
                bool purchase_ok = false;
                if (shop_item.get_currency_type() == ShopItemBase.CurrencyType.BONUS_CURRENCY)
                {
                    Player player = Player.get_instance();
                    if (player && player.can_spend_bonus_currency_amount(shop_item.get_currency_cost()))
                    {
                        player.actually_spend_bonus_amount(shop_item.get_currency_cost());
                        purchase_ok = true;

                        // Metrics only cover the unlock types below; a bonus purchase of any other
                        // type is still charged and unlocked, just not logged.
                        if (shop_item.get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
                        {
                            MetricsManager.log_aggregate_event("Coins::Trade1000", "Type", 1000, "Character", shop_item.get_currency_cost());
                            MetricsManager.log_event_with_parameters("Shop::BallCharacterPurchased", "Item", shop_item.get_product_name());
                        }
                        else if (shop_item.get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
                        {
                            MetricsManager.log_aggregate_event("Coins::Trade1000", "Type", 1000, "Background", shop_item.get_currency_cost());
                            MetricsManager.log_event_with_parameters("Shop::BackgroundPurchased", "Item", shop_item.get_product_name());
                        }
                        else if (shop_item.name.Contains("PaplinkoBall"))
                        {
                            Debug.Log("" + shop_item.get_currency_cost());
                            MetricsManager.log_aggregate_event("Coins::Trade1000", "Type", 1000, "PaplinkoBalls", shop_item.get_currency_cost());
                            MetricsManager.log_event_with_parameters("Shop::PaplinkoBallsPurchased", "Item", shop_item.get_product_name());
                        }

                    }
                }
                else if (shop_item.get_currency_type() == ShopItemBase.CurrencyType.PREMIUM_CURRENCY)
                {
                    Player player = Player.get_instance();
                    if (player && player.can_spend_premium_currency_amount(shop_item.get_currency_cost()))
                    {
                        player.actually_spend_premium_amount(shop_item.get_currency_cost());
                        // Premium purchases only log metrics for backgrounds and consumables.
                        if (shop_item.get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
                        {
                            MetricsManager.log_aggregate_event("PaplinkoBuck::Spend5", "Type", 5, "Background", shop_item.get_currency_cost());
                            MetricsManager.log_event_with_parameters("Shop::BackgroundPurchased", "Item", shop_item.get_product_name());

                        }
                        else if (shop_item.get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
                        {
                            MetricsManager.log_aggregate_event("PaplinkoBuck::Spend5", "Type", 5, "Character", shop_item.get_currency_cost());
                            MetricsManager.log_event_with_parameters("Shop::BallCharacterPurchased", "Item", shop_item.get_product_name());
                        }

                        purchase_ok = true;
                    }
                }

                if (purchase_ok)
                {
                    // One-time unlocks are marked unlocked, switched on and saved through the shop
                    // screen. Repeatable items run their method on every purchase.
                    if (shop_item.does_unlock_once())
                    {
                        shop_item.set_unlock_state(true);
                        shop_item.turn_on();
                        m_shop_screen.set_saved_unlock(shop_item, true);
                    }
                    else
                    {
                        shop_item.invoke_method();
                    }

                    if (m_shop_screen)
                    {
                        m_shop_screen.confirm_purchase_item();
                    }
                }
            }
        }

        // The object is hidden first, so deactivate_screen skips its own hide and only clears the
        // flag and destroys the selected icon.
        this.gameObject.SetActiveRecursively(false);
        deactivate_screen();
    }

    public void cancel_purchase_item()
    {
        deactivate_screen();
    }
}
