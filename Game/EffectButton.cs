/*
 * Drives one purchasable power button. init wires the input delegate, sets the cost text, swaps
 * the placeholder icon for the item's own icon prefab, then deactivates the object.
 * update_button_state decides from the item and the player's premium currency whether a tap buys
 * the power. button_delegate then either activates the bonus and logs metrics, or tells the shop
 * screen why the power is locked. While a cooldown item has time left, cooldown_coroutine shows
 * the remaining seconds.
 */
using UnityEngine;

public class EffectButton : MonoBehaviour
{
	[SerializeField]
	private UIButton	m_button;

	[SerializeField]
	private TextMesh	m_cost_text;

	[SerializeField]
	private TextMesh	m_cooldown_text;

	[SerializeField]
	private PackedSprite	m_cooldown_circle;

	[SerializeField]
	private PackedSprite	m_icon;

	[SerializeField]
	private PackedSprite	m_background;

	[SerializeField]
	private PackedSprite	m_deactivated_button;

	private BonusItem			m_bonus_item;
	private BonusManagerPaplinko	m_bonus_manager;
	private Player				m_player;
	/// <summary>
	/// Set only by update_button_state; button_delegate reads it to choose between buying and
	/// showing the lock reason.
	/// </summary>
	private bool				m_control_is_enabled = true;

	/// <summary>
	/// Each failed check logs and returns at once, so the input delegate may already be attached
	/// while the item, manager or player are still null.
	/// </summary>
	public void init(BonusItem	bonus_item, BonusManagerPaplinko bonus_manager, Player player)
	{
		if(m_button == null)
		{
			Debug.LogError("m_button is null");
			return;
		}
		m_button.AddInputDelegate(button_delegate);

		if(m_cost_text == null)
		{
			Debug.LogError("m_cost_text is null");
			return;
		}

		if(m_cooldown_text == null)
		{
			Debug.LogError("m_cooldown_text is null");
			return;
		}
		m_cooldown_text.text = string.Empty;

		if(m_cooldown_circle == null)
		{
			Debug.LogError("m_cooldown_circle is null");
			return;
		}
		m_cooldown_circle.Hide(true);

		if(m_icon == null)
		{
			Debug.LogError("m_icon is null");
			return;
		}

		if(m_background == null)
		{
			Debug.LogError("m_background is null");
			return;
		}


		m_bonus_manager = bonus_manager;
		if(m_bonus_manager == null)
		{
			Debug.LogError("m_bonus_manager is null");
			return;
		}

		m_player = player;
		if(m_player == null)
		{
			Debug.LogError("m_player is null");
			return;
		}

		m_bonus_item = bonus_item;
		if(m_bonus_item == null)
		{
			Debug.LogError("m_bonus_item is null");
			return;
		}
		
		this.gameObject.SetActiveRecursively(true);
		
		//set sound
		SoundManager soundManager = SoundManager.get_instance();
		if(soundManager != null)
		{
			m_button.soundOnClick = soundManager.get_audio_source_from_prefab(m_button.soundOnClick);
		}
		
		//set text
		m_cost_text.text = m_bonus_item.get_premium_bonus_cost().ToString();

		//spawn icon prefab
		PackedSprite icon = UnityEngine.Object.Instantiate(bonus_item.get_trade_in_icon_prefab(0)) as PackedSprite;
		// The spawned icon takes the placeholder's local position and scale. The placeholder is
		// then detached and destroyed, and m_icon is replaced by the spawned copy.
		if(icon != null)
		{
			icon.transform.parent = transform;
			icon.transform.localPosition = m_icon.transform.localPosition;
			icon.transform.localScale = m_icon.transform.localScale;
			UnityHelper.set_renderer_recursively(icon.transform, true);
		}
		if(m_icon != null)
		{
			m_icon.transform.parent = null;
			GameObject.Destroy(m_icon.gameObject);
		}
		m_icon = icon;
		update_button_state();
		
		//sleep
		this.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Disabled when the item can't be activated or the player holds less premium currency than its
	/// cost. For example, with a cost of 5, holding 4 disables the button and holding 5 enables it.
	/// </summary>
	public void update_button_state()
	{
		if(m_bonus_item.can_activate_bonus() == false || 
			m_player.get_current_premium_currency() < m_bonus_item.get_premium_bonus_cost())
		{
			m_background.RevertToStatic();
			if(m_deactivated_button)
			{
				m_deactivated_button.renderer.enabled = true;
			}
			m_control_is_enabled = false;
		}
		else
		{
			m_background.DoAnim(0);
			if(m_deactivated_button)
			{
				m_deactivated_button.renderer.enabled = false;
			}
			m_control_is_enabled = true;
		}
	}
	
	/// <summary>
	/// When enabled, a press plays background animation 1, and a release or tap returns to
	/// animation 0.
	/// </summary>
	private void button_delegate(ref POINTER_INFO ptr)
	{
		if(m_control_is_enabled == true)
		{
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			{
				m_background.DoAnim(1);
			}
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
				ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
			{
				m_background.DoAnim(0);
			}
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				m_background.DoAnim(0);
				
				//give item
				m_bonus_manager.activate_bonus(m_bonus_item);
				
				//metrics
				if(m_bonus_item.get_name().Length > 0)
				{
					MetricsManager.log_event_with_parameters("Shop::PowerPurchased",
						"Power", m_bonus_item.get_name());
				}
				else
				{
					Debug.Log("Cannot send metrics event. Name is missing: "+ m_bonus_item);
				}
				
				MetricsManager.log_aggregate_event("PaplinkoBuck::Spend5",
					"Type", 5,
					"Power", m_bonus_item.get_premium_bonus_cost());
				
				update_button_state();
				
				// Only cooldown items with time left show the circle and start the countdown.
				BonusItemWithCooldown bonus_item = m_bonus_item as BonusItemWithCooldown;
				if(bonus_item != null && bonus_item.get_timer() > 0f)
				{
					m_cooldown_circle.Hide(false);
					StartCoroutine(cooldown_coroutine());
				}
			}
		}
		else
		{
			// On a tap while disabled: if the player can afford the power it is locked, otherwise
			// the player is short of currency.
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				GameUIManager game_ui_manager = GameUIManager.get_instance();
				if(game_ui_manager)
				{
					ShopScreen shop_screen = game_ui_manager.get_shop_screen();
					if(shop_screen)
					{
						if(m_player.get_current_premium_currency() >= m_bonus_item.get_premium_bonus_cost())
						{
							shop_screen.display_item_locked(ShopScreen.LockType.Power_Locked);
						}
						else
						{
							shop_screen.display_item_locked(ShopScreen.LockType.Paplinko_Buck_Locked);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Polls the item's timer at each frame end instead of counting down itself. With format 00,
	/// 4.6 seconds shows as 05. At zero it hides the circle, clears the text and refreshes the
	/// state.
	/// </summary>
	public System.Collections.IEnumerator cooldown_coroutine()
	{
		BonusItemWithCooldown bonus_cooldown = m_bonus_item as BonusItemWithCooldown;
		float timer = bonus_cooldown.get_timer();
		while(timer > 0)
		{
			timer = bonus_cooldown.get_timer();
			m_cooldown_text.text = timer.ToString("00");
			yield return new WaitForEndOfFrame();
		}
		m_cooldown_circle.Hide(true);
		m_cooldown_text.text = string.Empty;
		update_button_state();
	}
	
	/// <summary>
	/// Runs each time the object activates, so reopening resumes the countdown for an item still
	/// cooling down, or clears it if the timer has run out.
	/// </summary>
	public void OnEnable()
	{
		BonusItemWithCooldown bonus_cooldown = m_bonus_item as BonusItemWithCooldown;
		if(bonus_cooldown != null)
		{
			if(bonus_cooldown.get_timer() > 0)
			{
				m_cooldown_circle.Hide(false);
				StartCoroutine(cooldown_coroutine());
			}
			else
			{
				m_cooldown_circle.Hide(true);
				m_cooldown_text.text = string.Empty;
			}
		}
	}
}
