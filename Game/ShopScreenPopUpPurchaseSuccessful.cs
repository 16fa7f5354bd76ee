/*
 * Pop-up that briefly confirms a purchase. activate_purchase_successful activates the tree and
 * starts a coroutine. The coroutine writes the prefix and the selected item's product name and
 * parents the selected icon under m_icon_location. After m_display_success_time seconds it calls
 * deactivate_screen, which hides the pop-up and has the shop screen destroy that icon.
 */
using UnityEngine;
using System.Collections;

public class ShopScreenPopUpPurchaseSuccessful : ShopScreenPopUpBase
{
    [SerializeField]
    private string m_purchase_successful_prefix = "You have successfully\npurchased";

    [SerializeField]
    private float m_display_success_time = 2.0f;

    

    public void activate_purchase_successful()
    {
        this.gameObject.SetActiveRecursively(true);
        StartCoroutine(display_purchase_successful());
    }

    private IEnumerator display_purchase_successful()
    {
        if (m_shop_screen)
        {
            ShopItemBase shop_item = m_shop_screen.get_currently_selected_item();
            if (m_screen_main_text_mesh && shop_item)
            {
                m_screen_main_text_mesh.text = m_purchase_successful_prefix + "\n" + shop_item.get_product_name();
            }

            this.gameObject.SetActiveRecursively(true);

            GameObject currently_selected_icon = m_shop_screen.get_currently_selected_icon();
            if (currently_selected_icon)
            {
                currently_selected_icon.transform.parent = m_icon_location.transform;
                currently_selected_icon.transform.localPosition = Vector3.zero;
            }
        }

        // WaitForSeconds runs on scaled time, so with the default of 2.0 the pop-up closes two
        // game-time seconds later.
        yield return new WaitForSeconds(m_display_success_time);

        deactivate_screen();
    }
}
