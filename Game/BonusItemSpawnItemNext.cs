/*
 * Queues an item to spawn next, either a random prize from the collection set or the current
 * puzzle piece, after the cooldown base has handled activation. The activation check depends on
 * the item type and on whether init built a block description.
 */
using UnityEngine;

public class BonusItemSpawnItemNext : BonusItemWithCooldown
{
	[SerializeField] protected ItemBase.ItemType m_item_type_to_spawn = ItemBase.ItemType.ITEM_PRIZE;
	[SerializeField] protected bool m_block_type = false;
	private ItemBase.ItemDescription m_block_description;

	public override void init(BonusManagerBase bonus_mgr)
	{
		base.init(bonus_mgr);
		
		if (m_block_type)
		{
			m_block_description = new ItemBase.ItemDescription();
			m_block_description.item_type = m_item_type_to_spawn;
			m_block_description.block_type = true;
		}
	}

	public override bool can_activate_bonus()
	{
		// The puzzle check comes first, so a puzzle item set as a block type never reaches the
		// queue check below.
		if(m_item_type_to_spawn == ItemBase.ItemType.ITEM_PUZZLE)
		{
			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			return puzzle_manager && !puzzle_manager.has_puzzle_chosen_piece() && base.can_activate_bonus();
		}

		if(m_block_type)
		{
			GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
			if (paplinko_game) 
			{
				// Refuses while an item matching the block description is already queued, so only
				// one can wait at a time.
				return base.can_activate_bonus() && !paplinko_game.is_item_in_queue(m_block_description);
			}
		}

		// Also reached for a block type when no game exists, leaving only the base check.
		return base.can_activate_bonus();
	}

	protected override void activate_bonus_logic()
    {
		base.activate_bonus_logic();

		GamePaplinko paplinko_game = GamePaplinko.get_instance_paplinko();
		if(paplinko_game)
		{
			if(m_item_type_to_spawn == ItemBase.ItemType.ITEM_PRIZE)
			{
				CollectionSetManager collection_set_mgr = CollectionSetManager.get_instance();

				if(collection_set_mgr)
				{
					paplinko_game.add_item_to_next_item_queue(collection_set_mgr.choose_random_prize(), true);
				}
			}
			else if(m_item_type_to_spawn == ItemBase.ItemType.ITEM_PUZZLE)
			{
				PuzzleManager puzzle_manager = PuzzleManager.get_instance();

				if(puzzle_manager)
				{
					puzzle_manager.calculate_current_puzzle_piece();
					paplinko_game.forced_spawned_puzzle_piece();
				}
			}
		}
    }
}
