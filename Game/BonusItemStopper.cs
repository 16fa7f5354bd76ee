/*
 * Places a stopper on a random bucket that spawns miss items, has no stopper and is empty. If no
 * bucket qualifies, the pickup is stored in a static count. The first stored pickup becomes a
 * hidden holder whose coroutine retries once per second until the count reaches zero. Later stored
 * pickups only add to the count and destroy themselves. Each placed stopper registers its
 * bucket_cleared method with the spawner.
 */
using UnityEngine;
using System.Collections;


public class BonusItemStopper : BonusItem 
{
    /// <summary>
    /// Shared count of pickups waiting for a free bucket. It rises on each stored pickup and falls
    /// only when the holder places a stopper.
    /// </summary>
    private static int m_num_stored_stoppers = 0;

    /// <summary>
    /// The hidden instance running the retry coroutine. A destroyed holder compares equal to null,
    /// which lets the next stored pickup take over.
    /// </summary>
    private static BonusItemStopper m_holder = null;

    [SerializeField]
    private GameObject m_stopper_prefab = null;
    
    protected override void activate_bonus_logic()
    {
        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
        if (spawner)
        {
            GameObject bucket = get_bucket_to_stop();
            if (bucket != null)
            {
                GameObject stopper = (GameObject)Instantiate(m_stopper_prefab);
                stopper.transform.parent = bucket.transform;
                // Each stopper is a child of its bucket; this is how remove_already_stopped and
                // Stopper.bucket_cleared find it.
                stopper.transform.localPosition = new Vector3(0, 1.75f, -0.1f);

                spawner.register_delegate_bucket_cleared(stopper.GetComponent<Stopper>().bucket_cleared);
                Destroy(gameObject);
            }
            else
            {
                // With a holder waiting on a count of 1, another failed placement raises the count
                // to 2 and destroys the new pickup. The holder then places both, at most one per
                // second.
                if (m_num_stored_stoppers <= 0 || m_holder == null)
                {
                    m_holder = this;
                    m_bonus_active = true;

                    renderer.enabled = false;

                    foreach (Transform trans in transform)
                    {
                        if (trans != null)
                            trans.gameObject.active = false;
                    }

                    ++m_num_stored_stoppers;

                    StartCoroutine(active_bonus_coroutine());
                }
                else
                {
                    ++m_num_stored_stoppers;
                    Destroy(gameObject);
                }
            }
        }
    }

    private GameObject get_bucket_to_stop()
    {
        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
        if (spawner)
        {
            // Filters in order: buckets that are BonusItemMiss spawn locations, minus those with a
            // Stopper child, minus non-empty ones. An empty result gives null.
            GameObject[] buckets = spawner.get_spawning_location_parents_by_bonus_type<BonusItemMiss>();
            buckets = remove_already_stopped(buckets);
            buckets = remove_occupied(buckets);

            return get_random_bucket(buckets);
        }

        return null;
    }

    private GameObject[] remove_already_stopped(GameObject[] buckets)
    {
        System.Collections.Generic.List<GameObject> buckets_list = new System.Collections.Generic.List<GameObject>(buckets);
        
        for (int i = 0; i < buckets.Length; ++i)
        {
            // Only direct children of the bucket are checked for a Stopper.
            foreach (Transform transform in buckets[i].transform)
            {
                if (transform.gameObject.GetComponent<Stopper>() != null)
                {
                    buckets_list.Remove(buckets[i]);
                }           
            }
        }

        return buckets_list.ToArray();
    }

    private GameObject[] remove_occupied(GameObject[] buckets)
    {
        System.Collections.Generic.List<GameObject> buckets_list = new System.Collections.Generic.List<GameObject>(buckets);

        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
        if (spawner != null)
        {
            for (int i = 0; i < buckets.Length; ++i)
            {
                if (!spawner.is_bucket_empty(buckets[i]))
                {
                    buckets_list.Remove(buckets[i]);
                }
            }

        }

        return buckets_list.ToArray();
    }

    private GameObject get_random_bucket(GameObject[] buckets)
    {
        if (buckets.Length <= 0)
        {
            return null;
        }

        // Integer Random.Range excludes the upper bound, so indexes 0 to Length - 1 can be picked.
        int random = Random.Range(0, buckets.Length);
        return buckets[random];
    }

	protected override IEnumerator active_bonus_coroutine()
	{
        // When no bucket is free, the count is unchanged and the loop waits another second.
        while (m_num_stored_stoppers > 0)
        {
            SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
            if (spawner_paplinko)
            {
                GameObject bucket = get_bucket_to_stop();
                if (bucket != null)
                {
                    GameObject stopper = (GameObject)Instantiate(m_stopper_prefab);
                    stopper.transform.parent = bucket.transform;
                    stopper.transform.localPosition = new Vector3(0, 1.75f, -0.1f);

                    spawner_paplinko.register_delegate_bucket_cleared(stopper.GetComponent<Stopper>().bucket_cleared);
                    --m_num_stored_stoppers;
                }
            }

            yield return new WaitForSeconds(1.0f);
        }

        // The holder removes itself once every stored stopper has been placed.
        Destroy(gameObject);
    }
}
