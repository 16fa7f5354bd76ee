/*
 * Runs the in-game shop. init wires every child shop item, tab button and help button to input
 * handlers. It also restores each once-only item's owned flag from per-category unlock sets and
 * subscribes to the purchase manager's success, failure and cancel events. A tap on an item either
 * sends a store purchase, which holds a busy flag until purchase_complete or purchase_failed
 * clears it, or passes lock and affordability checks into the confirm, locked or cannot-afford
 * pop-ups. confirm_purchase_item then notifies registered listeners, saves the unlock sets under
 * per-scene keys and refreshes every non-store item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopScreen : MonoBehaviour {

	/// <summary>
	/// Measured in viewport widths per second. on_any_input multiplies it by Time.deltaTime, so at
	/// 60 fps one frame's rightward drag must exceed about 0.05 of the viewport width.
	/// </summary>
	private const float DRAG_SPEED_THRESHOLD_FOR_SWITCHING = 3.0f;

	private GameUIManager m_game_ui_manager = null;

	private ShopItemBase[] m_shop_buttons = null;

	private UIButton m_return_button = null;	
	
	private UIPanelBase[] m_child_ui_panels = null;
	
	private ShopHelp[] m_shop_help_buttons = null;
	
	private UIPanelManager m_shop_panel_manager = null;

	/// <summary>
	/// One unlock set per category, indexed by an item's unlock type cast to int; an item's
	/// unlocked identifier selects its flag through get_index and set_index. save and load move
	/// each set as four 32-bit words.
	/// </summary>
	private uint128[] m_saved_unlocks = new uint128[4];

	/// <summary>
	/// A copy of the selected item's icon, shown in the confirm pop-up; set_up_icon replaces it and
	/// destroy_currently_selected_icon clears it.
	/// </summary>
	private GameObject m_currently_selected_icon = null;

	private ShopItemBase m_currently_selected_item = null;

	public enum LockType {
		Level_Locked,
		Prizeline_Locked,
		Puzzle_Locked,
		Paplinko_Buck_Locked,
		Power_Locked
	};

	[SerializeField]
	private ShopButtonHookups m_shop_button_hookups = null;

	[SerializeField]
	private PackedSprite m_loading_sprite = null;

	[SerializeField]
	private TextMesh m_shop_title_text_mesh = null;

	[SerializeField]
	private ShopScreenPanel[] m_shop_panels = null;

	[SerializeField]
	private string[] m_shop_panel_names = null;

	[SerializeField]
	private UIBtnChangePanel[] m_shop_tab_buttons = null;

	[SerializeField]
	private ShopScreenPopUpConfirmPurchase m_confirm_purchase_item_screen = null;
	
	[SerializeField]
	private ShopScreenPopUpCannotAfford m_cannot_afford_item_screen = null;

	[SerializeField]
	private ShopScreenPopUpItemLocked m_item_locked_screen = null;

	[SerializeField]
	private PrizeLineTradeInLockedScreen m_puzzle_lock_screen = null;

	[SerializeField]
	private ShopScreenPopUpPurchaseSuccessful m_purchase_successful_screen = null;

	[SerializeField]
	private Camera m_gui_camera = null;

	[SerializeField]
	private ShopItemBase m_remove_ads_item = null;

	[SerializeField]
	private ShopItemBase m_unlock_second_machine_item = null;
	
	[SerializeField]
	private GameObject m_level_lock_icon_prefab = null;
	
	[SerializeField]
	private GameObject m_prize_lock_icon_prefab = null;
	
	[SerializeField]
	private GameObject m_puzzle_lock_icon_prefab = null;

	public delegate void ShopItemPurchasedDelegate(ShopItemBase shop_item);
	/// <summary>
	/// Multicast delegate that stays null until the first registration, so
	/// activate_shop_item_purchased_delegate checks it before invoking.
	/// </summary>
	private ShopItemPurchasedDelegate m_shop_item_purchased_delegates = null;

	/// <summary>
	/// Set when a store purchase request is sent and cleared when the purchase manager reports
	/// completion, failure or cancellation; ButtonDelegate drops all item input while it is set.
	/// </summary>
	private bool m_processing_shop_request = false;
	/// <summary>
	/// Set by the pop-up screens through set_display_pop_up_screen; while true, new purchase
	/// attempts and locked pop-ups are ignored and close_open_pop_ups acts.
	/// </summary>
	private bool m_displaying_pop_ups = false;
	
	public void init(GameUIManager gui_manager, LevelManager level_manager) {
		for(int i=0;i<m_shop_panels.Length;i++) {
			m_shop_panels[i].init();
		}
		// GetComponentsInChildren below returns only active components, so the whole hierarchy is
		// switched on before the lookups and switched off again at the end.
		gameObject.SetActiveRecursively(true);
		m_shop_panel_manager = gameObject.GetComponentInChildren<UIPanelManager>();
		m_shop_buttons = gameObject.GetComponentsInChildren<ShopItemBase>();
		m_child_ui_panels = gameObject.GetComponentsInChildren<UIPanelBase>();
		m_shop_help_buttons = gameObject.GetComponentsInChildren<ShopHelp>();

		gui_manager.register_panel_change_delegate(shop_open_set_up, GameUIManager.PanelChange.PANEL_SHOP);

		if(m_confirm_purchase_item_screen) {
			m_confirm_purchase_item_screen.init(this);
		}
		if(m_purchase_successful_screen) {
			m_purchase_successful_screen.init(this);
		}
		if(m_item_locked_screen) {
			m_item_locked_screen.init(this);
		}
		if(m_puzzle_lock_screen) {
			m_puzzle_lock_screen.init(this);
		}
		if(m_cannot_afford_item_screen) {
			m_cannot_afford_item_screen.init(this);
		}

		// The first tab starts visible but disabled, which marks it as the current tab until
		// TabChangeDelegate re-enables it when another tab is tapped.
		if(m_shop_buttons[0]) {
			m_shop_tab_buttons[0].gameObject.active = true;
			m_shop_tab_buttons[0].controlIsEnabled = false;
		}

		foreach(UIBtnChangePanel tab_button in m_shop_tab_buttons) {
			tab_button.SetInputDelegate(TabChangeDelegate);
		}

		// Once-only items take their owned state from the saved unlock set for their type. Other
		// items start unowned, except the remove-ads and second-machine items, which are skipped
		// here. Every item still gets ButtonDelegate.
		foreach(ShopItemBase item in m_shop_buttons) {
			if(item.does_unlock_once()) {
				if(!item.uses_storekit()) {
					int unlock_type_index = (int) item.get_unlock_type();
					if(!MathHelper.within(unlock_type_index, 0, m_saved_unlocks.Length)) {
						Debug.LogError("ShopScreen: index out of bounds on unlock type, item: "+item);
					}
					int unlock_identifier = item.get_unlocked_identifier();
					item.init(m_saved_unlocks[unlock_type_index].get_index(unlock_identifier), level_manager, this);
				} else {
					Debug.LogError("StoreKitItem ("+item+") should never have \"unlock_once\" set.");
				}
			} else if(item != m_remove_ads_item && item != m_unlock_second_machine_item){
				item.init(false, level_manager, this);
			}
			item.get_shop_button().AddInputDelegate(ButtonDelegate);
		}
		
		foreach(ShopHelp shop_button_help in m_shop_help_buttons) {
			shop_button_help.init();
			shop_button_help.get_shop_help_button().AddInputDelegate(ButtonHelpDelegate);	
		}

		if(m_shop_title_text_mesh && m_shop_panel_names.Length > 0) {
			m_shop_title_text_mesh.text = m_shop_panel_names[0];
		}
 
		if(m_shop_button_hookups) {
			m_shop_button_hookups.init();
		}

		gameObject.SetActiveRecursively(false);
		//i'd like for it to just be disabled, however they aren't properly initialized if they're returned
		gameObject.active = true;

		m_game_ui_manager = gui_manager;

		// Failure and cancellation share one handler, so either one ends the busy state and plays
		// the same animation.
		PurchaseManager.purchase_successful_event += purchase_complete;
		PurchaseManager.purchase_failed_event += purchase_failed;
		PurchaseManager.purchase_cancelled_event += purchase_failed;
	}

	/// <summary>
	/// Items under an inactive object are not returned by GetComponentsInChildren, so the list
	/// holds only the IAP items currently active, in hierarchy order.
	/// </summary>
	public List<string> get_iap_item_skus() {
		ShopItemIAP[] items = gameObject.GetComponentsInChildren<ShopItemIAP>();
		List<string> iap_skus = new List<string>(items.Length);
		foreach (ShopItemIAP item in items) {
			iap_skus.Add(item.get_product_id());
		}
		return iap_skus;
	}

	/// <summary>
	/// Does nothing without a title mesh. On a tap, the tapped tab supplies the title, plays its
	/// sound and is disabled so it can't be retapped, while every other tab is re-enabled.
	/// m_shop_panel_names must run parallel to m_shop_tab_buttons; names outside the four below log
	/// no metric.
	/// </summary>
	private void TabChangeDelegate(ref POINTER_INFO ptr) {
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if(m_shop_title_text_mesh) {			
				for(int i=0;i<m_shop_tab_buttons.Length;i++) {
					if(ptr.targetObj.gameObject == m_shop_tab_buttons[i].gameObject) {
						m_shop_title_text_mesh.text = m_shop_panel_names[i];
						if(m_shop_tab_buttons[i].soundOnClick != null) {
							m_shop_tab_buttons[i].soundOnClick.Play();
						}
						m_shop_tab_buttons[i].controlIsEnabled = false;
						if(m_shop_panel_names[i] == "Paplinko Balls") {
							MetricsManager.log_event("UI::ShopPaplinkoBalls");
						} else if(m_shop_panel_names[i] == "Ball Characters") {
							MetricsManager.log_event("UI::ShopBallCharacter");
						} else if(m_shop_panel_names[i] == "Backboards") {
							MetricsManager.log_event("UI::ShopBackground");
						} else if(m_shop_panel_names[i] == "In App Store") {
							MetricsManager.log_event("UI::ShopIAP");
						}
					}
					else {
						m_shop_tab_buttons[i].controlIsEnabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches by substring, so every tab whose panel name contains panel_name counts as selected.
	/// A matching tab with no panel manager keeps its current enabled state.
	/// </summary>
	public void bring_in_sub_panel(string panel_name) {
		for(int i=0;i<m_shop_tab_buttons.Length;i++) {
			if(m_shop_tab_buttons[i].panel.Contains(panel_name)) {
				if(m_shop_tab_buttons[i].panelManager != null) {
					m_shop_title_text_mesh.text = m_shop_panel_names[i];
					m_shop_tab_buttons[i].controlIsEnabled = false;
					m_shop_tab_buttons[i].panelManager.BringIn(m_shop_tab_buttons[i].panel);
				}
			}
			else {
				m_shop_tab_buttons[i].controlIsEnabled = true;
			}
		}
	}

	/// <summary>
	/// Every pointer event's active state is forwarded to the matching item, but only taps act. A
	/// store item proceeds only when a GameUIManager exists and
	/// display_no_internet_connection_message returns false; other items go through
	/// try_to_purchase_item.
	/// </summary>
	private void ButtonDelegate(ref POINTER_INFO ptr) {
		if(m_processing_shop_request) {
			return;
		}
		int index;
		for(index = 0; index < m_shop_buttons.Length; ++index) {
			if((UIButton)ptr.targetObj == m_shop_buttons[index].get_shop_button()) {
				m_shop_buttons[index].SetActive(ptr.active);
				break;
			}
		}
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && (UIButton)ptr.targetObj == m_shop_buttons[index].get_shop_button()) {
			set_currently_selected_item(m_shop_buttons[index]);
			if(m_shop_buttons[index].uses_storekit()) {
				GameUIManager uiManager = GameUIManager.get_instance();
				if(uiManager != null && !uiManager.display_no_internet_connection_message()) {
					PurchaseManager purchase_manager = PurchaseManager.get_instance();
					if(purchase_manager != null) {
						MetricsManager.log_event_with_parameters("Monetize::IAPAttempt", "Item", m_shop_buttons[index].get_product_id());
						purchase_manager.purchase_product(m_shop_buttons[index].get_product_id());
					} else {
						Debug.Log("No Purchase Manager Found!");
					}
					// Once set, further item taps are dropped until purchase_complete or
					// purchase_failed runs.
					m_processing_shop_request = true;
					if(m_loading_sprite) {
						m_loading_sprite.PlayAnim(0);
					}
				}
			} else {
				try_to_purchase_item();
			}
		}
	}

	/// <summary>
	/// index starts at Length as a not-found marker. Every help panel other than the tapped one is
	/// hidden; if the tapped object is not a help button, all are hidden and none is shown.
	/// </summary>
	private void ButtonHelpDelegate(ref POINTER_INFO ptr) {
		int index = m_shop_help_buttons.Length;

		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			for(int i=0;i<m_shop_help_buttons.Length;i++) {
				if((UIButton)(ptr.targetObj) != m_shop_help_buttons[i].get_shop_help_button()) {
					m_shop_help_buttons[i].hideHelp();
				} else {
					index = i;
				}
			}
			if(index < m_shop_help_buttons.Length) {
				m_shop_help_buttons[index].showHelp();
			}
		}
	}

	/// <summary>
	/// Converting both inputDelta and the origin to viewport space and subtracting gives the drag
	/// as a fraction of the screen. With a 1024-pixel-wide camera at 30 fps the threshold is 3.0/30
	/// = 0.1: a 40-pixel rightward drag gives 0.039 and is ignored, while 120 pixels gives 0.117
	/// and switches. Leftward drags never switch.
	/// </summary>
	private void on_any_input(ref POINTER_INFO ptr) {
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {
			if(m_gui_camera) {
				Vector3 drag_delta = m_gui_camera.ScreenToViewportPoint(ptr.inputDelta) - m_gui_camera.ScreenToViewportPoint(Vector3.zero);
				float drag_delta_movement = drag_delta.x;//distance since the last frame
				if(drag_delta_movement > DRAG_SPEED_THRESHOLD_FOR_SWITCHING * Time.deltaTime && m_game_ui_manager) {
					m_game_ui_manager.BringIn("MainPanel", UIPanelManager.MENU_DIRECTION.Auto);
				}
			}
		}
	}

	public void register_shop_item_purchased_delegate(ShopItemPurchasedDelegate shop_item_purchased_delegate) {
		m_shop_item_purchased_delegates += shop_item_purchased_delegate;
	}

	public void unregister_shop_item_purchased_delegate(ShopItemPurchasedDelegate shop_item_purchased_delegate) {
		m_shop_item_purchased_delegates -= shop_item_purchased_delegate;
	}

	private void activate_shop_item_purchased_delegate(ShopItemBase shop_item) {
		if(m_shop_item_purchased_delegates != null) {
			m_shop_item_purchased_delegates(shop_item);
		}
	}
	
	/// <summary>
	/// Registered in init for the shop panel change and also called after each confirmed purchase.
	/// It does nothing before init or without a Player. Store items are skipped.
	/// </summary>
	public void shop_open_set_up() {
		Player player = Player.get_instance();
		if(m_shop_buttons == null || player == null) {
			return;
		}
		for(int i=0;i<m_shop_buttons.Length;i++) {
			if(m_shop_buttons[i] && !m_shop_buttons[i].uses_storekit()) {
				m_shop_buttons[i].shop_open_set_up(player.get_current_level());
			}
		}
	}

	//this method is for handling the 'just unlocked' pop ups
	public void check_shop_unlocked_pop_ups(int player_level, int unlock_id) {
		// Store items are skipped; each other item receives the level and unlock id.
		for(int i=0;i<m_shop_buttons.Length;i++) {
			if(m_shop_buttons[i] && !m_shop_buttons[i].uses_storekit()) {
				m_shop_buttons[i].check_unlocked_pop_up(player_level, unlock_id);
			}
		}
	}

	/// <summary>
	/// Returns the first non-NONE answer from the non-store items in child order, or UNLOCK_NONE if
	/// no item claims the id.
	/// </summary>
	public UnlockedShopItem.UnlockTypes get_unlock_type(int unlock_id) {
		for(int i=0;i<m_shop_buttons.Length;i++) {
			if(m_shop_buttons[i] && !m_shop_buttons[i].uses_storekit()) {
				UnlockedShopItem.UnlockTypes type = m_shop_buttons[i].get_unlock_type(unlock_id);
				if(type != UnlockedShopItem.UnlockTypes.UNLOCK_NONE) {
					return type;
				}
			}
		}
		return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
	}

	/// <summary>
	/// Compares references against the panels cached in init, so it returns false before init.
	/// </summary>
	public bool is_shop_panel(UIPanelBase panel) {
		if(m_child_ui_panels != null) {
			for(int i=0;i<m_child_ui_panels.Length;i++) {
				if(panel == m_child_ui_panels[i]) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The checks run in a fixed order: level lock, then puzzle lock (an item with
	/// ShopItemPuzzleLock that is trade-locked), then any other trade lock shown as a prizeline
	/// lock, then affordability. Any lock ends the attempt even if its pop-up is not assigned. The
	/// item comes from get_currently_selected_item, which ButtonDelegate sets just before calling.
	/// </summary>
	private void try_to_purchase_item() {
		if(!m_displaying_pop_ups) {
			ShopItemBase shopItem = get_currently_selected_item();
			if(shopItem.is_item_level_locked()) {
				if(m_item_locked_screen) {
					m_item_locked_screen.display_item_locked(LockType.Level_Locked, shopItem.get_level_item_unlocks());
				}
				return;
			}
			else if(shopItem.GetComponent< ShopItemPuzzleLock >() != null && shopItem.is_item_trade_locked()) {
				if(m_puzzle_lock_screen) {
					m_puzzle_lock_screen.show_screen(shopItem.GetComponent< ShopItemPuzzleLock >().get_puzzle());
				}
				return;
			}
			else if(shopItem.is_item_trade_locked()) {
				if(m_item_locked_screen) {
					m_item_locked_screen.display_item_locked(LockType.Prizeline_Locked, 0, "PRIZELINE");
				}
				return;
			}
			if(can_afford_item(shopItem)) {
				if(m_confirm_purchase_item_screen != null) {
					// The icon is copied before the confirm screen opens so that the pop-up shows
					// the chosen item.
					set_up_icon(shopItem);
					m_confirm_purchase_item_screen.display_confirm_purchase_item(shopItem.get_currency_cost(), shopItem.get_currency_type());
				}
			} else {
				if(m_cannot_afford_item_screen) {
					m_cannot_afford_item_screen.display_cannot_afford_screen(shopItem.get_currency_type());
				}
			}
		}
	}

	/// <summary>
	/// Lets other code show the locked pop-up; the call is ignored while another pop-up is showing
	/// or when no locked screen is assigned.
	/// </summary>
	public void display_item_locked(LockType lock_type, int required_level = 0, string required_name = "") {
		if(!m_displaying_pop_ups && m_item_locked_screen) {
			m_item_locked_screen.display_item_locked(lock_type, required_level, required_name);
		}
	}

	/// <summary>
	/// Compares the cost with the player's balance in the item's currency. Any other currency type,
	/// or a missing Player, yields false. Example: a cost of 500 against a premium balance of 499
	/// gives false, so the cannot-afford screen opens.
	/// </summary>
	private bool can_afford_item(ShopItemBase shop_item) {
		bool can_afford = false;
		if(shop_item.get_currency_type() == ShopItemBase.CurrencyType.BONUS_CURRENCY) {
			Player player = Player.get_instance();
			if(player) {
				can_afford = shop_item.get_currency_cost() <= player.get_current_bonus_currency();
			}
		} else if(shop_item.get_currency_type() == ShopItemBase.CurrencyType.PREMIUM_CURRENCY) {
			Player player = Player.get_instance();
			if(player) {
				can_afford = shop_item.get_currency_cost() <= player.get_current_premium_currency();
			}
		}
		return can_afford;
	}

	public void set_display_pop_up_screen(bool pop_up_showing) {
		m_displaying_pop_ups = pop_up_showing;
	}

	/// <summary>
	/// Listeners run before the save, so any unlock they record through set_saved_unlock is
	/// written. The refresh comes last so the items see the new state.
	/// </summary>
	public void confirm_purchase_item() {
		activate_shop_item_purchased_delegate(m_currently_selected_item);
		if(m_purchase_successful_screen) {
			m_purchase_successful_screen.activate_purchase_successful();
		}
		save_instance_data(GameBase.get_scene_number_static());
		shop_open_set_up();
	}


	/// <summary>
	/// The change stays in memory until save_instance_data writes it.
	/// </summary>
	public void set_saved_unlock(ShopItemBase selected_item, bool unlock_state) {
		m_saved_unlocks[(int)selected_item.get_unlock_type()].set_index(selected_item.get_unlocked_identifier(), unlock_state);
	}

	/// <summary>
	/// invoke_method runs on every store item whose product id matches, so duplicates each fire.
	/// The loading animation then stops and the busy flag clears.
	/// </summary>
	public void purchase_complete(string product_id) {
		for(int i = 0; i < m_shop_buttons.Length; ++i) {
			if(m_shop_buttons[i].uses_storekit() && (m_shop_buttons[i].get_product_id() == product_id)) {
				m_shop_buttons[i].invoke_method();
			}
		}
		if(m_loading_sprite) {
			m_loading_sprite.StopAnim();
		}
		m_processing_shop_request = false;
	}

	/// <summary>
	/// Plays animation 1 rather than stopping, then clears the busy flag so items accept taps
	/// again.
	/// </summary>
	public void purchase_failed() {
		if(m_loading_sprite) {
			m_loading_sprite.PlayAnim(1);
		}
		m_processing_shop_request = false;
	}

	/// <summary>
	/// Any previous copy is destroyed first, so only one icon exists. Setting transform.parent
	/// keeps world scale, so local scale is read before reparenting and restored after, which keeps
	/// the prefab's own scale under the new parent.
	/// </summary>
	private void set_up_icon(ShopItemBase shop_item) {
		if (m_confirm_purchase_item_screen) {
			GameObject icon = shop_item.get_main_icon();
			if (icon) {
				if (m_currently_selected_icon) {
					GameObject.Destroy(m_currently_selected_icon);
				}
				m_currently_selected_icon = (GameObject)GameObject.Instantiate(icon);
				if (m_currently_selected_icon) {
					Vector3 icon_scale = m_currently_selected_icon.transform.localScale;
					m_currently_selected_icon.transform.parent = m_confirm_purchase_item_screen.get_icon_location().transform;
					m_currently_selected_icon.transform.localPosition = Vector3.zero;
					m_currently_selected_icon.transform.localRotation = Quaternion.Euler(Vector3.zero);
					m_currently_selected_icon.transform.localScale = icon_scale;
				}
			}
		}
	}

	public ShopItemBase get_currently_selected_item() {
		return m_currently_selected_item;
	}

	/// <summary>
	/// Paplinko_Buck_Locked and Power_Locked have no prefab and yield null.
	/// </summary>
	public GameObject get_locked_icon_prefab(LockType lock_type) {
		if(lock_type == LockType.Level_Locked) {
			return m_level_lock_icon_prefab;
		}
		else if(lock_type == LockType.Prizeline_Locked) {
			return m_prize_lock_icon_prefab;
		}
		else if(lock_type == LockType.Puzzle_Locked) {
			return m_puzzle_lock_icon_prefab;
		}
		return null;
	}

	/// <summary>
	/// Closes at most one pop-up per call, checked in a fixed order. It returns true whenever a
	/// pop-up is flagged as showing, even if none of the screens is active.
	/// </summary>
	public bool close_open_pop_ups() {
		bool hid_screen = false;
		if(m_displaying_pop_ups) {
			if(m_cannot_afford_item_screen && m_cannot_afford_item_screen.gameObject.active) {
				m_cannot_afford_item_screen.dismiss_screen();
			}
			else if(m_item_locked_screen && m_item_locked_screen.gameObject.active) {
				m_item_locked_screen.dismiss_screen();
			}
			else if(m_confirm_purchase_item_screen && m_confirm_purchase_item_screen.gameObject.active) {
				m_confirm_purchase_item_screen.cancel_purchase_item();
			}
			else if(m_purchase_successful_screen && m_purchase_successful_screen.gameObject.active) {
				m_purchase_successful_screen.deactivate_screen();
			} else if(m_puzzle_lock_screen && m_puzzle_lock_screen.gameObject.active) {
				m_puzzle_lock_screen.dismiss_screen();
			}
			hid_screen = true;
		}
		return hid_screen;
	}

	public void set_currently_selected_item(ShopItemBase item) {
		m_currently_selected_item = item;
	}

	public GameObject get_currently_selected_icon() {
		return m_currently_selected_icon;
	}

	/// <summary>
	/// Assigning transform.parent keeps the icon's world position; it does not recenter it.
	/// </summary>
	public void move_currently_selected_icon(GameObject parent) {
		if(m_currently_selected_icon && parent) {
			m_currently_selected_icon.transform.parent = parent.transform;
		}
	}

	public void destroy_currently_selected_icon() {
		if(m_currently_selected_icon) {
			GameObject.Destroy(m_currently_selected_icon);
			m_currently_selected_icon = null;
		}
	}

	/// <summary>
	/// Keys join the scene number, the unlock type's enum name and the word index; for example,
	/// scene 2, UNLOCK_BACKGROUND and word 0 give "Store2::UNLOCK_BACKGROUND::0". Each uint word is
	/// cast to int for storage and back to uint on load, which keeps its bits.
	/// </summary>
	public void save_instance_data(int scene) {
		for(UnlockedShopItem.UnlockTypes i=UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND;i!=UnlockedShopItem.UnlockTypes.UNLOCK_SIZE;i++) {
			for(int j=0;j<4;j++) {//the 4 determine how many uint's are used to save identifier's of unlocked shopitems
				SaveSystem.SetInt("Store"+scene+"::" + i + "::" + j, (int)m_saved_unlocks[(int)i].value_array[j]);
			}
		}
	}

	/// <summary>
	/// Every set is reset first, so a missing key reads as 0 and nothing is unlocked. The
	/// remove-ads item is then initialised unowned, and its button is disabled once ads are already
	/// disabled.
	/// </summary>
	public void load_instance_data(int scene, bool ads_disabled) {
		for(int j=0;j<4;j++) {//the 4 determine how many uint's are used to save identifier's of unlocked shopitems
			m_saved_unlocks[j] = new uint128();
		}
		for(UnlockedShopItem.UnlockTypes i=UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND;i!=UnlockedShopItem.UnlockTypes.UNLOCK_SIZE;i++) {
			for(int j=0;j<4;j++) {//the 4 determine how many uint's are used to save identifier's of unlocked shopitems
				m_saved_unlocks[(int)i].value_array[j] = (uint)SaveSystem.GetInt("Store"+scene+"::"+i+"::"+j, 0);
			}
		}
		if(m_remove_ads_item && m_remove_ads_item.get_IAP_purchase_type() == ShopItemIAP.IAP_purchase_type.IAP_REMOVE_ADS) {
			m_remove_ads_item.init(false, null, this);
			m_remove_ads_item.get_shop_button().controlIsEnabled = !ads_disabled;
		} else {
			UnityEngine.Debug.LogWarning("Remove ads item is improperly hooked up in Shop Screen");
		}
	}

	/// <summary>
	/// Closes any open pop-up and then brings in each tab whose panel name contains "IAP_Panel".
	/// </summary>
	public void switch_to_iap_panel() {
		MetricsManager.log_event_with_parameters("UI::BuyButtonPressed", "Type", "OutOfBucksPopUp");
		close_open_pop_ups();
		bring_in_sub_panel("IAP_Panel");
	}

	/// <summary>
	/// Shows the item but disables its button so it can't be bought again.
	/// </summary>
	public void second_machine_unlocked() {
		if(m_unlock_second_machine_item) {
			m_unlock_second_machine_item.gameObject.active = true;
			m_unlock_second_machine_item.get_shop_button().controlIsEnabled = false;
		}
	}

	/// <summary>
	/// Updates only the title and tab enabled states by matching the "In App Store" name; it does
	/// not bring in a panel.
	/// </summary>
	public void buy_consumables_button() {
		for(int i=0;i<m_shop_tab_buttons.Length;i++) {
			if (m_shop_panel_names[i] == "In App Store") {
				m_shop_title_text_mesh.text = m_shop_panel_names[i];
				m_shop_tab_buttons[i].controlIsEnabled = false;
			}
			else {
				m_shop_tab_buttons[i].controlIsEnabled = true;
			}
		}
	}

}
