// Replaces EZ GUI's UIButton and UIActionBtn: a small working replacement written for this project.
// register_button_pressed_delegate is this project's own addition to EZ GUI's button: the
// registered delegates hear of every button that triggers.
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

	private CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

	public static void register_button_pressed_delegate(ButtonPressedDelegate del)
	{
		s_buttonPressedDelegate += del;
	}

	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED);
		}
	}

	// The state is the button's look; whether it takes input is controlIsEnabled.
	public void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
	}

	protected override void OnTrigger()
	{
		if (soundOnClick != null)
		{
			soundOnClick.Play();
		}
		base.OnTrigger();
		if (s_buttonPressedDelegate != null)
		{
			s_buttonPressedDelegate(gameObject);
		}
	}
}

public class UIActionBtn : UIButton
{
}
