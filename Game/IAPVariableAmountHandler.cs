/*
 * Once at start, writes the reward amount that ABVariables gives for each listed offer into that
 * offer's text mesh. Later changes to those amounts are not picked up.
 */
using UnityEngine;
using System;

#pragma warning disable 0649 // Suppress warnings for SerializeField fields

[Serializable]
class IAPVariableAmountParts
{
	[SerializeField] public string m_offer_name;
	[SerializeField] public TextMesh m_reward_amount_text;
}

public class IAPVariableAmountHandler : MonoBehaviour
{
	[SerializeField] private IAPVariableAmountParts[] m_iap_values;
	
	void Start ()
	{
		set_values();
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	void validity_checks()
	{
		foreach(var item in m_iap_values)
		{
			if(string.IsNullOrEmpty(item.m_offer_name))
			{
			}
			if(item.m_reward_amount_text == null)
			{
			}
		}
	}

	void set_values()
	{
		foreach(var item in m_iap_values)
		{
			int amount = ABVariables.get_iap_reward_amount(item.m_offer_name);
			// A zero or negative amount only logs a warning. The number is still written, so the
			// text can show "0" or a negative value.
			if(amount <= 0)
			{
				Debug.LogWarning("Amount is at or below 0. IAP could not be retrieved from the AB variables manager.");
			}
			item.m_reward_amount_text.text = amount.ToString();
		}
	}
}
