/*
 * Waits for the next consumable ball the spawner produces, switches its rigidbody to kinematic,
 * then unregisters itself so only that single ball is affected.
 */
using UnityEngine;

public class BonusItemHomingBall : BonusItem
{
	protected override void activate_bonus_logic()
    {
		if(SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(start_targeting);
		}
    }

	private void start_targeting(PaplinkoBallBase paplinko_ball)
	{
		paplinko_ball.rigidbody.isKinematic = true;

		if(SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(start_targeting);
		}
	}
}
