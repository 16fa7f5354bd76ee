// The project's own CoroutineManager, absent from the first commit, written from its callers: runs coroutines for objects that are no MonoBehaviour.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A coroutine is known by its owner and name. Starting one under a name already running replaces
/// it, and stop_coroutine ends it before its next step.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	private Dictionary<KeyValuePair<object, string>, IEnumerator> m_routines = new Dictionary<KeyValuePair<object, string>, IEnumerator>();

	public static CoroutineManager Instance
	{
		get { return Singleton<CoroutineManager>.Instance; }
	}

	public void start_coroutine(object owner, string name, IEnumerator routine)
	{
		KeyValuePair<object, string> key = new KeyValuePair<object, string>(owner, name);
		m_routines[key] = routine;
		StartCoroutine(run(key, routine));
	}

	public void stop_coroutine(object owner, string name)
	{
		m_routines.Remove(new KeyValuePair<object, string>(owner, name));
	}

	private IEnumerator run(KeyValuePair<object, string> key, IEnumerator routine)
	{
		IEnumerator current;
		while (m_routines.TryGetValue(key, out current) && current == routine && routine.MoveNext())
		{
			yield return routine.Current;
		}

		if (m_routines.TryGetValue(key, out current) && current == routine)
		{
			m_routines.Remove(key);
		}
	}
}
