/*
 * A bucket blocker that pushes balls sideways and changes its sprite as it wears. It disappears
 * after m_hits_to_disappear ball hits or when its bucket is cleared. The spawner calls
 * bucket_cleared through a delegate registered where the stopper is created, and OnDestroy
 * unregisters it.
 */
using UnityEngine;

public class Stopper : MonoBehaviour
{
    [SerializeField]
    private PackedSprite m_stopper_sprite = null;

    private int m_hits_so_far = 0;
	
	[SerializeField]
	private int m_hits_to_disappear = 3;
	
	[SerializeField]
	private float m_horizontal_force_multiplier = 1.0f;
	
	
	private void OnCollisionExit(Collision collision)
	{
		if(collision.gameObject.CompareTag("Ball"))
		{
			// Unity's Destroy takes effect after the frame, so the push and sound below still
			// happen on the final hit.
			if(++m_hits_so_far >= m_hits_to_disappear)
				Destroy(gameObject);
			
			// The force grows with the ball's horizontal distance from the stopper: a ball 0.5 to
			// the right with multiplier 1 gets 150 along +x, and a ball on the left is pushed
			// left.
			float difference = (collision.transform.position.x - transform.position.x);
			
			collision.gameObject.rigidbody.AddForce(difference * m_horizontal_force_multiplier * 300.0f, 0, 0);

            if (m_stopper_sprite == null)
            {
                Debug.LogWarning("m_stopper_sprite is not hooked up");
                return;
            }

            SoundManager sound_manager = SoundManager.get_instance();
            if (sound_manager)
            {
                sound_manager.play_sound(SoundItem.SoundEnum.SOUND_STOPPER_HIT);
            }
			
			// The thresholds use float division. With 3 hits, hit 1 plays animation 1 and hits 2
			// and 3 play animation 0; with 6 hits, hit 1 reverts to static.
			if(m_hits_so_far >= (m_hits_to_disappear / 3.0f) * 2)
            {
                m_stopper_sprite.PlayAnim(0);
            }
			else if(m_hits_so_far >= m_hits_to_disappear / 3.0f)
            {
                m_stopper_sprite.PlayAnim(1);
            }
			else
            {
                m_stopper_sprite.RevertToStatic();
            }
		}
	}
	
	public void bucket_cleared(int index)
	{
        // Destroys the stopper only when the cleared bucket is its own parent.
        if (SpawnerPaplinko.get_instance_paplinko() != null 
            && SpawnerPaplinko.get_instance_paplinko().get_bucket(index).gameObject == gameObject.transform.parent.gameObject)
        {
            Destroy(gameObject);
        }
	}
	
	public void OnDestroy()
	{
        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            SpawnerPaplinko.get_instance_paplinko().unregister_delegate_bucket_cleared(bucket_cleared);
        }
	}
}
