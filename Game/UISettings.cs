/*
 * At start, sets this object's render queue from the chosen DepthManager depth value.
 */
using UnityEngine;


public class UISettings : MonoBehaviour
{
	[SerializeField] DepthManager.DepthValues m_ui_depth = DepthManager.DepthValues.DEPTH_UI1;
	
	// Use this for initialization
	void Start ()
	{
		if(gameObject)
		{
			DepthManager.setup_render_queue(gameObject, m_ui_depth);
		}
	}
}
