// Replaces EZ GUI's AutoSpriteControlBase: a small working replacement written for this project.
// The common base of the controls: enabled state, input delegates, and the call made on the
// trigger event (scriptWithMethodToInvoke.Invoke(methodToInvoke, delay), as EZ GUI does).
using UnityEngine;

public abstract class AutoSpriteControlBase : SpriteBase, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;

	[SerializeField]
	protected bool m_controlIsEnabled = true;

	private EZInputDelegate m_inputDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_inputDelegate += del;
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		m_inputDelegate = del;
	}

	// The one entry point for input (EZ GUI's input manager calls it; here the host does).
	// A disabled or hidden control ignores input. (An inactive one gets none: the host does not
	// deliver it; one that its own tap deactivates, as a panel change may, still finishes the tap.)
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!TakesInput())
		{
			return;
		}
		if (m_inputDelegate != null)
		{
			m_inputDelegate(ref ptr);
		}
		// As in EZ GUI, a delegate that disabled or hid the control stops the rest.
		if (TakesInput() && ptr.evt == whenToInvoke)
		{
			OnTrigger();
		}
	}

	protected bool TakesInput()
	{
		return m_controlIsEnabled && !IsHidden();
	}

	protected virtual void OnTrigger()
	{
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
		}
	}
}
