// Replaces EZ GUI's UIProgressBar: a small working replacement written for this project.
using System;
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField]
	private float m_value;

	// Clamped to 0..1.
	public float Value
	{
		get { return m_value; }
		set { m_value = Math.Max(0f, Math.Min(1f, value)); }
	}
}
