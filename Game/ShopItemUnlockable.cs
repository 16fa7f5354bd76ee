/*
 * Pairs a shop item with an UnlockedShopItem button that takes its place once the item is
 * unlocked. init registers the unlock level with the LevelManager, decides whether the item starts
 * unlocked, and applies that through set_unlock_state. Unlocking hides the shop entry, shows the
 * button, stops listening for currency gains and initialises the button with the product name.
 * Queries for type, index and identifier go to the button when one is set and fall back to the
 * base otherwise.
 */
using UnityEngine;

public class ShopItemUnlockable : ShopItemGeneric
{
	//=========================================================
	// SERIALIZED PRIVATE VARIABLES
	//=========================================================
	[SerializeField] protected UnlockedShopItem m_unlocked_button;
	
	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
	{
		base.init(unlocked, level_manager, shop_screen);
		
		if(m_unlocked_button)
		{
			// Only unlock levels above 1 are passed to the level manager; items at level 0 or 1
			// are not registered.
			if(level_manager && m_level_item_unlocks > 1)
			{
				level_manager.register_level_item_unlocks(m_level_item_unlocks, m_unlocked_button.get_unlock_item_type());
			}
			
			// A default button, or a free item at level 1 or below, starts unlocked whatever the
			// caller passed.
			if(m_unlocked_button.is_default())
			{
				unlocked = true;
			}
			else if(check_unlocked_at_start())
			{
				unlocked = true;
			}

			set_unlock_state(unlocked);	
			
			if(unlocked)
			{
				m_unlocked_button.check_checkbox();
			}
		}
	}
	
	//-------------------------------------
	public override void set_unlock_state(bool unlocked)
	{
		m_unlocked_state = unlocked;
		if(m_unlocked_button)
		{
			// The entry and its button are shown oppositely: unlocking hides this object and shows
			// the button, and locking does the reverse.
			gameObject.SetActiveRecursively(!unlocked);
			
			m_unlocked_button.set_active(unlocked);
			m_unlocked_button.gameObject.SetActiveRecursively(unlocked);
			
			if(unlocked == true)
			{
				unregister_currency_gained_delegate();
				
				m_unlocked_button.init(m_product_name);
			}
		}
	}

	//=========================================================
	// PROTECTED FUNCTIONS
	//=========================================================
	//-------------------------------------
	protected virtual bool check_unlocked_at_start()
	{
		// Free items at level 0 or 1 count as unlocked: level 1 with cost 0 is unlocked, while
		// level 1 with cost 10 is not.
		if(m_level_item_unlocks < 2)
		{
			if(m_currency_cost <= 0)
			{
				return true;
			}
		}
		
		return false;
	}
	
	//-------------------------------------
	public override bool does_unlock_once()
	{
		return true;
	}
	
	//-------------------------------------
	public override int get_unlocked_index()
	{
		if(m_unlocked_button)
		{
			return m_unlocked_button.get_unlocked_item_index();
		}
		return base.get_unlocked_index();
	}
	
	//-------------------------------------
	public override void turn_on()
	{
		if(m_unlocked_button)
		{
			m_unlocked_button.turn_on_off_item();
		}
	}
	
	//-------------------------------------
	public override int get_unlocked_identifier()
	{
		if(m_unlocked_button)
		{
			return m_unlocked_button.get_unlocked_item_identifier();
		}
		return base.get_unlocked_identifier();
	}	
	
	//-------------------------------------
	public override UnlockedShopItem.UnlockTypes get_unlock_type()
	{
		if(m_unlocked_button)
		{
			return m_unlocked_button.get_unlock_item_type();
		}
		return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
	}
	
	//-------------------------------------
	public void set_unlocked_button(UnlockedShopItem unlocked_button)
	{
		m_unlocked_button = unlocked_button;
	}
}
