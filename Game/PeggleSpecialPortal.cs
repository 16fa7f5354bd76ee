/*
 * Paired teleport portals: a ball entering one portal's trigger is frozen, moved to the partner's
 * position and released. The first portal to init, with the static count at 1, asks the peggle
 * manager for a random other portal. It links the two both ways and gives the partner the second
 * material. A static hit count shared by all portals grows with each teleport and is reset on
 * every init. Once it reaches m_hits_to_disappear, Update turns the portal off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PeggleSpecialPortal : PeggleSpecialBase
{
    [SerializeField]
    private float m_delay_ball_can_enter_same_portal = 0.5f;
    [SerializeField]
    private float m_rotation_degrees_per_second = 10;
    [SerializeField]
    private Material m_second_portal_material;

    private PeggleSpecialPortal m_other_portal;
    private static int s_total_hits_so_far = 0;

    /// <summary>
    /// Balls this portal just emitted; without it, a ball placed inside this portal's trigger would
    /// be sent straight back.
    /// </summary>
    private List<PaplinkoBallBase> m_recently_launched_balls = new List<PaplinkoBallBase>();

    private static int s_num_portals = 0;

    protected override void do_init_logic()
    {
        set_destructible_peggle(false);

        s_num_portals++;

        // Get another random portal.
        if (s_num_portals < 2)
        {
            m_other_portal = (PeggleSpecialPortal)PeggleManager.get_instance().turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.PORTAL);
            m_other_portal.set_other_portal(this);
            m_other_portal.set_second_portal_material();
        }
        s_total_hits_so_far = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The tagged collider is a child, and the ball component sits on its parent.
        if (other.gameObject.CompareTag("Ball") && other.transform.parent)
        {
            PaplinkoBallBase ball = other.transform.parent.gameObject.GetComponent<PaplinkoBallBase>();
            // Only dropped balls still moving under physics are taken; a ball already kinematic,
            // such as one being teleported, is skipped.
            if (ball.has_dropped() && !ball.rigidbody.isKinematic)
            {
                do_hit_logic(ball);
            }
        }
    }

    protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
    {
        if (!m_recently_launched_balls.Contains(paplinko_ball))
        {
            paplinko_ball.rigidbody.isKinematic = true;

            m_other_portal.launch_ball(paplinko_ball);

            SoundManager.play_sound_static(get_hit_sound());

            s_total_hits_so_far++;

            if (gameObject.active)
            {
                for (int i = 0; i < m_collision_fx_prefabs.Length; ++i)
                {
                    if (m_collision_fx_prefabs[i].m_spawn_point == CollisionDescriptions.SpawnPoint.PEGGLE)
                    {
                        // The PEGGLE spawn point adds this peggle's local position to the prefab's
                        // own offset; otherwise only the prefab offset is used.
                        ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, gameObject.transform.localPosition + m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, this.transform, true);
                    }
                    else
                    {
                        ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, this.transform, true);
                    }
                }
            }
        }
    }

    public void launch_ball(PaplinkoBallBase ball)
    {
        m_recently_launched_balls.Add(ball);

        // The ball takes this portal's local position and physics resumes; its removal from the
        // ignore list follows after m_delay_ball_can_enter_same_portal seconds.
        ball.transform.localPosition = transform.localPosition;
        ball.gameObject.rigidbody.isKinematic = false;
        StartCoroutine(remove_ball_from_recently_launched(ball));
    }

    public void set_other_portal(PeggleSpecialPortal portal)
    {
        m_other_portal = portal;
    }

    public void set_second_portal_material()
    {
        if (m_second_portal_material != null)
        {
            renderer.material = m_second_portal_material;
        }
    }

    public IEnumerator remove_ball_from_recently_launched(PaplinkoBallBase ball)
    {
        yield return new WaitForSeconds(m_delay_ball_can_enter_same_portal);
        m_recently_launched_balls.Remove(ball);
    }

    public void Update()
    {
        if (s_total_hits_so_far >= m_hits_to_disappear)
        {
            s_num_portals--;
            turn_off_peggle();
        }

        // At 10 degrees per second, one full turn takes 36 seconds.
        gameObject.transform.Rotate(0, 0, m_rotation_degrees_per_second * Time.deltaTime);
    }
}
