/*
 * Loops an on/off pattern over a set of GameObjects while this object is active. All of them are
 * turned off, then switched on one by one at a fixed interval, or after one longer wait in
 * flash-only mode, and then the whole set blinks a set number of times. OnEnable restarts the
 * sequence from the beginning.
 */
using UnityEngine;
using System.Collections;

public class SequentialActivation : MonoBehaviour {

	[SerializeField]
	private float m_time_between_turning_on_objects = 0.5f;

	[SerializeField]
	private int m_number_of_final_flashes = 1;
	
	[SerializeField]
	private GameObject[] m_sequential_objects;
	
	[SerializeField]
	private bool m_only_flash;

	[SerializeField]
	private float m_time_between_only_flashes = 5.0f;
	
	private bool m_coroutine_playing = false;

	// Use this for initialization
	private void Start () 
	{
		StartCoroutine(sequential_activation_coroutine());
	}
	
	private void OnEnable()
	{
		StopAllCoroutines();	
		// A stopped coroutine never reaches its own reset, so the flag is cleared here. Without
		// this, the new coroutine would return at once.
		m_coroutine_playing = false;
		
		StartCoroutine(sequential_activation_coroutine());
	}
	
	private IEnumerator sequential_activation_coroutine()
	{
		if (m_coroutine_playing == false)
		{
			m_coroutine_playing = true;

			// The active check runs once per full cycle. Afterwards the objects are turned off and
			// the flag is cleared.
			while (this.gameObject.active)
			{
				set_sequential_objects_active(false);

				if (!m_only_flash)
				{
					for (int i=0; i<m_sequential_objects.Length; i++)
					{
						if (m_sequential_objects[i])
						{
							m_sequential_objects[i].SetActiveRecursively(true);
						}
						yield return new WaitForSeconds(m_time_between_turning_on_objects);
					}
				}
				else
				{
					yield return new WaitForSeconds(m_time_between_only_flashes);
				}

				// Each flash takes two intervals. For example, a spacing of 0.5 s with one flash
				// adds 1 s before the next cycle.
				for (int i=0; i<m_number_of_final_flashes; i++)
				{
					set_sequential_objects_active(false);
					yield return new WaitForSeconds(m_time_between_turning_on_objects);
					
					set_sequential_objects_active(true);
					yield return new WaitForSeconds(m_time_between_turning_on_objects);
				}
			}
			
			set_sequential_objects_active(false);
			m_coroutine_playing = false;
		}
	}
	
	private void set_sequential_objects_active(bool active)
	{
		foreach (GameObject go in m_sequential_objects)
		{
			if (go)
			{
				go.SetActiveRecursively(active);
			}
		}
	}
}
