/*
 * Shared base for shop pop-ups that belong to a ShopScreen. init stores the shop screen and hides
 * the whole object tree. deactivate_screen clears the shop screen's pop-up flag, hides the tree,
 * and then has the shop screen destroy its selected icon. Subclasses write m_screen_main_text_mesh
 * and may parent that icon under m_icon_location before it is destroyed.
 */
using UnityEngine;
using System;

public abstract class ShopScreenPopUpBase : MonoBehaviour
{
    #region Serializable Classes
    [Serializable]
    public class ShopScreenCurrencyIconDescription
    {
        public ShopItemBase.CurrencyType currency_type;
        public GameObject[] icon_list;

        public void show_icons(bool show)
        {
            for (int i=0; i<icon_list.Length; i++)
            {
                // Empty or destroyed entries in icon_list are skipped.
                if (icon_list[i])
                {
                    icon_list[i].active = show;
                }
            }
        }
    }
    #endregion

    [SerializeField]
    protected GameObject m_icon_location;

    [SerializeField]
    protected TextMesh m_screen_main_text_mesh;

    protected ShopScreen m_shop_screen;

    public void init(ShopScreen shop_screen)
    {
        m_shop_screen = shop_screen;
        this.gameObject.SetActiveRecursively(false);
    }

    public GameObject get_icon_location()
    {
        return m_icon_location;
    }

    public virtual void deactivate_screen()
    {
        if (m_shop_screen)
        {
            m_shop_screen.set_display_pop_up_screen(false);
        }

        // Subclasses may already have hidden the object before calling this, so it is only hidden
        // when still active.
        if (this.gameObject.active)
        {
            this.gameObject.SetActiveRecursively(false);
        }

        if (m_shop_screen)
        {
            m_shop_screen.destroy_currently_selected_icon();
        }
    }
}
