/*
 * A shop item whose lock depends on a collection set's trade-in level rather than the player
 * level. do_shop_set_up_check sets m_trade_in_level_locked, which decides whether a prizeline lock
 * icon is created.
 */
using UnityEngine;

public class ShopItemCollectionSet : ShopItemUnlockable 
{
    [SerializeField]
    private CollectionSet m_collection_set_to_check_trade_in_level_of;

    [SerializeField]
    private int m_trade_in_level_item_unlocks = 1;

	public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
    {
		base.init(unlocked, level_manager, shop_screen);
        if ( m_level_locked_text_mesh != null && m_trade_in_level_item_unlocks > 0 )
        {
            m_level_locked_text_mesh.text = string.Empty;
        }
    }

    protected override void do_shop_set_up_check(int player_level)
    {
        if (m_collection_set_to_check_trade_in_level_of)
        {
            // Locked while the current trade-in level is below the threshold; level 0 against the
            // default 1 is locked. With no collection set assigned, the flag keeps its value.
            m_trade_in_level_locked = m_collection_set_to_check_trade_in_level_of.current_trade_in_level() < m_trade_in_level_item_unlocks;
        }
    }

    protected override void instantiate_lock_prefab(ShopScreen shop_screen)
    {
        // The level argument is unused by this override, so 0 is passed.
        do_shop_set_up_check(0);
        if (m_trade_in_level_locked && shop_screen)
        {
            GameObject lock_prefab = shop_screen.get_locked_icon_prefab(ShopScreen.LockType.Prizeline_Locked);
            if (lock_prefab)
            {
                m_lock_gameobject = instantiate_object(lock_prefab, this.gameObject);
            }
        }
    }

    protected override bool check_unlocked_at_start() 
    {
        // Unless the threshold is negative, the item never counts as unlocked at start, whatever
        // the base check returns.
        return base.check_unlocked_at_start() && m_trade_in_level_item_unlocks < 0;
    }
}
