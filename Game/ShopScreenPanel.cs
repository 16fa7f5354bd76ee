/*
 * Builds one shop tab's scroll list. On Amazon builds, the extra items are spliced in first. Items
 * are then laid out two per page, each page holding one component above centre and one below, and
 * an odd count is padded with a coming-soon component. Pages are added to the scroll list in item
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopScreenPanel : MonoBehaviour {

	/// <summary>
	/// Pairs an item prefab with the prefab shown once it is unlocked; ShopScreenComponent.init
	/// clones both.
	/// </summary>
	[System.Serializable]
	private class ShopPanelItem {
		public ShopItemBase shop_item_base = null;
		public UnlockedShopItem unlocked_shop_item = null;
	}

	[SerializeField]
	private UIListItemContainer m_page_prefab = null;

	[SerializeField]
	private ShopScreenComponent m_shop_component_prefab = null;

	[SerializeField]
	private ShopScreenComponent m_coming_soon_prefab = null;

	[SerializeField]
	private UIScrollList m_shop_screen_scroll_list = null;

	[SerializeField]
	private ShopPanelItem[] m_shop_panel_items = null;

	[SerializeField]
	private ShopPanelItem[] m_amazon_shop_panel_items = null;

	/// <summary>
	/// Position in m_shop_panel_items where the Amazon items are inserted; List.InsertRange throws
	/// if it exceeds the list's count.
	/// </summary>
	[SerializeField]
	private int m_amazon_items_start_index = 0;

	[SerializeField]
	private float m_component_spacing = 6.2f;

	private ShopScreenComponent[] m_shop_components = null;

	public void init() {
		if (Platforms.isAmazon()) {
				// Insert the amazon shop items into the ShopScreen
				List<ShopPanelItem> joined_panel_items = new List<ShopPanelItem>(m_shop_panel_items);
				joined_panel_items.InsertRange(m_amazon_items_start_index, m_amazon_shop_panel_items);
				m_shop_panel_items = joined_panel_items.ToArray();
		}

		gameObject.SetActiveRecursively(true);
		if(m_shop_screen_scroll_list != null) {
			List<UIListItemContainer> pages = new List<UIListItemContainer>();
			// Example: 5 items give ceil(2.5) = 3 pages and 6 slots, and the last slot gets a
			// coming-soon component.
			int pages_count = Mathf.CeilToInt(m_shop_panel_items.Length / 2.0f);
			m_shop_components = new ShopScreenComponent[pages_count * 2];

			for(int i=0;i<pages_count;i++) {
				UIListItemContainer page = (UIListItemContainer)GameObject.Instantiate(m_page_prefab);

				for(int j=0;j<2;j++) {
					if(i*2+j < m_shop_panel_items.Length) {
						ShopScreenComponent shop_component = (ShopScreenComponent)GameObject.Instantiate(m_shop_component_prefab);
						shop_component.transform.parent = page.transform;
						// j%2*2 - 1 gives -1 for j = 0 and +1 for j = 1, so with the default
						// spacing the first component sits at y = +6.2 and the second at y = -6.2.
						shop_component.transform.localPosition = -Vector3.up*(float)(j%2*2 - 1) * m_component_spacing;
						// The page index i is passed as the item's page number.
						shop_component.init(m_shop_panel_items[i*2+j].shop_item_base, m_shop_panel_items[i*2+j].unlocked_shop_item, this, m_shop_screen_scroll_list, i);
						m_shop_components[i*2+j] = shop_component;
					}
					else {
						ShopScreenComponent shop_component = (ShopScreenComponent)GameObject.Instantiate(m_coming_soon_prefab);
						shop_component.transform.parent = page.transform;
						shop_component.transform.localPosition = -Vector3.up*(float)(j%2*2 - 1) * m_component_spacing;
						m_shop_components[i*2+j] = shop_component;
					}
				}
				pages.Add(page);
			}
			for(int i=0;i<pages.Count;i++) {
				m_shop_screen_scroll_list.AddItem(pages[i]);	
			}	
		}
		gameObject.SetActiveRecursively(false);
	}
}
