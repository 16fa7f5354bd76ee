/*
 * Sets up a shop entry that is bought with in-game currency and unlocks by player level. init
 * fills the cost and description text meshes and creates a level lock icon under the item when the
 * player is below the unlock level; it may also subscribe to bonus currency gains. Each time the
 * shop opens, shop_open_set_up recomputes the lock through the overridable do_shop_set_up_check
 * and hides the lock icon once no lock flag is set. It then plays or stills the purchase button
 * depending on whether the player can afford the item. check_unlocked_pop_up shows an unlock popup
 * on the exact unlock level and points its button back at this item, which then opens the shop
 * panel and scrolls to the item. Subclasses override the set-up check and the lock prefab to lock
 * by other rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//==============================
// ShopItemGeneric is used to set up regular items in the shop
// It does not have unlocking functionality (other than it being locked / unlocked due to level)
// For unlockable items, instantiate within an ItemState
//==============================
public abstract class ShopItemGeneric : ShopItemBase
{ 
	//=========================================================
	// PROTECTED VARIABLES
	//=========================================================
	protected GameObject m_lock_gameobject;
	/// <summary>
	/// Set once a helper star tip has been raised for this item, so it is not raised again on every
	/// currency gain; currency_gained clears it when the balance drops back below the cost.
	/// </summary>
	protected bool m_helptip_been_shown = false;
	/// <summary>
	/// The unlock popup made by check_unlocked_pop_up, kept so that item_unlock_popup_button_action
	/// can destroy that same popup.
	/// </summary>
	protected GameObject m_active_popup;
	
	//=========================================================
	// PRIVATE VARIABLES
	//=========================================================
	private bool m_locked_icon_fade_coroutine_running = false;
	
	//=========================================================
	// SERIALIZED PRIVATE VARIABLES
	//=========================================================
	[SerializeField] protected int m_level_item_unlocks;
	[SerializeField] protected TextMesh m_description_text_mesh;
	[SerializeField] protected int m_currency_cost;
	[SerializeField] protected CurrencyType m_currency_type;
	[SerializeField] protected TextMesh m_cost_text_mesh;
	[SerializeField] protected PackedSprite m_purchase_button;
	/// <summary>
	/// Local offsets for a created lock icon: instantiate_object places it at up times displacement
	/// plus forward times depth, so with the defaults it sits at local (0, -4.4, -4.0).
	/// </summary>
	[SerializeField] protected float m_lock_item_displacement = -4.4f;
	[SerializeField] protected float m_lock_item_depth = -4.0f;
	/// <summary>
	/// Each element is one display line; get_description_consolidated joins them with newlines for
	/// the description text mesh.
	/// </summary>
	[SerializeField] protected string[] m_item_description = {"Description of the item", "each line is represented by", "a new element in the array"};
	
	const float c_locked_icon_fade_half_pulse_time = 2.5f;
	
	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
	{
		base.init(unlocked, level_manager, shop_screen);
		
		if(m_cost_text_mesh)
		{
			// Concatenating with an empty string turns the integer cost into text, e.g. a cost of
			// 250 shows as 250.
			m_cost_text_mesh.text = "" + m_currency_cost;
		}
		
		if(m_description_text_mesh)
		{
			// If the description array is empty, the consolidated text is null and the
			// concatenation leaves the mesh with an empty string.
			m_description_text_mesh.text = "" + get_description_consolidated();
		}
		
		// Creates a lock icon only when the player's current level is below the unlock level;
		// subclasses change which lock is used.
		instantiate_lock_prefab(shop_screen);
		
		
		// Items whose product name contains this substring listen for bonus currency gains, so a
		// shop help tip can be raised once the player can afford them.
		if(get_product_name().Contains("Paplinko Balls"))
		{
			Player player = Player.get_instance();
			if(player)
			{
				player.register_bonus_currency_gained_callback(currency_gained);
			}
		}
	}
	
	/// <summary>
	/// Called from the unlock popup path to subscribe; does nothing when no Player instance exists.
	/// </summary>
	public void register_currency_gained_delegate()
	{
		Player player = Player.get_instance();
		if(player)
		{
			player.register_bonus_currency_gained_callback(currency_gained);
		}
	}
	
	/// <summary>
	/// Called by ShopItemUnlockable when the item becomes unlocked, so an unlocked item stops
	/// reacting to currency gains.
	/// </summary>
	public void unregister_currency_gained_delegate()
	{
		Player player = Player.get_instance();
		if(player)
		{
			player.unregister_bonus_currency_gained_callback(currency_gained);
		}
	}
	
	//-------------------------------------
	public void currency_gained(int amount, bool counts)
	{
		// Gains passed with counts false are ignored. The tip is raised only once the bonus
		// balance reaches the cost (e.g. cost 100 and balance 100 triggers it), only for
		// background or consumable unlock types, and only while help tips are on.
		if(counts)
		{
			Player player = Player.get_instance();
			
			if (m_helptip_been_shown == false && player != null && player.get_current_bonus_currency() >= get_currency_cost())
			{
				GameUIManagerPaplinko gameui = GameUIManagerPaplinko.get_instance_paplinko();
				if (gameui != null && gameui.helptips_enabled())
				{
					if (get_unlock_type() != UnlockedShopItem.UnlockTypes.UNLOCK_NONE)
					{
						if(get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
						{
							gameui.add_star_event(StarManager.HelpItemType.SHOP_TIP);
							MetricsManager.log_event("HelperStar::ShopPoint");
							m_helptip_been_shown = true;
						}
						else if(get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
						{
							gameui.add_star_event(StarManager.HelpItemType.SHOP_TIP);
							MetricsManager.log_event("HelperStar::ShopPoint");
							m_helptip_been_shown = true;
						}
					}
				}
			}
			else if(m_helptip_been_shown && player.get_current_bonus_currency() < get_currency_cost())
			{
				// Dropping below the cost re-arms the tip, so it is shown again the next time the
				// balance reaches the cost.
				m_helptip_been_shown = false;
			}
		}
	}
	
	//-------------------------------------
	public override void shop_open_set_up(int player_level)
	{
		// Runs before the lock icon check so that check sees this opening's lock flags; the base
		// version clears the level lock once player_level reaches m_level_item_unlocks.
		do_shop_set_up_check(player_level);

		if(m_level_locked == false && m_trade_in_level_locked == false)
		{
			if(m_lock_gameobject)
			{
				// Hides the lock icon by switching off its renderers; the object itself stays
				// parented under the item.
				UnityHelper.set_renderer_recursively(m_lock_gameobject.transform, false);
			}	
			
		}
		
		if(m_purchase_button != null)
		{
			if(Player.get_instance() != null)
			{
				// Compares the cost only against the balance of the matching currency; any other
				// currency type leaves the flag false, so the button reverts to static.
				bool can_afford_it = false;				
				if(m_currency_type == CurrencyType.BONUS_CURRENCY)
				{
					if(m_currency_cost <= Player.get_instance().get_current_bonus_currency())
					{
						// Plays the button's first animation to mark the item as affordable.
						m_purchase_button.PlayAnim(0);
						can_afford_it = true;
					}
				}
				else if(m_currency_type == CurrencyType.PREMIUM_CURRENCY)
				{
					if(m_currency_cost <= Player.get_instance().get_current_premium_currency())
					{
						m_purchase_button.PlayAnim(0);
						can_afford_it = true;
					}
				}
				
				if(can_afford_it == false)
				{
					m_purchase_button.RevertToStatic();
				}
			}
		}
		else
		{
			Debug.LogWarning("m_purchase button not hooked up");
		}
	}

	//-------------------------------------
	protected virtual void do_shop_set_up_check(int player_level)
	{
		// The level lock holds while the player is below the unlock level, e.g. an unlock level of
		// 5 keeps the item locked at level 4 and frees it at level 5.
		m_level_locked = player_level < m_level_item_unlocks;
	}
	
	//-------------------------------------
	public override void check_unlocked_pop_up(int player_level, int unlock_id)
	{
		// Fires only on the exact unlock level, so reaching level 6 does not pop up an item that
		// unlocks at level 5.
		if(player_level == m_level_item_unlocks)
		{
			GameUIManagerPaplinko gameui = GameUIManagerPaplinko.get_instance_paplinko();
			if(gameui != null)
			{
				if(m_icon_prefab != null)
				{
					if (get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
					{
						MetricsManager.log_event_with_parameters("Shop::BallCharacterUnlocked", "Character", get_product_name());
					}
					else if(get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
					{
						MetricsManager.log_event_with_parameters("Shop::BackgroundUnlocked", "Background", get_product_name());
					}
					
					// Subscribes to currency gains so the affordability help tip can follow the
					// unlock.
					register_currency_gained_delegate();
					
					GameObject popupobj = gameui.popup_event(PopUpManager.PopUpEvent.Item_Unlock, m_icon_prefab.GetComponent<PackedSprite>());
					
					m_active_popup = popupobj;
					
					UIActionBtn play_game_btn = null;
					// Takes the first child whose name contains Button, then hands it this item
					// and a method name for the button to invoke by name when pressed.
					foreach (Transform child in popupobj.transform)
					{
						if(child.name.Contains("Button"))
						{
							play_game_btn = child.gameObject.GetComponent<UIActionBtn>();
							break;
						}
					}
					
					if(play_game_btn != null)
					{
						play_game_btn.scriptWithMethodToInvoke = this;
						// This string must match item_unlock_popup_button_action; renaming that
						// method silently breaks the popup button.
						play_game_btn.methodToInvoke = "item_unlock_popup_button_action";
					}
				}
			}
		}
	}
	
	//-------------------------------------
	public void item_unlock_popup_button_action()
	{
		GameUIManagerPaplinko gameui = GameUIManagerPaplinko.get_instance_paplinko();
		if(gameui != null)
		{
			// Closes the popup saved by check_unlocked_pop_up, brings in the shop and the sub
			// panel holding this item, then scrolls that list to the item.
			gameui.destroy_active_popup(m_active_popup);
			gameui.BringIn("ShopPanel");

			if(m_parent_panel != null)
			{
				ShopScreen shop_screen = gameui.get_shop_screen();
				if(shop_screen != null)
				{
					shop_screen.bring_in_sub_panel(m_parent_panel.gameObject.name);
				}
			}
			if(m_parent_scroll_list != null)
			{
				// Scrolls to the page held in m_page_number, with a zero time argument.
				m_parent_scroll_list.ScrollToItem(m_page_number, 0.0f);
			}
		}
	}
	
	//-------------------------------------
	protected virtual void instantiate_lock_prefab(ShopScreen shop_screen)
	{
		Player player = Player.get_instance();
		// With no Player instance, or with a player at or above the unlock level, no lock icon is
		// created and m_lock_gameobject stays unset.
		if(player != null && player.get_current_level() < m_level_item_unlocks)
		{
			if(shop_screen != null)	
			{
				 GameObject item_shop_lock_prefab = shop_screen.get_locked_icon_prefab(ShopScreen.LockType.Level_Locked);
			     if(item_shop_lock_prefab)
			     {
					m_lock_gameobject = instantiate_object(item_shop_lock_prefab, gameObject);

					//find level locked text under this object
					m_level_locked_text_mesh = m_lock_gameobject.gameObject.GetComponentInChildren<TextMesh>();
					if(m_level_locked_text_mesh)
					{
						// Labels the lock with the required level, e.g. an unlock level of 7 reads
						// Level 7.
						m_level_locked_text_mesh.text = "Level " + m_level_item_unlocks;
					}
				 }
			}		
		}
	}
	
	protected GameObject instantiate_object(GameObject target_obj, GameObject parent)
	{
		// Records the prefab's own scale and rotation before parenting and writes them back as
		// local values, so the icon keeps the prefab's look under the item; the position comes
		// from the lock displacement and depth fields.
		GameObject instantiated_object = (GameObject)Instantiate(target_obj);
        Vector3 scale = instantiated_object.transform.localScale;
		Quaternion rotation = instantiated_object.transform.localRotation;
        instantiated_object.transform.parent = parent.transform;
        instantiated_object.transform.localScale = scale;
		instantiated_object.transform.localPosition = Vector3.up * m_lock_item_displacement + Vector3.forward * m_lock_item_depth;
		instantiated_object.transform.localRotation = rotation;	
		
		return instantiated_object;
	}

	//-------------------------------------
	public void OnEnable()
	{
		
		// An item whose m_unlocked_state is set deactivates itself and its children as soon as it
		// is enabled.
		if(m_unlocked_state)
		{
			
			//when inactive state is set, this object is also inactivated. Pending on restructure of shop item code
			//need to disable this for the moment 
			gameObject.SetActiveRecursively(false);
		}
	}
	
	//-------------------------------------
	public void OnDisable()
	{
		// Clearing the flag ends the outer pulse loop of the fade coroutine and lets the coroutine
		// start again after the item is re-enabled.
		m_locked_icon_fade_coroutine_running = false;
	}
	
	//-------------------------------------
	IEnumerator locked_icon_fade_coroutine()
	{
		// The running flag stops a second copy from pulsing the same icon at the same time.
		if(m_locked_icon_fade_coroutine_running)
		{
			yield break;
		}
		
		m_locked_icon_fade_coroutine_running = true;
		
		// Rate of progress per fixed step: t grows by fixedDeltaTime times 0.4, so one half pulse
		// takes 1 / 0.4 = 2.5 seconds of fixed time.
		float inverse_multiplier = 1.0f * (0.4f);
		 
		float start = 1.0f;
		float end = 0.2f;
		
		// Each pass fades alpha from start to end and then swaps the two, so the icon pulses
		// between 1.0 and 0.2 until the flag is cleared.
		while(m_locked_icon_fade_coroutine_running)
		{	
			float t=0f;
			
			while( t<1f)
			{
				if(m_lock_gameobject == null)
				{
					break;
				}
	
				float alpha = Mathf.Lerp(start, end, t);
				Color temp_color = m_lock_gameobject.renderer.material.color;
				Color new_color = new Color(temp_color.r, temp_color.g, temp_color.b, alpha);
				m_lock_gameobject.renderer.material.color = new_color;
				// The level text is drawn black with the same alpha, so the label fades together
				// with the icon.
				new_color = new Color(0.0f, 0.0f, 0.0f, alpha);
				
				if(m_level_locked_text_mesh)
				{
					m_level_locked_text_mesh.renderer.material.color = new_color;
				}
				
				yield return new WaitForFixedUpdate();
				
				t += Time.fixedDeltaTime * inverse_multiplier;
			}
			
			float temp = start;
			start = end;
			end = temp;
		}
	}

	//-------------------------------------
	public override int get_level_item_unlocks()
	{
		return m_level_item_unlocks;
	}
	public override int get_currency_cost()
	{
		return m_currency_cost;
	}
	public override CurrencyType get_currency_type()
	{
		return m_currency_type;
	}
	
	public override string[] get_description()
	{
		return m_item_description;
	}
	
	public override string get_description_consolidated()
	{
		// Joins the lines with newlines, e.g. {"A", "B"} gives A, a newline, then B; an empty
		// array returns null.
		if(m_item_description.Length  > 0)
		{
			string desc = m_item_description[0];
			for(int i=1;i<m_item_description.Length;i++)
			{
				desc += "\n" + m_item_description[i];
			}
			return (desc);
		}
		return null;	
	}
}
