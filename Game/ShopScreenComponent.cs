/*
 * Holds one shop slot. init clones the given item and its unlocked counterpart under this object,
 * and tells the clone its panel, scroll list and page. It links the clone to the unlocked copy
 * when the clone is unlockable, and replaces both click sounds with audio sources supplied by
 * SoundManager. If either argument is null, nothing is created and the slot stays empty. The
 * sounds are left unchanged when there is no SoundManager.
 */
using UnityEngine;

public class ShopScreenComponent : MonoBehaviour {

	private ShopItemBase m_shop_item = null;

	private UnlockedShopItem m_unlocked_shop_item = null;

	public void init(ShopItemBase shop_item_base, UnlockedShopItem unlocked_shop_item, ShopScreenPanel parent_panel, UIScrollList parent_scroll_list, int page_number) {
		if(shop_item_base != null && unlocked_shop_item != null) {
			m_shop_item = ((GameObject)GameObject.Instantiate(shop_item_base.gameObject)).GetComponent<ShopItemBase>();
			m_shop_item.transform.parent = transform;
			m_shop_item.transform.localPosition = Vector3.zero;
			m_shop_item.set_parent_panel(parent_panel);
			m_shop_item.set_parent_scroll_list(parent_scroll_list);
			m_shop_item.set_page_number(page_number);

			m_unlocked_shop_item = ((GameObject)GameObject.Instantiate(unlocked_shop_item.gameObject)).GetComponent<UnlockedShopItem>();
			m_unlocked_shop_item.transform.parent = transform;
			m_unlocked_shop_item.transform.localPosition = Vector3.zero;

			ShopItemUnlockable shop_item_unlockable = m_shop_item.GetComponent<ShopItemUnlockable>();
			if(shop_item_unlockable != null) {
				shop_item_unlockable.set_unlocked_button(m_unlocked_shop_item);
			}
			//we need to set up our sounds
			SoundManager manager = SoundManager.get_instance();
			if(manager) {
				UIButton shop_button = m_shop_item.GetComponent<UIButton>();
				if(shop_button != null) {
					shop_button.soundOnClick = manager.get_audio_source_from_prefab(shop_button.soundOnClick);		
				}
				
				m_unlocked_shop_item.soundToPlay = manager.get_audio_source_from_prefab(m_unlocked_shop_item.soundToPlay);
			}
		}
	}

}
