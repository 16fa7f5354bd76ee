/*
 * A special peg whose hit clears slimes from the bucket through the spawner singleton, then runs
 * the base hit logic.
 */
using UnityEngine;

public class PeggleSpecialSlime : PeggleSpecialBase
{
    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        SpawnerPaplinko paplinko_spawner = (SpawnerPaplinko)(SpawnerPaplinko.get_instance());
        paplinko_spawner.clear_bucket_of_slimes();
        base.do_hit_logic(paplinko_ball);
    }
}
