/*
 * Shows frames per second on the object's TextMesh each frame, switched off by a serialized flag;
 * a missing TextMesh logs once and disables updates.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
	
	private TextMesh m_fps_text_mesh = null;
	
		
	[SerializeField] private bool m_fps_on = true;
	
	private void Start()
	{
		if (m_fps_on)
		{
			m_fps_text_mesh = gameObject.GetComponent<TextMesh>();
			
			if (m_fps_text_mesh == null)
			{
				Debug.LogWarning("No Text Mesh on the FPS Display Object!");
			}
		}
	}
	
	private void Update () {
		if (m_fps_on && m_fps_text_mesh != null)
		{
			// Uses the smoothed frame time, so 0.016 seconds shows as "FPS: 62.50".
			m_fps_text_mesh.text = "FPS: " + (1.0f / Time.smoothDeltaTime).ToString("00.00");
		}
	}
}
