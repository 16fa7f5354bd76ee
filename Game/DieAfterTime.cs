using UnityEngine;

public class DieAfterTime : MonoBehaviour {
	private float m_time_alive = 0f;
	[SerializeField] private float m_time_to_destroy = 3f;

	// Update is called once per frame
	void Update () {
		m_time_alive += Time.deltaTime;
		// Strictly greater, so the object lives at least m_time_to_destroy seconds of scaled time.
		if (m_time_alive > m_time_to_destroy)
		{
			Destroy (gameObject);
		}
	}
}
