// Stand-in support for the plug-in SDK stand-ins (no SDK type): delivers their callbacks on a later
// frame, as the native plug-ins do, from a hidden object that survives scene loads.
using System;
using System.Collections;
using UnityEngine;

internal static class SdkCallbacks
{
	private static SdkCallbackRunner s_runner;

	// Runs the action on the next frame (dropped if the world is reset first).
	internal static void later(Action action)
	{
		if (s_runner == null)
		{
			GameObject go = new GameObject("SdkCallbacks");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_runner = go.AddComponent<SdkCallbackRunner>();
		}
		s_runner.StartCoroutine(run_next_frame(action));
	}

	private static IEnumerator run_next_frame(Action action)
	{
		yield return null;
		action();
	}
}

internal class SdkCallbackRunner : MonoBehaviour
{
}
