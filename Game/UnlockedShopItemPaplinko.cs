/*
 * Shop item that equips content through the matching manager singleton for its unlock type:
 * backgrounds, Paplinko balls or Peggle boards. The base group logic first makes this item the
 * only selected one, and then the manager is switched to m_unlock_index. is_on compares that index
 * with the manager's current one, so check_checkbox marks whichever item is currently equipped.
 */
using UnityEngine;

public class UnlockedShopItemPaplinko : UnlockedShopItem
{
    public override void turn_on_off_item()
    {
        // The base call only selects this item when it is not already active, but the manager
        // switch below runs on every call.
        base.turn_on_off_item();
        if (m_unlock_type == UnlockTypes.UNLOCK_BACKGROUND)
        {
            BackgroundManager bm = BackgroundManager.get_instance();
            if (bm)
            {
                bm.switch_background(m_unlock_index);
                MetricsManager.log_event_with_parameters("Shop::BackgroundEquipped", "Background", this.get_product_name());
            }
        }
        else if (m_unlock_type == UnlockTypes.UNLOCK_CONSUMABLE)
        {
            PaplinkoManager board = PaplinkoManager.get_instance();
            if (board)
            {
                board.switch_paplinko_balls(m_unlock_index);
                MetricsManager.log_event_with_parameters("Shop::BallCharacterEquipped", "Character", this.get_product_name());
            }
        }
        else if (m_unlock_type == UnlockTypes.UNLOCK_PEGGLE_BOARD)
        {
            // Peggle board switches log no metric event.
            PeggleManager peggle = PeggleManager.get_instance();
            if (peggle)
            {
                peggle.switch_peggle_boards(m_unlock_index);
            }
        }
    }

    /// <summary>
    /// The item counts as on when its index matches the manager's current index; for example, index
    /// 2 with current index 2 is on. When the manager is missing or the type is not handled, this
    /// falls back to the base result, false.
    /// </summary>
    protected override bool is_on()
    {
        if (m_unlock_type == UnlockTypes.UNLOCK_BACKGROUND)
        {
            BackgroundManager bm = BackgroundManager.get_instance();
            if (bm)
            {
                return (m_unlock_index == bm.get_current_index());
            }
        }
        else if (m_unlock_type == UnlockTypes.UNLOCK_CONSUMABLE)
        {
            PaplinkoManager board = PaplinkoManager.get_instance();
            if (board)
            {
                return (m_unlock_index == board.get_current_index());
            }
        }
        else if (m_unlock_type == UnlockTypes.UNLOCK_PEGGLE_BOARD)
        {
            PeggleManager peggle = PeggleManager.get_instance();
            if (peggle)
            {
                return (m_unlock_index == peggle.get_current_index());
            }
        }

        return base.is_on();
    }
}
