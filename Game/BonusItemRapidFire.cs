/*
 * A timed rapid-fire bonus whose remaining time is a static countdown shared by all instances. The
 * first pickup hides itself, turns off the game's use of current spawnable consumables, and counts
 * down every frame. At zero it turns that use back on and destroys the object. Later pickups
 * during the countdown only extend the shared timer and destroy themselves.
 */
using UnityEngine;
using System.Collections;


public class BonusItemRapidFire : BonusItem 
{
    private static float s_rapid_fire_timer = 0;
    private static BonusItemRapidFire s_active_instance = null;

    [SerializeField]
    private float m_rapid_fire_duration = 5.0f;

    protected override void activate_bonus_logic()
    {
        // With 5 seconds total and 2 elapsed, the timer is 3, so a second 5-second pickup makes it
        // 8. Once the active instance is destroyed, Unity's null comparison treats
        // s_active_instance as null, so the next pickup starts fresh.
        if (s_rapid_fire_timer > 0 && s_active_instance != null)
        {
            // If you get a second rapid fire while you're already in one, just increase the duration
            s_rapid_fire_timer += m_rapid_fire_duration;
            Destroy(gameObject);
        }
        else
        {
            m_bonus_active = true;

            // The object is hidden rather than destroyed, so its coroutine keeps running.
            renderer.enabled = false;

            foreach (Transform trans in transform)
            {
                if (trans != null)
                    trans.gameObject.active = false;
            }

            s_rapid_fire_timer = m_rapid_fire_duration;
            s_active_instance = this;

            if (GameBase.get_instance() != null)
            {
                GamePaplinko.get_instance_paplinko().set_using_current_spawnable_consumables(false);
            }

            StartCoroutine(active_bonus_coroutine());
        }
    }

	protected override IEnumerator active_bonus_coroutine()
	{
        while (m_bonus_active)
        {
            s_rapid_fire_timer -= Time.deltaTime;
            if (s_rapid_fire_timer <= 0)
            {
                m_bonus_active = false;

                if (GameBase.get_instance() != null)
                {
                    GamePaplinko.get_instance_paplinko().set_using_current_spawnable_consumables(true);
                }

                Destroy(gameObject);
            }
            
            yield return new WaitForEndOfFrame();
        }
	}
}
