/*
 * Queues one specific item prefab to spawn next, and refuses while that item is in the scene or
 * already queued. Init builds the description used for both the queue check and the queue entry
 * from the prefab.
 */
using UnityEngine;

public class BonusItemSpawnUniqueItemNext : BonusItemWithCooldown
{
    [SerializeField] protected ItemBase m_unique_item_prefab = null;
    protected ItemBase.ItemDescription m_unique_item_description;

    public override void init(BonusManagerBase bonus_mgr)
    {
        base.init(bonus_mgr);
        // Without a prefab the description stays null, and activation then queues nothing beyond
        // the base logic.
        if (m_unique_item_prefab)
        {
            m_unique_item_description = new ItemBase.ItemDescription();
            m_unique_item_description.item_type = m_unique_item_prefab.get_item_type();
            m_unique_item_description.collection_identifier = m_unique_item_prefab.get_collection_identifier();
            m_unique_item_description.item_identifier = m_unique_item_prefab.get_item_identifier();
        }

    }

    public override bool can_activate_bonus()
    {
        SpawnerPaplinko spawner_puzzle = SpawnerPaplinko.get_instance_paplinko();
        if (spawner_puzzle && !spawner_puzzle.is_item_in_scene(m_unique_item_prefab))
        {
            GamePaplinko paplizko_game = GamePaplinko.get_instance_paplinko();
            if (paplizko_game)
            {
                // The base cooldown check runs last, only after both uniqueness checks pass.
                return !paplizko_game.is_item_in_queue(m_unique_item_description) && base.can_activate_bonus();
            }
        }
        // Also false when the spawner or the game is missing.
        return false;
    }

    protected override void activate_bonus_logic()
    {
        base.activate_bonus_logic();

        if(m_unique_item_description != null)
        {
            GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
            if (paplinko_game)
            {
                paplinko_game.add_item_to_next_item_queue(m_unique_item_description, false);
            }
        }
    }
}
