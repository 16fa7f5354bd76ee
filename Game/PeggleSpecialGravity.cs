/*
 * Pulls every ball under the spawner's consumable parent toward this peggle once per physics step,
 * for as long as the object stays active. Steps are skipped while spawning is paused. Init caches
 * the spawner and then starts the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PeggleSpecialGravity : PeggleSpecialBase
{
    [SerializeField]
    private float m_gravitational_force_sq = 200;

    [SerializeField]
    private float m_distance_magnitude_exponential_factor = 1.25f;

    private SpawnerPaplinko m_spawner_paplinko;

    protected override void do_init_logic()
    {
        base.do_init_logic();

        m_spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();

        StartCoroutine(gravity_coroutine());
    }

    IEnumerator gravity_coroutine()
    {
        while (gameObject && gameObject.active)
        {
            if (!m_spawner_paplinko.is_spawning_paused())
            {
                GameObject parent = m_spawner_paplinko.get_consumable_parent();
                foreach (Transform ball in parent.transform)
                {
                    Vector3 force = transform.position - ball.position;
                    // Force falls off with squared distance raised to the exponent, which is
                    // distance^2.5 by default: a ball 2 units away gives 4^1.25 ≈ 5.66, so 200 /
                    // 5.66 ≈ 35.4 along the normalized direction.
                    float distance_sq = Mathf.Pow(force.sqrMagnitude, m_distance_magnitude_exponential_factor);
                    force.Normalize();
                    force *= m_gravitational_force_sq / distance_sq;
                    ball.rigidbody.AddForce(force);
                }
            }

            yield return new WaitForFixedUpdate();
        }
    }
}
