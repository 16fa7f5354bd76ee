/*
 * Builds the power shop's scroll list, placing effects two per page as EffectButtons; a
 * coming-soon placeholder fills any unused slot. Each button is kept so that update_button_states
 * can refresh them all. Refreshes are hooked to the shop panel opening and to changes in the
 * player's premium currency.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsScreen : MonoBehaviour
{
	[SerializeField]
	private UIListItemContainer		m_page_prefab;

	[SerializeField]
	private EffectButton			m_effect_button_prefab;

	[SerializeField]
	private GameObject				m_coming_soon_prefab;

	[SerializeField]
	private UIScrollList	m_scroll_list;

	[SerializeField]
	private BonusItem[]		m_effects;
	[SerializeField]
	private float			m_component_spacing = 6.2f;

	private BonusManagerPaplinko		m_bonus_manager;
	/// <summary>
	/// Same order and length as m_effects.
	/// </summary>
	private EffectButton[]				m_effect_buttons;

	public void init(BonusManagerPaplinko bonus_manager, Player player, GameUIManagerPaplinko game_ui_manager)
	{	
		if(m_page_prefab == null)
		{
			Debug.LogError("m_page_prefab is null");
			return;
		}
		
		if(m_effect_button_prefab == null)
		{
			Debug.LogError("m_effect_button_prefab is null");
			return;
		}
		
		if(m_coming_soon_prefab == null)
		{
			Debug.LogError("m_coming_soon_prefab is null");
			return;
		}
		
		m_bonus_manager = bonus_manager;
		if(m_bonus_manager == null)
		{
			Debug.LogError("m_bonus_manager is null");
			return;
		}

		this.gameObject.SetActiveRecursively(true);

		//load pages
		if(m_scroll_list != null)
		{
			List<UIListItemContainer> pages = new List<UIListItemContainer>();
			// Two effects per page, rounded up. For example, 5 effects give 3 pages, and the sixth
			// slot gets a coming-soon placeholder.
			int pageCount = Mathf.CeilToInt((float)m_effects.Length / 2);
			m_effect_buttons = new EffectButton[m_effects.Length];
			for(int j = 0; j < pageCount; j++)
			{
				UIListItemContainer page = UnityEngine.Object.Instantiate(m_page_prefab) as UIListItemContainer;
				//effect buttons per page = 2
				for(int i = 0; i < 2; i++)
				{
					if(j * 2 + i < m_effects.Length)
					{
						EffectButton button = UnityEngine.Object.Instantiate(m_effect_button_prefab) as EffectButton;
						// Slot 0 sits m_component_spacing above the page centre and slot 1 the
						// same distance below: with 6.2, at y = 6.2 and y = -6.2.
						button.transform.parent = page.transform;
						//page spacing
						button.transform.localPosition = -Vector3.up * (((i%2)*2)-1) * m_component_spacing;
						button.init(m_effects[j*2+i], bonus_manager, player);
						m_effect_buttons[j*2+i] = button;
					}
					else
					{
						GameObject coming_soon = UnityEngine.Object.Instantiate(m_coming_soon_prefab) as GameObject;
						coming_soon.transform.parent = page.transform;
						//page spacing
						coming_soon.transform.localPosition = -Vector3.up * (((i%2)*2)-1) * m_component_spacing;
					}
				}
				pages.Add(page);
			}

			for(int i = 0; i < pages.Count; i++)
			{
				m_scroll_list.AddItem(pages[i]);
			}
		}
		else
		{
			Debug.LogError("m_scroll_list is null");
			return;
		}

		// The panel delegate takes no argument, so the parameterless overload is registered here
		// and the int overload for currency changes.
		game_ui_manager.register_panel_change_delegate(new GameBase.NoArgumentDelegate(update_button_states),
			GameUIManager.PanelChange.PANEL_SHOP);

		player.register_premium_currency_changed_callback(new GameBase.IntValueChangedDelegate(update_button_states));
		
		//sleep
		this.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The delta is ignored; every button re-reads the player's currency itself.
	/// </summary>
	public void update_button_states(int delta)
	{
		for(int i = 0; i < m_effect_buttons.Length; i++)
		{
			if(m_effect_buttons[i] != null)
			{
				m_effect_buttons[i].update_button_state();
			}
		}
	}

	public void update_button_states()
	{
		update_button_states(0);
	}
}
