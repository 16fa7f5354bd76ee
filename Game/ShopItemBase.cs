using UnityEngine;

/// <summary>
/// Inherited by all shop items.
/// </summary>
[RequireComponent(typeof(UIButton))]
public abstract class ShopItemBase : MonoBehaviour
{
    private const float BUTTON_SHRINK_FACTOR = 0.9f;

    private UIButton m_shop_button;

    [SerializeField]
    protected string m_product_name = "default item name";

    [SerializeField]
    protected bool m_auto_set_depth_values = false;

    [SerializeField]
    protected bool m_should_shrink_on_tap = false;

    [SerializeField]
    protected GameObject m_icon_prefab;

    [SerializeField]
    protected PackedSprite[] m_icons;

    protected TextMesh m_level_locked_text_mesh;
    
    protected Vector3 m_cached_local_scale;

    protected bool m_unlocked_state = false;

    protected bool m_level_locked = false;
	protected bool m_trade_in_level_locked = false;

    protected ShopScreenPanel m_parent_panel;
    protected UIScrollList m_parent_scroll_list;
    protected int m_page_number;

    public enum CurrencyType
    {
        CURRENCY = 0,
        BONUS_CURRENCY = CURRENCY,
        PREMIUM_CURRENCY
    }

    /// <summary>
    /// Initializes this shop item's button and, if enabled, its shrink on tap behaviour.
    /// </summary>
    public virtual void init(bool unlocked, LevelManager level_manager, ShopScreen shop_item)
	{
        m_shop_button = this.gameObject.GetComponent<UIButton>();
        if (!m_shop_button)
        {
            Debug.LogError("ShopItemBase " + m_product_name + ": No UIButton Script on object.");
        }

        // The scale is cached once at init. Any later change to the scale is undone by the next
        // tap.
        if (m_should_shrink_on_tap)
        {
            m_shop_button.AddInputDelegate(shrink_button_on_tap);
            m_cached_local_scale = transform.localScale;
        }
	}

    public virtual void set_unlock_state(bool unlocked)
    {

    }

    /// <summary>
    /// Retrieves whether or not the item is level locked.
    /// </summary>
    public bool is_item_level_locked()
    {
        return m_level_locked;
    }

	public bool is_item_trade_locked()
	{
		return m_trade_in_level_locked;
	}

    /// <summary>
    /// Sets this item up based on the player and item's unlock level.
    /// </summary>
    /// <param name="player_level"></param>
    public virtual void shop_open_set_up( int player_level )
    {
        
    }

    /// <summary>
    /// If the player level matches the unlock level of an item, then this triggers a
    /// special popup screen to check unlock status.
    /// </summary>
    public virtual void check_unlocked_pop_up( int player_level, int unlock_id )
    {
    }

    /// <summary>
    /// This method allows us to generically determine whether or not
    /// an item is considered unlocked on the shop screen.
    /// </summary>
    public virtual UnlockedShopItem.UnlockTypes get_unlock_type(int unlock_id)
    {
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }

    public virtual int get_level_item_unlocks()
    {
        return 0;
    }

    /// <summary>
    /// Gets the main button to the shop item
    /// </summary>
    public UIButton get_shop_button()
    {
        return m_shop_button;
    }

    /// <summary>
    /// Gets this shop item's product ID from iTunes connect
    /// </summary>
    virtual public string get_product_id()
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets the unlocked state of this item
    /// </summary>
    public bool get_unlock_state()
    {
        return m_unlocked_state;
    }

    public virtual int get_number_of_consumables_gained()
    {
        return 0;
    }

    /// <summary>
    /// Tells us whether or not this item promps a StoreKit window or perform normal as-expected shopping activities.
    /// </summary>
    virtual public bool uses_storekit()
    {
        return false;
    }

    virtual public int get_currency_cost()
    {
        return 0;
    }

    /// <summary>
    /// Gets the currency type of a promotional item
    /// </summary>
    virtual public CurrencyType get_currency_type()
    {
        return CurrencyType.CURRENCY;
    }

    public string get_product_name()
    {
        return m_product_name;
    }

    virtual public ShopItemIAP.IAP_purchase_type get_IAP_purchase_type()
    {
        return ShopItemIAP.IAP_purchase_type.IAP_NONE;
    }
    
    virtual public int get_unlocked_index()
    {
        return -1;
    }

    virtual public int get_unlocked_identifier()
    {
        return -1;
    }

    virtual public bool does_unlock_once()
    {
        return false;
    }

    virtual public UnlockedShopItem.UnlockTypes get_unlock_type()
    {
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }

    virtual public string[] get_description()
    {
        return null;
    }

    virtual public string get_description_consolidated()
    {
        return null;
    }

    virtual public void invoke_method()
    {
    
    }

    virtual public void turn_on()
    {
    
    }    

    public void SetActive(bool active)
    {
        if ( m_icons != null )
        {
            for ( int i = 0; i < m_icons.Length; i++ )
            {
                // Icons need at least two animations: 0 is the inactive look and 1 is the active
                // look. Icons with fewer animations are left unchanged.
                if (m_icons[i] && m_icons[i].animations.Length >= 2)
                {
                    if (active)
                    {
                        m_icons[i].PlayAnim(1);
                    }
                    else
                    {
                        m_icons[i].PlayAnim(0);
                    }
                }
            }
        }
    }

    public GameObject get_main_icon()
    {
        return m_icon_prefab;
    }

    /// <summary>
    /// Shrinks the button on tap to be more visually pleasing.
    /// </summary>
    private void shrink_button_on_tap(ref POINTER_INFO p_info)
    {
        switch( p_info.evt )
        {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                transform.localScale = BUTTON_SHRINK_FACTOR * m_cached_local_scale;
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
            // RELEASE_OFF also restores the scale, so dragging off the button does not leave it
            // shrunk.
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                transform.localScale = m_cached_local_scale;
                break;
        }
    }

    public void set_parent_panel(ShopScreenPanel parent_panel)
    {
        m_parent_panel = parent_panel;
    }

    public void set_parent_scroll_list(UIScrollList parent_scroll_list)
    {
        m_parent_scroll_list = parent_scroll_list;
    }

    public void set_page_number(int page_number)
    {
        m_page_number = page_number;
    }
}
