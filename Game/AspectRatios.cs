// The project's own AspectRatios, absent from the first commit, written from its callers: the screen's aspect ratio.
using System;
using UnityEngine;

public static class AspectRatios
{
	// Short side over long side of each AspectRatio, in enum order.
	private static readonly float[] s_ratios = { 480f / 800f, 9f / 16f, 600f / 1024f, 10f / 16f, 3f / 4f, 4f / 5f, 800f / 1232f };

	/// <summary>
	/// The listed ratio nearest the screen's short side over its long side, in either orientation.
	/// </summary>
	public static AspectRatio GetAspectRatio()
	{
		float ratio = (float)Math.Min(Screen.width, Screen.height) / Math.Max(Screen.width, Screen.height);
		int nearest = 0;
		for (int i = 1; i < s_ratios.Length; i++)
		{
			if (Math.Abs(s_ratios[i] - ratio) < Math.Abs(s_ratios[nearest] - ratio))
			{
				nearest = i;
			}
		}
		return (AspectRatio)nearest;
	}
}
