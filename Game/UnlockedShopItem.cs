/*
 * Base for toggle buttons that equip an unlocked shop item. init registers the tap handler and
 * joins a ShopItemGroup keyed by unlock type. A tap calls turn_on_off_item, which has the group
 * deactivate the other members and then marks this item as active through set_icons_active.
 * Subclasses override is_on so that check_checkbox can mark the item that is currently equipped.
 * m_can_be_active decides whether the object may stay enabled.
 */
using UnityEngine;

public abstract class UnlockedShopItem : UIStateToggleBtn
{
    /// <summary>
    /// The values run from UNLOCK_NONE = -1 through UNLOCK_PUZZLE = 3, and UNLOCK_SIZE is 4.
    /// </summary>
    public enum UnlockTypes
    {
        UNLOCK_NONE = -1,
        UNLOCK_BACKGROUND = 0,
        UNLOCK_CONSUMABLE,
        UNLOCK_PEGGLE_BOARD, 
        UNLOCK_PUZZLE,
        UNLOCK_SIZE
    }
    [SerializeField]
    protected int m_shop_item_id;
    
    [SerializeField]
    protected int m_unlock_index;

    [SerializeField]
    protected UnlockTypes m_unlock_type = UnlockTypes.UNLOCK_NONE;

    [SerializeField]
    protected PackedSprite[] m_equip_togglable_sprites;
    
    [SerializeField]
    protected TextMesh m_equip_checkbox_text_mesh;
    
    [SerializeField]
    protected string[] m_equip_checkbox_text = new string[] {"Select", "Current"};

    [SerializeField]
    protected bool m_default_item_in_set = false;

    protected ShopItemGroup m_group;

    protected bool m_can_be_active = true;

    protected bool m_is_active = false;

    protected string m_product_name = string.Empty;

    public virtual void init(string product_name)
    {
        SetInputDelegate(turn_on_off_item_delegate);
        m_product_name = product_name;
        // m_unlock_type must be set before init, because items with the same unlock type share one
        // group.
        m_group = ShopItemGroup.add_to_group(this, (int)m_unlock_type);
        SetToggleState(1);
        if (m_equip_checkbox_text_mesh)
        {
            // m_equip_checkbox_text needs at least two entries: index 0 is used for unselected and
            // index 1 for selected.
            m_equip_checkbox_text_mesh.text = m_equip_checkbox_text[0];
        }
    }

    public void set_active(bool active)
    {
        m_can_be_active = active;
    }

    public string get_product_name()
    {
        return m_product_name;
    }

    public int get_unlocked_item_index()
    {
        return m_unlock_index;
    }

    public int get_unlocked_item_identifier()
    {
        return m_shop_item_id;
    }

    public UnlockTypes get_unlock_item_type()
    {
        return m_unlock_type;
    }

    public bool is_default()
    {
        return m_default_item_in_set;
    }

    private void turn_on_off_item_delegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            turn_on_off_item();
        }
    }

    public virtual void turn_on_off_item()
    {
        // Tapping an item that is already active does nothing, so a tap never unselects.
        if (!m_is_active)
        {
            m_group.deactivate_all_but(this);
            set_icons_active(true);
        }
    }

    protected virtual bool is_on()
    {
        return false;
    }

    public void set_icons_active(bool active)
    {
        // The object is forced active in both cases. The togglable sprites stay visible too; only
        // their animation differs, playing animation 1 when selected and stopping when not.
        this.gameObject.active = true;

        m_is_active = active;
        if (active)
        {
            SetToggleState("True");
            if (m_equip_checkbox_text_mesh)
            {
                m_equip_checkbox_text_mesh.text = m_equip_checkbox_text[1];
            }

            foreach (PackedSprite togglable_sprite in m_equip_togglable_sprites)
            {
                if (togglable_sprite)
                {
                    togglable_sprite.gameObject.active = true;
                    togglable_sprite.PlayAnim(1);
                }
            }
        }
        else
        {
            SetToggleState("False");
            if (m_equip_checkbox_text_mesh)
            {
                m_equip_checkbox_text_mesh.text = m_equip_checkbox_text[0];
            }

            foreach (PackedSprite togglable_sprite in m_equip_togglable_sprites)
            {
                if (togglable_sprite)
                {
                    togglable_sprite.gameObject.active = true;
                    togglable_sprite.StopAnim();
                }
            }
        }
    }

    protected override void OnEnable()
    {
        // When m_can_be_active is false, any enabling of this object immediately hides its whole
        // tree again.
        if (!m_can_be_active)
        {
            this.gameObject.SetActiveRecursively(false);
        }
        else
        {
            base.OnEnable();
        }
    }

    /// <summary>
    /// This only ever marks the item as selected; it never clears a selection.
    /// </summary>
    public void check_checkbox()
    {
        if (is_on())
        {
            set_icons_active(true);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Destroying any single item clears ShopItemGroup's static state for all groups.
        ShopItemGroup.empty_static_variables();
    }
}
