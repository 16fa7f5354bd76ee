/*
 * Keeps a static registry of groups keyed by integer id, each holding unlocked shop items that
 * behave as a set. add_to_group finds the group with the given id or creates it, and the private
 * constructor adds every new group to s_groups. Callers use deactivate_all or deactivate_all_but
 * to switch item icons off and activate_default to switch the chosen default back on.
 * empty_static_variables clears the registry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemGroup
{
	//=========================================================
	// PRIVATE VARIABLES
	//=========================================================
	private int m_group_id;
	private UnlockedShopItem m_default_item = null;

	private List<UnlockedShopItem> m_shop_items = new List<UnlockedShopItem>();

	/// <summary>
	/// Shared by all groups; lookups scan it in order and return the first match, and add_to_group
	/// keeps ids unique by reusing an existing group.
	/// </summary>
	private static List<ShopItemGroup> s_groups = new List<ShopItemGroup>();

	//=========================================================
	// PRIVATE FUNCTIONS
	//=========================================================
	private ShopItemGroup(int id)
	{
		m_group_id = id;
		s_groups.Add(this);
	}
	
	~ShopItemGroup()
	{
		s_groups.Remove(this);
	}
	
	//=========================================================
	// PUBLIC STATIC FUNCTIONS
	//=========================================================
	public static ShopItemGroup add_to_group(UnlockedShopItem shop_item, int group_id)
	{
		ShopItemGroup item_group = null;
		foreach(ShopItemGroup group in s_groups)
		{
			if(group.m_group_id == group_id)
			{
				item_group = group;
				break;
			}
		}
		
		if(item_group == null)
		{
			item_group = new ShopItemGroup(group_id);
		}
		item_group.add_shop_item(shop_item);	
		
		return item_group;
	}
	
	//=========================================================
	public static ShopItemGroup get_group(int group_id)
	{
		foreach(ShopItemGroup group in s_groups)
		{
			if(group.m_group_id == group_id)
			{
				return group;
			}
		}
		
		return null;
	}
	
	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public void add_shop_item(UnlockedShopItem shop_item)
	{
		// Does not check for duplicates, so adding the same item twice lists it twice.
		m_shop_items.Add(shop_item);
	}
	
	//=========================================================
	public void remove_shop_item(UnlockedShopItem shop_item)
	{
		if(m_shop_items.Contains(shop_item))
		{
			m_shop_items.Remove(shop_item);
		}
	}
	
	//=========================================================
	public void deactivate_all()
	{
		foreach(UnlockedShopItem item in m_shop_items)
		{
			item.set_icons_active(false);
		}
	}
	
	//=========================================================
	public void deactivate_all_but(UnlockedShopItem shop_item)
	{
		// Items are compared by reference; the passed item keeps its current icon state rather
		// than being switched on.
		foreach(UnlockedShopItem item in m_shop_items)
		{
			if(item != shop_item)
			{
				item.set_icons_active(false);
			}
		}
	}
	
	//=========================================================	
	
	public void set_default(UnlockedShopItem default_item)
	{
		m_default_item = default_item;
	}
	
	//=========================================================
	public void activate_default()
	{
		// Does nothing until set_default has been called with an item.
		if(m_default_item)
		{
			m_default_item.set_icons_active(true);
		}
	}
	
	
	//=========================================================
	// STATIC FUNCTIONS
	//=========================================================
	public static void empty_static_variables()
	{
		// Drops every group from the registry; groups held elsewhere keep their items, but
		// get_group no longer finds them.
		s_groups.Clear();
	}
}
