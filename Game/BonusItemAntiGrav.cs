/*
 * Power-up that switches world gravity off for a set time and pushes each ball spawned while it
 * lasts. The timer and the active instance are static, so a second pickup during an active period
 * adds its duration to the shared timer and destroys itself instead of starting a second effect.
 * The active instance hides itself, saves and zeroes Physics.gravity, registers a spawn callback,
 * and counts the timer down each frame; at zero it restores gravity, unregisters the callback and
 * destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class BonusItemAntiGrav : BonusItem
{
    static private float s_anti_grav_timer = 0;
    static private BonusItemAntiGrav s_active_instance = null;

    [SerializeField]
    private Vector3 m_tap_spawn_force = Vector3.zero;

    [SerializeField]
    private float m_anti_grav_duration = 10;

    private Vector3 m_original_gravity;

    protected override void activate_bonus_logic()
    {
        if(s_anti_grav_timer > 0 && s_active_instance != null)
        {
            // Extends the running effect, e.g. 4 seconds left plus a duration of 10 gives 14.
            s_anti_grav_timer += m_anti_grav_duration;
            Destroy(gameObject);
        }
        else
        {
            m_bonus_active = true;

            // Hidden rather than destroyed, because the coroutine that ends the effect runs on
            // this object.
            renderer.enabled = false;

            foreach (Transform child in transform)
            {
                if (child != null)
                {
                    child.gameObject.active = false;
                }
            }

            set_gravity(false);

            s_anti_grav_timer = m_anti_grav_duration;
            s_active_instance = this;
            StartCoroutine(active_bonus_coroutine());
        }
    }

    protected override IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            s_anti_grav_timer -= Time.deltaTime;

            if (s_anti_grav_timer <= 0)
            {
                m_bonus_active = false;
                set_gravity(true);
                Destroy(gameObject);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private void set_gravity(bool enabled)
    {
        if (enabled)
        {
            Physics.gravity = m_original_gravity;
        }
        else
        {    
            // Captured when gravity turns off, so restoring returns whatever gravity was set
            // before; the off and on calls happen on the same instance.
            m_original_gravity = Physics.gravity;
            Physics.gravity = new Vector3(0.0f, 0.0f, 0.0f);
        }

        //Change Player Spawn Parameters
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            if (enabled)
            {
                //Remove the event from the Ball Spawner for tap spawned balls
                SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(add_tap_spawn_force);
            }
            else
            {
                //Add an event to the Ball Spawner for tap spawned balls
                SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_tap_spawn_force);
            }
        }
    }

    private void add_tap_spawn_force(PaplinkoBallBase paplinko_ball)
    {
        // Pushes each ball handed to the spawn callback with m_tap_spawn_force.
        paplinko_ball.gameObject.rigidbody.AddForce(m_tap_spawn_force);
    }
}
