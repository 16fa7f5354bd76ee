// Replaces EZ GUI's pointer input types: a small working replacement written for this project.
// The host fills a POINTER_INFO for a touch and passes it to the control's OnInput.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		RELEASE_OFF,
		DRAG
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public RaycastHit hitInfo;
	public Vector3 inputDelta;
	public bool isTap;
	public bool active;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public interface IUIObject
{
	GameObject gameObject { get; }
}
