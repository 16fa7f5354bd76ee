/*
 * Hands a purchase to the registered handler: register_delegate keeps a single callback, replacing
 * any earlier one, and invoke_method calls it with this item, doing nothing if none is set.
 */
using UnityEngine;

public class ShopItemWithDelegate : ShopItemGeneric
{
	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public delegate void ShopItemDelegate(ShopItemBase shop_item);
	private ShopItemDelegate m_shop_item_delegate;
	
	public void register_delegate(ShopItemDelegate shop_item_delegate)
	{
		m_shop_item_delegate = shop_item_delegate;
	}
	
	//-------------------------------------
	public override void invoke_method()
	{
		if(m_shop_item_delegate != null)
		{
			m_shop_item_delegate(this);
		}
	}
}
