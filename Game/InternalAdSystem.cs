/*
 * Rotates one visible internal ad button among its ForceDeactivate children on a timer, hiding the
 * rest; buying ad removal hides all, and clicking logs a metric or plays a no-internet sound.
 */
using UnityEngine;

public class InternalAdSystem : MonoBehaviour {
		
	[SerializeField] private float m_ad_cycle_time = 60.0f;
	private static bool s_allow_display = true;
	
	
	[SerializeField] private AudioSource m_no_internet_popup_audio;
	
	ForceDeactivate[] m_internal_ad_buttons;
	
	int m_current_ad = 0;
		
	static InternalAdSystem s_instance = null;
		
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one InternalAdSystem in scene");
		}		
	}
	
	public static InternalAdSystem get_instance()
	{
		return s_instance;
	}
	
	// Use this for initialization
	void Start () {
		// The hierarchy is activated first so GetComponentsInChildren finds the inactive buttons,
		// then everything is switched off and only the root turned back on.
		gameObject.SetActiveRecursively(true);
		m_internal_ad_buttons = gameObject.GetComponentsInChildren<ForceDeactivate>();
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;
		foreach (ForceDeactivate t in m_internal_ad_buttons)
		{
			// Flagging every button makes ForceDeactivate undo any stray enable; only the chosen
			// button is unlocked.
			t.stay_disabled = true;
		}
		
		m_current_ad = Random.Range(0,m_internal_ad_buttons.Length);
		m_internal_ad_buttons[m_current_ad].stay_disabled = false;
		m_internal_ad_buttons[m_current_ad].gameObject.active = true;
		
		// First cycle comes after one full interval, then repeats at that interval.
		InvokeRepeating("cycle_internal_ad", m_ad_cycle_time, m_ad_cycle_time);
	}
	
	// Show new internal ad
	void cycle_internal_ad()
	{
		m_internal_ad_buttons[m_current_ad].stay_disabled = true;
		// Hides the current ad and advances, wrapping to 0 past the last button.
		m_internal_ad_buttons[m_current_ad++].gameObject.active = false;
		if (m_current_ad >= m_internal_ad_buttons.Length)
		{
			m_current_ad = 0;
		}
		// The next ad is unlocked even when display is blocked, but only shown when allowed.
		m_internal_ad_buttons[m_current_ad].stay_disabled = false;
		if (s_allow_display)
		{
			m_internal_ad_buttons[m_current_ad].gameObject.active = true;
		}
	}
	
	public static void set_allow_display(bool allow_display)
	{
		s_allow_display = allow_display;
	}
	
	/// <summary>
	/// Hides the internal ad.
	/// </summary>
	public void remove_ads_purchased()
	{
		set_allow_display(false);
		foreach (ForceDeactivate ad in m_internal_ad_buttons)
		{
			ad.stay_disabled = true;
			ad.gameObject.active = false;
		}
	}
	
	public void internal_ad_event()
	{
		GameUIManager gui = GameUIManager.get_instance();
		// The metric is logged only when the UI exists and reports no connection message;
		// otherwise the sound plays.
		if (gui != null && !gui.display_no_internet_connection_message())
		{
			MetricsManager.log_event_with_parameters("Monetize::InternalAds", "GameName", m_internal_ad_buttons[m_current_ad].gameObject.name);
		}
		else if (m_no_internet_popup_audio != null)
		{
			m_no_internet_popup_audio.Play();
		}
	}
}
