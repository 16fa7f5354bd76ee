/*
 * Keeps an object switched off: when flagged, any enable is undone at once, on the whole hierarchy
 * or the root only.
 */
using UnityEngine;

public class ForceDeactivate : MonoBehaviour {
	private bool m_stay_disabled = false;
	[SerializeField] private bool m_affect_children = true;
	
	public bool stay_disabled
	{
		get { return m_stay_disabled; }
		set { m_stay_disabled = value; }
	}
	
	public void OnEnable()
	{
		if (m_stay_disabled)
		{
			if (m_affect_children)
			{
				gameObject.SetActiveRecursively(false);
			}
			else
			{
				gameObject.active = false;
			}
		}
	}
}
