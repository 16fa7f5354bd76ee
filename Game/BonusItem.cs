/*
 * Base class for purchasable power-ups. It holds the inspector-set name, descriptions, costs and
 * unlock level, and runs a shared activation sequence that subclasses extend by overriding
 * activate_bonus_logic and the trade-in hooks. Activation checks can_activate_bonus, then charges
 * both currencies through the Player when a cost is set and spending is asked for, plays the
 * collection sound and finally runs the subclass logic. m_bonus_active is the flag subclasses set
 * while an effect runs; deactivate_bonus clears it, which ends the default coroutine loop. init
 * supplies the manager reference.
 */
using UnityEngine;
using System.Collections.Generic;


public class BonusItem : MonoBehaviour
{
    public enum ButtonStates
    {
        Normal = 0,
        Over,
        Active,
        Disabled
    }

    [SerializeField]
    protected BonusManagerBase.BonusTypes m_bonus_type;

    [SerializeField]
    private string m_name = null;

    [SerializeField]
    private string m_bonus_description = null;

    [SerializeField]
    protected string[] m_custom_description = null;

    [SerializeField]
    private int m_cost = 0;

    [SerializeField]
    private int m_premium_cost = 0;
    
    [SerializeField]
    private int m_level_unlocked = 0;
    public int get_level_unlocked()
    {
        return m_level_unlocked;
    }

    //Usable for bonuses that can only have one instance at any given time
    [SerializeField]
    private bool m_unique_active = false;

    [SerializeField]
    private SoundItem.SoundEnum m_collected_sound;

    private int m_associated_collection_id = 0;


    protected BonusManagerBase m_bonus_manager = null;
    protected bool m_bonus_active = false;
    

    public virtual void init(BonusManagerBase bonus_mgr)
    {
        m_bonus_manager = bonus_mgr;
    }

    public virtual string get_trade_in_text(int trade_in_tier)
    {
        return null;
    }

    public virtual SpriteBase get_trade_in_icon_prefab(int trade_in_tier)
    {
        return GetComponent<SpriteBase>();
    }

    /// <summary>
    /// Returns false only when the item is unique and already active.
    /// </summary>
    public virtual bool can_activate_bonus()
    {
        return !(m_unique_active && m_bonus_active);
    }

    public bool activate_bonus()
    {
        return activate_bonus(true);
    }

    /// <summary>
    /// With spend_currency false, a costed item activates for free. A failed purchase returns false
    /// before the sound or the subclass logic runs.
    /// </summary>
    public bool activate_bonus(bool spend_currency)
    {
        if(!can_activate_bonus())
        {
            Debug.Log("Cannot Activate Bonus");
            return false;
        }

        if (m_cost > 0 || m_premium_cost > 0)
        {
            if (spend_currency && !try_spend_currency())
            {
                return false;
            }
        }

        if (m_collected_sound != SoundItem.SoundEnum.SOUND_NONE)
        {
            if (SoundManager.get_instance())
            {
                SoundManager.play_sound_static(m_collected_sound);
            }
        }

        activate_bonus_logic();
        return true;
    }

    protected virtual void activate_bonus_logic()
    {

    }

    /// <summary>
    /// Default effect loop: waits one frame at a time until m_bonus_active is cleared.
    /// </summary>
    protected virtual System.Collections.IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            yield return new WaitForEndOfFrame();
        }
    }
    public void deactivate_bonus()
    {
        if(m_bonus_active)
        {
            m_bonus_active = false;
        }
    }

    public virtual int get_num_trade_in_tiers()
    {
        return 1;
    }

    public virtual string get_trade_in_value_string(int trade_in_level)
    {
        return string.Empty;
    }

    /// <summary>
    /// The base version ignores the tier and activates normally, charging currency.
    /// </summary>
    public virtual bool activate_bonus(int trade_in_level)
    {
        return activate_bonus();
    }

    /// <summary>
    /// Both costs must be covered. If either one exceeds the player's balance, it plays the
    /// no-currency sound and spends nothing; e.g. a cost of 50 with 40 bonus currency is refused.
    /// Otherwise both amounts are deducted as negative changes.
    /// </summary>
    private bool try_spend_currency()
    {
        Player player = Player.get_instance();
        if (player == null)
        {
            Debug.Log("Can't spend currency without player instance");
            return false;
        }
        if (m_cost > player.get_current_bonus_currency() || m_premium_cost > player.get_current_premium_currency())
        {   
            if (SoundManager.get_instance())
            {
                SoundManager.get_instance().play_sound(SoundItem.SoundEnum.SOUND_NO_CURRENCY);
            }

            Debug.Log("Not enough currency to activate bonus");
            return false;
        }
        else if (m_cost <= player.get_current_bonus_currency() && m_premium_cost <= player.get_current_premium_currency())
        {
            player.change_current_bonus_currency(-m_cost, false, true, true);
			player.change_current_premium_currency(-m_premium_cost, true);
            return true;
        }
        else
        {
            Debug.LogError("Failed spending currency");
            return false;
        }
    }

    public string get_name()
    {
        return m_name;
    }

    public string get_bonus_description()
    {
        return m_bonus_description;
    }

    public string[] get_custom_description()
    {
        return m_custom_description;
    }

    /// <summary>
    /// A tier that MathHelper.within rejects returns an empty string.
    /// </summary>
    public virtual string get_custom_description(int tier)
    {
        if(MathHelper.within(tier, 0, m_custom_description.Length))
        {
            return m_custom_description[tier];
        }

        return string.Empty.ToString();
    }
    
    public BonusManagerBase.BonusTypes get_bonus_type()
    {
        return m_bonus_type;
    }

    public int get_associated_collection_id()
    {
        return m_associated_collection_id;
    }

    public int get_bonus_cost()
    {
        return m_cost;
    }

    public int get_premium_bonus_cost()
    {
        return m_premium_cost; 
    }

    public virtual void save_instance_data(int scene)
    {

    }

    public virtual void load_instance_data(int scene)
    {

    }
}
