/*
 * Runs the timed-disappear hit handling, then do_hit_logic_base for the same ball.
 */
using UnityEngine;

public class PeggleSpecialHitOrTimedDisappear : PeggleSpecialTimedDisappear
{
    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        base.do_hit_logic(paplinko_ball);
        do_hit_logic_base(paplinko_ball);
    }
}
