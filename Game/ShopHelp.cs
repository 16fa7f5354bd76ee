/*
 * Shows a help text box over a button for a limited time. init caches the button, the box's
 * TextMesh and its ForceDeactivate, and starts the box hidden. Any missing piece leaves m_canShow
 * false, so showHelp does nothing. showHelp positions and reveals the box and starts a timer
 * coroutine that hides it, and hideHelp stops that timer and hides it at once.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIButton))]

/// <summary>
/// Generic class that allows a textbox to show up when a user
/// presses on a button.
/// </summary>
public class ShopHelp : MonoBehaviour
{
    [SerializeField]
    private GameObject m_text_box;

    [SerializeField]
    private string m_help_text = string.Empty;

    [SerializeField]
    private float m_time_to_live = 2f;

    [SerializeField]
    private Vector3 m_offset = new Vector3(Vector3.zero.x, .075f, Vector3.zero.z);

    private UIButton m_assButton;
    private TextMesh m_textMesh;
    private ForceDeactivate m_forceDeactivate;
    private bool m_canShow = false;
	private bool m_showing = false;

	public void init()
	{
        m_assButton = this.gameObject.GetComponent<UIButton>();
        if (!m_assButton || !m_text_box)
        {
            Debug.Log("Incomplete declaration of ShopHelp");
            return;
        }
        m_textMesh = m_text_box.GetComponent<TextMesh>();
        m_forceDeactivate = m_text_box.GetComponent<ForceDeactivate>();
        if ( !m_textMesh || !m_forceDeactivate)
        {
            Debug.Log("Incomplete declaration of Help Textbox");
            return;
        }
        m_forceDeactivate.stay_disabled = true;
        m_forceDeactivate.gameObject.active = false;
        m_canShow = true;
    }

    public void showHelp()
    {
        if (m_canShow)
        {
            m_textMesh.text = m_help_text;
            // The box takes the button's local and world position, and the offset is then added in
            // local space, 0.075 up by default.
            m_text_box.transform.localPosition = this.gameObject.transform.localPosition;
            m_text_box.transform.position = this.gameObject.transform.position;
            m_text_box.transform.localPosition += m_offset;
            m_forceDeactivate.stay_disabled = false;
            m_forceDeactivate.gameObject.active = true;
            StartCoroutine(waitToDie());
        }
    }

    public void hideHelp()
    {
        if (m_showing)
        {
            // Stopping the coroutines cancels the pending timed hide, so it won't run after this.
            StopAllCoroutines();
            m_showing = false;
            m_forceDeactivate.stay_disabled = true;
            m_forceDeactivate.gameObject.active = false;
        }
    }

    IEnumerator waitToDie()
    {
        // m_showing is set inside the coroutine, so it is true only while a timed hide is pending.
        m_showing = true;
        yield return new WaitForSeconds(m_time_to_live);
        m_showing = false;
        m_forceDeactivate.stay_disabled = true;
        m_forceDeactivate.gameObject.active = false;
    }

    public UIButton get_shop_help_button()
    {
        return m_assButton;
    }
}
