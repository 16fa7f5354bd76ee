/*
 * Each frame, shows the remaining cooldown for every configured offer and locks that offer's buy
 * button until the cooldown ends. The whole component removes itself at start unless
 * Platforms.IsAmazonUnlocked is true. Each entry's timer is looked up by its offer name plus
 * "_Cooldown".
 */
using UnityEngine;
using System;
using System.Globalization;

#pragma warning disable 0649 // Suppress warnings for SerializeField fields

[Serializable]
class IAPCooldownParts
{
	[SerializeField] public string m_offer_name;
	[SerializeField] public TextMesh m_cooldown_text;
	[SerializeField] public Renderer m_buy_button_label_renderer;
	[SerializeField] public UIButton m_buy_button;
}

public class IAPCooldownHandler : MonoBehaviour
{
	[SerializeField] private IAPCooldownParts[] m_iap_values;
	[SerializeField] private Color m_coolown_font_color = Color.grey;
	[SerializeField] private Color m_normal_font_color = Color.white;
	
	void Start ()
	{
		// If amazon is disabled, destroy this component
		if (!Platforms.IsAmazonUnlocked)
		{
			Destroy(this);
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	void validity_checks()
	{
		foreach(var item in m_iap_values)
		{
			
		}
	}

	// Update is called once per frame
	void Update ()
	{
		foreach (var item in m_iap_values)
		{
			TimeSpan remaining_time = CoreTech.TimerManager.get_time_remaining(item.m_offer_name + "_Cooldown");
			string time_string = string.Empty;
			if (remaining_time.TotalSeconds > 0)
			{
				// Only the largest nonzero unit is shown: 1 day 5 hours gives "1d", 3 hours 20
				// minutes gives "3h", and 7 seconds gives "07s". Any positive time under one
				// second gives "00s".
				if (remaining_time.Days > 0)
				{
					time_string = string.Format(CultureInfo.CurrentCulture, "{0:}d", remaining_time.Days);
				}
				else if (remaining_time.Hours > 0)
				{
					time_string = string.Format(CultureInfo.CurrentCulture, "{0:}h", remaining_time.Hours);
				}
				else if (remaining_time.Minutes > 0)
				{
					time_string = string.Format(CultureInfo.CurrentCulture, "{0:}m", remaining_time.Minutes);
				}
				else
				{
					time_string = string.Format(CultureInfo.CurrentCulture, "{0:D2}s", remaining_time.Seconds);
				}
				// Checking the current state first means the button and the label color change
				// only when a cooldown starts or ends, not on every frame.
				if (item.m_buy_button.controlIsEnabled)
				{
					item.m_buy_button.controlIsEnabled = false;
					item.m_buy_button_label_renderer.material.color = m_coolown_font_color;
				}
			}
			else
			{
				if (!item.m_buy_button.controlIsEnabled)
				{
					item.m_buy_button.controlIsEnabled = true;
					item.m_buy_button_label_renderer.material.color = m_normal_font_color;
				}
			}
			// Once the cooldown is over, time_string is still empty, so the text is cleared.
			item.m_cooldown_text.text = time_string;
		}
	}
}
