// Replaces EZ GUI's UIButton and UIActionBtn: a small working replacement written for this project.
// register_button_pressed_delegate is this project's own addition to EZ GUI's button: the
// registered delegates hear of every trigger event a button takes, even when its own input delegate
// then disables it (as a shop tab does when it is chosen).
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public delegate void ButtonPressedDelegate(GameObject button);

	private static ButtonPressedDelegate s_buttonPressedDelegate;

	public AudioSource soundOnClick;

	public static void register_button_pressed_delegate(ButtonPressedDelegate del)
	{
		s_buttonPressedDelegate += del;
	}

	// The state is only the button's look, with nothing drawn here; whether it takes input is controlIsEnabled.
	public void SetControlState(CONTROL_STATE s)
	{
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		bool takes_input = TakesInput();
		base.OnInput(ref ptr);
		if (takes_input && ptr.evt == whenToInvoke && s_buttonPressedDelegate != null)
		{
			s_buttonPressedDelegate(gameObject);
		}
	}

	protected override void OnTrigger()
	{
		if (soundOnClick != null)
		{
			soundOnClick.Play();
		}
		base.OnTrigger();
	}
}

public class UIActionBtn : UIButton
{
}
