using UnityEngine;

/// <summary>
/// Chop peg: splits the hitting ball into two, the copy mirrored across the peg's vertical axis.
/// </summary>
public class PeggleSpecialChop : PeggleSpecialBase
{
    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        // Logs the split as a gain of 10 under the ChopPeg type.
        MetricsManager.log_aggregate_event("PaplinkoBall::Gain10", "Type", 10, "ChopPeg", 1);
        SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
        if (spawner_paplinko)
        {
            // Calculate the spawn position by getting the direction of the ball to this peggle, reversing it, and then adding it to 
            // the peggle's position.  This is so the peggle doesn't have to be hit perfectly in the middle to split the ball.  
            Vector3 dir = paplinko_ball.transform.position - transform.position;
            // Mirrors only x, e.g. a ball at (+0.3, +0.2) from the peg spawns its copy at (-0.3,
            // +0.2).
            dir.x = -dir.x;
            Vector3 velocity = paplinko_ball.rigidbody.velocity;
            // The copy moves with the mirrored x velocity so both balls fly apart.
            velocity.x = -velocity.x;

            PaplinkoBallBase new_ball = spawner_paplinko.spawn_consumable(transform.position + dir, false, true, true);
            if (new_ball)
            {
                new_ball.rigidbody.velocity = velocity;

                // Copies only the first child whose name contains "Shield", so the copy keeps the
                // same protection.
                foreach (Transform trans in paplinko_ball.transform)
                {
                    if (trans.name.Contains("Shield"))
                    {
                        GameObject new_shield = (GameObject)Instantiate(trans.gameObject);
                        new_shield.name = "Shield";
                        new_shield.transform.parent = new_ball.transform;
                        new_shield.transform.localPosition = new Vector3(0, 0, -1.5f);
                        new_shield.transform.localScale = trans.localScale;
                        break;
                    }
                }

                // Carries over miss and slime flags so the copy behaves like the original.
                new_ball.set_affected_by_miss(paplinko_ball.is_affected_by_miss());
                new_ball.set_destroy_slime(paplinko_ball.does_destroy_slime());
            }
        }

        base.do_hit_logic(paplinko_ball);
    }
}
