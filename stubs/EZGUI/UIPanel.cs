// Replaces EZ GUI's UIPanelBase and UIPanel: a small working replacement written for this project.
// A panel is brought in (its objects are activated) or dismissed. EZ GUI moves a dismissed panel
// off screen; here its objects stay active and IsShowing turns false, so the host can refuse taps
// on the controls of a panel that is out.
using UnityEngine;

public abstract class UIPanelBase : MonoBehaviour
{
	private bool m_showing = true;

	public bool IsShowing
	{
		get { return m_showing; }
	}

	public void BringIn()
	{
		gameObject.SetActiveRecursively(true);
		m_showing = true;
	}

	public void Dismiss()
	{
		m_showing = false;
	}
}

public class UIPanel : UIPanelBase
{
}
