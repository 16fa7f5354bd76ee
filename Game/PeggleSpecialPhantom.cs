/*
 * Runs the timed-disappear hit handling, then deactivates its game object at once.
 */
using UnityEngine;

public class PeggleSpecialPhantom : PeggleSpecialTimedDisappear
{
    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        base.do_hit_logic(paplinko_ball);

        gameObject.active = false;
    }
}
