// Replaces EZ GUI's UIStateToggleBtn: a small working replacement written for this project.
// The button has named states; on its trigger event it moves to the next one (wrapping) before
// the method is invoked. At Start it takes defaultState, as EZ GUI does.
using System;
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase
{
	// EZ GUI keeps an animation per state; only the states' names are needed here.
	public string[] states = { "On", "Off" };
	public int defaultState;
	public AudioSource soundToPlay;

	private int m_state;

	public void SetToggleState(int s)
	{
		if (s >= 0 && s < states.Length)
		{
			m_state = s;
		}
	}

	public void SetToggleState(string stateName)
	{
		SetToggleState(Array.IndexOf(states, stateName));
	}

	private void Start()
	{
		SetToggleState(defaultState);
	}

	protected override void OnTrigger()
	{
		if (states.Length > 0)
		{
			m_state = (m_state + 1) % states.Length;
		}
		if (soundToPlay != null)
		{
			soundToPlay.Play();
		}
		base.OnTrigger();
	}
}
