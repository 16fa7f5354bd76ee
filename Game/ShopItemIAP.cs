/*
 * Describes a real-money store product and grants its reward once a purchase goes through.
 * get_product_id picks the store id for the running platform. invoke_method switches on the
 * configured purchase type: it adds bonus currency, premium currency, consumables or premium
 * consumables to the Player by m_number_of_items_gained, or switches ads off. uses_storekit
 * reports true for every item of this type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//==============================
// ShopItemIAP is used to set up IAP items in the shop
// It does not have unlocking functionality (other than it being locked / unlocked due to level)
// For unlockable items, instantiate within an ItemState
//==============================
public class ShopItemIAP : ShopItemBase
{
	/// <summary>
	/// Chooses the branch taken in invoke_method; IAP_NONE and IAP_SECOND_MACHINE have no case
	/// there and grant nothing.
	/// </summary>
	public enum IAP_purchase_type
	{
		IAP_NONE,
		IAP_CURRENCY,
		IAP_PREMIUM_CURRENCY,
		IAP_CONSUMABLE,
		IAP_PREMIUM_CONSUMABLES,
		IAP_REMOVE_ADS,
		IAP_SECOND_MACHINE,
	};
	
	//=========================================================
	// SERIALIZED PRIVATE VARIABLES
	//=========================================================
	[SerializeField] private string m_google_play_id_string;
	[SerializeField] private string m_amazon_iap_id_string;
	[SerializeField] private string m_ios_id_string;
	[SerializeField] private IAP_purchase_type m_iap_purchase_type;
	/// <summary>
	/// Amount granted per purchase for every type that grants a quantity; ad removal does not read
	/// it.
	/// </summary>
	[SerializeField] private int m_number_of_items_gained;
	
	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public override bool uses_storekit()
	{
		return true;
	}
	
	public override string get_product_id()
	{
		// Amazon builds use the Amazon id; every other platform gets the Google Play id.
		if(Platforms.isAmazon())
		{
			return m_amazon_iap_id_string;
		}
		else
		{		
			return m_google_play_id_string;
		}
	}
	
	//-------------------------------------
	public override IAP_purchase_type get_IAP_purchase_type()
	{
		return m_iap_purchase_type;
	}
	
	//-------------------------------------
	public override int get_number_of_consumables_gained()
	{
		return m_number_of_items_gained;
	}
	
	//-------------------------------------
	public override void invoke_method()
	{
		switch(m_iap_purchase_type)
		{
			case IAP_purchase_type.IAP_CURRENCY:
				Player player = Player.get_instance();
				if(player)
				{
					player.change_current_bonus_currency(m_number_of_items_gained, false, false, true);
					// Logs the aggregate event with the granted amount as its IAP value.
					MetricsManager.log_aggregate_event("Coins::Gain25", "Type", 25, "IAP", m_number_of_items_gained);
				}
				break;
			case IAP_purchase_type.IAP_PREMIUM_CURRENCY:
				Player player1 = Player.get_instance();
				if(player1)
				{
					player1.change_current_premium_currency(m_number_of_items_gained, true);
					MetricsManager.log_aggregate_event("PaplinkoBuck::Gain5", "Type", 5, "IAP", m_number_of_items_gained);
				}
				break;
			case IAP_purchase_type.IAP_CONSUMABLE:
				Player player2 = Player.get_instance();
				if(player2)
				{
					player2.increment_current_consumable(m_number_of_items_gained, false, true);
					MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "IAP", m_number_of_items_gained);
				}
				break;
			case IAP_purchase_type.IAP_PREMIUM_CONSUMABLES:
				Player player3 = Player.get_instance();
				if(player3)
				{
					player3.increment_premium_consumables(m_number_of_items_gained, true);
				}
				break;
			case IAP_purchase_type.IAP_REMOVE_ADS:
				GameUIManager gameui = GameUIManager.get_instance();
				if(gameui)
				{
					// Ad removal only needs the UI manager, so no Player instance is required.
					gameui.set_ads_permanently_disabled();
				}
				break;
		}
	}
	
	//-------------------------------------
	// What one purchase grants, keyed "Balls" or "Bucks"; other purchase types give an empty table.
	public Dictionary<string, int> get_consumable_info()
	{
		// Builds a new table on every call, so callers may change it without affecting later
		// results.
		Dictionary<string, int> consumable_info = new Dictionary<string, int>();
		if(m_iap_purchase_type == IAP_purchase_type.IAP_CONSUMABLE)
		{
			consumable_info.Add("Balls", m_number_of_items_gained);
		}
		else if(m_iap_purchase_type == IAP_purchase_type.IAP_PREMIUM_CURRENCY)
		{
			consumable_info.Add("Bucks", m_number_of_items_gained);
		}
		return consumable_info;
	}
}
