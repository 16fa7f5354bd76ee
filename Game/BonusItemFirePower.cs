/*
 * Grants a timed effect during which every consumable ball the spawner produces gets a shield
 * child and is marked unaffected by a miss and able to destroy slime. The remaining time lives in
 * a static timer that all instances share. The first activation hides the pickup, registers a UI
 * countdown and the spawn delegate, and starts a coroutine that counts down in-game time and
 * unregisters the delegate at zero. Later activations only extend that shared timer. Save and load
 * keep the timer per scene, so an effect in progress resumes.
 */
using UnityEngine;
using System.Collections;

public class BonusItemFirePower : BonusItem
{
    [SerializeField] private GameObject m_shield_prefab = null;
    [SerializeField] private bool m_destroy_if_active = false;
    [SerializeField] private float m_duration = 30f;
    /// <summary>
    /// Static, so every instance reads and extends the same remaining time; zero or less means no
    /// effect is running.
    /// </summary>
    static private float s_timer = 0;

    protected override void activate_bonus_logic()
    {
        if (s_timer > 0)
        {
            // Example: with 12 seconds left and a 30-second duration, the shared timer becomes 42
            // and the running instance's coroutine simply keeps going.
            s_timer += m_duration;
            if(m_destroy_if_active)
            {
                Object.Destroy(this.gameObject);
            }
        }
        else
        {
            m_bonus_active = true;
            renderer.enabled = false;

            foreach (Transform child in transform)
            {
                if (child != null)
                {
                    child.gameObject.active = false;
                }
            }

            s_timer = m_duration;

            if (GameUIManagerPaplinko.get_instance_paplinko() != null)
            {
                // The UI reads get_remaining_time, which returns the shared timer, so extensions
                // made by other instances show in the countdown.
                GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Fire Power");
            }
            if (SpawnerPaplinko.get_instance_paplinko() != null)
            {
                SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_shield_to_ball);
            }
            StartCoroutine(active_bonus_coroutine());
        }
    }

    protected override IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            s_timer -= GameBase.get_in_game_delta_time();

            if(s_timer <= 0)
            {
                m_bonus_active = false;
                if (SpawnerPaplinko.get_instance_paplinko() != null)
                {
                    SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(add_shield_to_ball);
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private float get_remaining_time()
    {
        return s_timer;
    }

    private void add_shield_to_ball(PaplinkoBallBase paplinko_ball)
    {
        GameObject shield = (GameObject)GameObject.Instantiate(m_shield_prefab);
        shield.transform.parent = paplinko_ball.transform;
        shield.transform.localPosition = new Vector3(0, 0, -1.5f);

        paplinko_ball.set_affected_by_miss(false);
        paplinko_ball.set_destroy_slime(true);
    }

    public override void load_instance_data(int scene)
    {
        base.load_instance_data(scene);
        // For scene 3 the key is "s3::bi_fp::timer"; the current timer is the fallback when
        // nothing is saved.
        string saveKey = "s" + scene + "::" + "bi_fp" + "::";
        s_timer = SaveSystem.GetFloat(saveKey + "timer", s_timer);

        // Mirrors the fresh-activation path but keeps the loaded timer instead of resetting it to
        // the duration.
        if (s_timer > 0)
        {
            m_bonus_active = true;
            renderer.enabled = false;

            foreach (Transform child in transform)
            {
                if (child != null)
                {
                    child.gameObject.active = false;
                }
            }

            if (GameUIManagerPaplinko.get_instance_paplinko() != null)
            {
                GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Fire Power");
            }
            if (SpawnerPaplinko.get_instance_paplinko() != null)
            {
                SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_shield_to_ball);
            }

            StartCoroutine(active_bonus_coroutine());
        }
    }

    public override void save_instance_data(int scene)
    {
        base.save_instance_data(scene);

        string saveKey = "s" + scene + "::" + "bi_fp" + "::";
        SaveSystem.SetFloat(saveKey + "timer", s_timer);
    }
}
