/*
 * Shields a set number of spawned consumable balls. Each shielded ball gets a shield child and is
 * marked unaffected by a miss, using up one shield. The first activation registers the spawn
 * delegate and starts a coroutine that checks each frame and unregisters once no shields remain;
 * activations while it runs only add to the count.
 */
using UnityEngine;
using System.Collections;

public class BonusItemShield : BonusItem
{
    [SerializeField] private GameObject m_shield_prefab = null;
    [SerializeField] private int m_number_of_shields_to_add = 3;
    private int m_remaining_shields;

    protected override void activate_bonus_logic()
    {
        if(m_bonus_active)
        {
            // Example: with 2 shields left, another pickup of 3 raises the count to 5.
            m_remaining_shields += m_number_of_shields_to_add;
        }
        else
        {
            m_remaining_shields = m_number_of_shields_to_add;
            m_bonus_active = true;
            if (SpawnerPaplinko.get_instance_paplinko() != null)
            {
                SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_shield_to_ball);
            }
            StartCoroutine(active_bonus_coroutine());
        }
    }

    protected override IEnumerator active_bonus_coroutine()
    {
        while(m_bonus_active)
        {
            if(m_remaining_shields <= 0)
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

    private void add_shield_to_ball(PaplinkoBallBase paplinko_ball)
    {
        GameObject shield = (GameObject)GameObject.Instantiate(m_shield_prefab);
        shield.transform.parent = paplinko_ball.transform;
        shield.transform.localPosition = new Vector3(0, 0, 0.05f);

        paplinko_ball.set_affected_by_miss(false);
        m_remaining_shields--;
    }
}
