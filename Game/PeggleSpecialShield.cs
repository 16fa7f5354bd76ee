/*
 * Stays indestructible until it has given out m_shields_to_disappear shields. A ball still
 * affected by misses gets a shield child at z -1.5, stops being affected by misses and takes this
 * peggle's slime setting. Balls already shielded count only when m_shielded_balls_increment_count
 * is set. Destructibility is switched on before the base hit logic runs, so with the default of 1
 * the first shielding hit already sees it destructible.
 */
using UnityEngine;

public class PeggleSpecialShield : PeggleSpecialBase
{
    [SerializeField]
    private int m_shields_to_disappear = 1;

    [SerializeField]
    private bool m_shielded_balls_increment_count;

    [SerializeField]
    private bool m_destroy_slime;

    [SerializeField]
    private GameObject m_shield_prefab;

    private int m_shields_so_far;

    protected override void do_init_logic()
    {
	    set_destructible_peggle(false);
    }
    
    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        if (m_shield_prefab == null)
        {
            Debug.Log("m_shield_prefab not hooked up to PeggleSpecialShield");
            return;
        }

        if (paplinko_ball.is_affected_by_miss())
        {
            GameObject shield = (GameObject)Instantiate(m_shield_prefab);
            shield.transform.parent = paplinko_ball.transform;
            shield.transform.localPosition = new Vector3(0, 0, -1.5f);

            paplinko_ball.set_affected_by_miss(false);
            paplinko_ball.set_destroy_slime(m_destroy_slime);

            m_shields_so_far++;
        }
        else if (!paplinko_ball.is_affected_by_miss() && m_shielded_balls_increment_count)
        {
            m_shields_so_far++;
        }

        if (m_shields_so_far >= m_shields_to_disappear)
        {
            set_destructible_peggle(true);
        }

	    base.do_hit_logic(paplinko_ball);
    }
}
