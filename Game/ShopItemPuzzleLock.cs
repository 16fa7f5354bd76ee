/*
 * Locks an unlockable shop item behind completing a puzzle instead of reaching a level. The
 * serialized Puzzle is used only for its id; the live instance comes from
 * PuzzleManager.get_puzzle_static when first needed and is cached. The trade-in lock flag stays
 * set until that puzzle has been completed at least once, and a puzzle lock icon replaces the
 * level lock icon. The unlock popup appears when the completion count is exactly one and the
 * unlock id matches the puzzle id.
 */
using UnityEngine;

public class ShopItemPuzzleLock : ShopItemUnlockable
{
	//=========================================================
	// PRIVATE VARIABLES
	//=========================================================
	[SerializeField] private  Puzzle m_puzzle_to_check_for_lock;
	/// <summary>
	/// Cached live puzzle, looked up lazily by each override below because any of them may run
	/// first.
	/// </summary>
	private Puzzle m_puzzle_to_check_for_lock_instance;

	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
	{
		base.init(unlocked, level_manager, shop_screen);
		
		if(m_level_locked_text_mesh != null &&
		   m_puzzle_to_check_for_lock != null)
		{
			// When a puzzle is assigned, any level label text is cleared, since this lock does not
			// depend on level.
			m_level_locked_text_mesh.text = "";
		}
	}
	
	//-------------------------------------
	protected override void do_shop_set_up_check(int player_level)
	{
		if(m_puzzle_to_check_for_lock_instance == null)
		{
			m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
		}
		
		if(m_puzzle_to_check_for_lock_instance != null)
		{
			// Zero completions keep the item locked and one or more free it. The player_level
			// argument is not read, and m_level_locked is left as it is.
			m_trade_in_level_locked = (m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() < 1);
		}
	}
	
	//-------------------------------------
	public override void check_unlocked_pop_up(int player_level, int unlock_id)
	{
		if(m_puzzle_to_check_for_lock_instance == null)
		{
			m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
		}
		
		if(m_puzzle_to_check_for_lock_instance != null )
		{
			// Requiring exactly one ties the popup to the first completion, so later completions
			// do not show it again.
			if(m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() == 1)
			{
				// unlock_id must equal this puzzle's id, so completions of other puzzles are
				// ignored.
				if(m_puzzle_to_check_for_lock_instance.get_puzzle_id() == unlock_id)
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
							
							// The popup and button wiring follow
							// ShopItemGeneric.check_unlocked_pop_up, but without subscribing to
							// currency gains.
							GameObject popupobj = gameui.popup_event(PopUpManager.PopUpEvent.Item_Unlock, m_icon_prefab.GetComponent<PackedSprite>());
							m_active_popup = popupobj;
							UIActionBtn play_game_btn = null;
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
								play_game_btn.methodToInvoke = "item_unlock_popup_button_action";
							}
						}
					}
				}
			}
		}
	}
	
	//-------------------------------------
	public override UnlockedShopItem.UnlockTypes get_unlock_type(int unlock_id)
	{
		if(m_puzzle_to_check_for_lock_instance == null)
		{
			m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
		}
		
		if(m_puzzle_to_check_for_lock_instance != null)
		{
			if(m_puzzle_to_check_for_lock_instance.get_puzzle_id() == unlock_id)
			{
				// Reports the unlocked button's type only for this puzzle's id; any other id, or a
				// puzzle that cannot be found, gives UNLOCK_NONE.
				return m_unlocked_button.get_unlock_item_type();
			}
		}
		return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
	}	
	
	//-------------------------------------
	protected override void instantiate_lock_prefab(ShopScreen shop_screen)
	{
		//need to check unlocked state here
		//as this is set up different to shopitemunlockable
		do_shop_set_up_check(0);

		// The set-up check above runs first with level 0, which it ignores, so the lock flag
		// reflects the puzzle before the icon decision.
		if(m_trade_in_level_locked == true)
		{
			if(shop_screen != null)	
			{
				GameObject item_shop_lock_prefab = shop_screen.get_locked_icon_prefab(ShopScreen.LockType.Puzzle_Locked);
				if(item_shop_lock_prefab)
				{
					// Unlike the level lock, no level label is written on this icon.
					m_lock_gameobject = instantiate_object(item_shop_lock_prefab, gameObject);
				}
			}
		}
	}	
	//=========================================================
	// PROTECTED FUNCTIONS
	//=========================================================
	protected override bool check_unlocked_at_start()
	{
		// A puzzle-lock item with a puzzle assigned is never unlocked at start.
		return (base.check_unlocked_at_start() && m_puzzle_to_check_for_lock == null);
	}
	
	//=========================================================
	// PUBLIC FUNCTIONS
	//=========================================================
	public string get_puzzle_name()
	{
		// Reads the serialized reference rather than the cached instance, so
		// m_puzzle_to_check_for_lock must be assigned.
		return m_puzzle_to_check_for_lock.get_name();
	}
	
	public Puzzle get_puzzle()
	{
		return m_puzzle_to_check_for_lock;
	}
}
