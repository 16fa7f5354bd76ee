/*
 * A bomb peggle: once hit, it runs the base hit logic and moves itself to z -10. After a delay it
 * strikes every other peggle lying close to where it sat, then asks the peggle manager to turn it
 * off. Peggles with a positive score multiplier are struck during the scan, and the rest are
 * gathered and struck after it. Turning off plays the disappear effect and hides the renderer
 * instead of destroying the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PeggleSpecialBomb : PeggleSpecialBase
{
    /// <summary>
    /// Compared against squared distance, so 0.4 reaches about 0.63 units: a peggle 0.5 away (0.25)
    /// is hit, one 0.7 away (0.49) is not.
    /// </summary>
    [SerializeField]
    private float m_square_hit_radius = 0.4f;

    [SerializeField]
    private float m_effect_delay_time = 0.4f;

    private List<PeggleBase> m_peggles_hit;
    /// <summary>
    /// Saved before the z shift, so blast distances and left/right sides are measured from where
    /// the bomb actually sat.
    /// </summary>
    private Vector3 m_original_position;

    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        base.do_hit_logic(paplinko_ball);

        m_original_position = transform.position;
        transform.position = new Vector3(transform.position.x, transform.position.y, -10);

        StartCoroutine(delay_collisions_coroutine(paplinko_ball));
    }

    IEnumerator delay_collisions_coroutine(PaplinkoBallBase paplinko_ball)
    {
        yield return new WaitForSeconds(m_effect_delay_time);

        m_peggles_hit = new List<PeggleBase>(6);

        PeggleManager peggle_manager = PeggleManager.get_instance();
        if (peggle_manager)
        {
	        PeggleBase[] peggle_list = peggle_manager.get_peggle_list();
	        if (peggle_list != null)
	        {
		        foreach(PeggleBase peggle in peggle_list)
		        {
			        if (peggle != null && peggle != this)
			        {
				        float distance_sq = (m_original_position - peggle.transform.position).sqrMagnitude;

                        if (distance_sq < m_square_hit_radius)
					    {
					       if (peggle.get_score_multiplier() > 0.0f)
					       {
						       // Right now this wont tell their peggle type that it was hit directly by
						       // it's neighbor, so items that listen to their peggle type getting hit will not
						       // respond.
						       peggle.do_ball_collision(peggle.transform.position, (m_original_position.x > peggle.transform.position.x), paplinko_ball);
					       }
					       else
					       {
						        // Peggles with a zero or negative multiplier wait here until the
						        // whole scan has finished.
						        m_peggles_hit.Add(peggle);
					        }
					    }
				    }
			    }
		    }
	    }

	    foreach (PeggleBase peggle in m_peggles_hit)
	    {
		    if (peggle != null)
		    {
			    // Passes whether the bomb sat to the right of the target, as the first branch
			    // does.
			    peggle.do_ball_collision(peggle.transform.position, (m_original_position.x > peggle.transform.position.x), paplinko_ball);
		    }
	    }

        if (peggle_manager)
        {
            peggle_manager.turn_off_peggle(this);
        }

    }

    protected override void turn_off_peggle()
    {
        if (m_peg_disappear_effect)
        {
            ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
        }

        gameObject.renderer.enabled = false;
    }
}
