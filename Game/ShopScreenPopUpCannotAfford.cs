/*
 * Pop-up shown when the player cannot afford an item. display_cannot_afford_screen sets the shop
 * screen's pop-up flag, activates the object tree, writes the player's balance in the given
 * currency, and shows only the icon sets for that currency. dismiss_screen clears the flag and
 * hides the tree. init must run first so m_shop_screen is set.
 */
using UnityEngine;

public class ShopScreenPopUpCannotAfford : MonoBehaviour
{
    #region Editor Fields
    [SerializeField]
    private TextMesh m_price_text_mesh;

    [SerializeField]
    private ShopScreenPopUpBase.ShopScreenCurrencyIconDescription[] m_currency_icon_list;
    #endregion

    private ShopScreen m_shop_screen;

    public void init(ShopScreen shop_screen)
    {
        m_shop_screen = shop_screen;
        this.gameObject.SetActiveRecursively(false);
    }

    public void display_cannot_afford_screen(ShopItemBase.CurrencyType currency_type)
    {
        if (m_shop_screen)
        {
            m_shop_screen.set_display_pop_up_screen(true);
        }

        this.gameObject.SetActiveRecursively(true);

        if (m_price_text_mesh)
        {
            // The text shows the player's current balance, not the item's price; any other
            // currency type leaves the text unchanged.
            if (currency_type == ShopItemBase.CurrencyType.BONUS_CURRENCY)
            {
                Player player = Player.get_instance();
                if (player)
                {
                    m_price_text_mesh.text = player.get_current_bonus_currency().ToString();
                }
            }
            else if (currency_type == ShopItemBase.CurrencyType.PREMIUM_CURRENCY)
            {
                Player player = Player.get_instance();
                if(player)
                {
                    m_price_text_mesh.text = player.get_current_premium_currency().ToString();
                }
            }
        }

        // This runs after the tree is activated, because recursive activation turns on every
        // currency's icons. For example, PREMIUM_CURRENCY shows the premium icon set and hides the
        // bonus set.
        foreach (ShopScreenPopUpBase.ShopScreenCurrencyIconDescription icon_description in m_currency_icon_list)
        {
            icon_description.show_icons(icon_description.currency_type == currency_type);
        }
    }

    public void dismiss_screen()
    {
        if (m_shop_screen)
        {
            m_shop_screen.set_display_pop_up_screen(false);
        }

        if (this.gameObject.active)
        {
            this.gameObject.SetActiveRecursively(false);
        }
    }
}
