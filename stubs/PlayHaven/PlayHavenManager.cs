// Stand-in for the PlayHaven Unity SDK (PlayHavenManager, namespace PlayHaven): there is no content,
// so every content request reports OnErrorContentRequest on a later frame.
using System;
using System.Collections;
using UnityEngine;
#pragma warning disable CS0067 // events that the absent service never raises

namespace PlayHaven
{
	public class Error
	{
	}

	public enum DismissType
	{
	}
}

public class PlayHavenManager : MonoBehaviour
{
	public static PlayHavenManager instance { get; private set; }

	public event Action<int> OnDidDisplayContent;
	public event Action<int, PlayHaven.Error> OnErrorContentRequest;
	public event Action<int, PlayHaven.DismissType> OnDismissContent;

	private int m_last_request_id;

	private void Awake()
	{
		instance = this;
	}

	public int ContentRequest(string placement)
	{
		int request_id = ++m_last_request_id;
		Debug.Log("[PlayHaven] ContentRequest " + placement + ": no content");
		StartCoroutine(report_no_content(request_id));
		return request_id;
	}

	private IEnumerator report_no_content(int request_id)
	{
		yield return null;
		OnErrorContentRequest?.Invoke(request_id, new PlayHaven.Error());
	}
}
