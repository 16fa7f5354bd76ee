/*
 * Tracks internet reachability by pinging m_address at start, again every
 * m_continous_test_interval_seconds, and whenever the app resumes from pause. The result is kept
 * in static state. Listeners added through OnConnectedEvent or add_connected_event are called only
 * when the state changes: false on loss, true on recovery.
 */
using System.Collections;
using UnityEngine;
using System;

public class NetworkStateManager : MonoBehaviour
{
	private static NetworkStateManager s_instance;
	/// <summary>
	/// Static and false at launch, so the first successful test notifies listeners with true.
	/// </summary>
	private static bool s_is_connected = false;
	private static System.Action<bool> s_connected_event;

	[SerializeField]
	private float m_timeout_seconds 		= 1f;
	
	[SerializeField]
	private string m_address = "8.8.8.8";

	[SerializeField]
	private float m_continous_test_interval_seconds = 600;

	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("more than one NetworkStateManager in scene");
		}
	}

	public static NetworkStateManager get_instance()
	{
		return s_instance;
	}

	public void Start()
	{
		StartCoroutine(continuous_connection_test_coroutine());
	}

	public bool is_connected()
	{
		return s_is_connected;
	}

	public static bool isConnected
	{
		get { return s_is_connected; }
	}

	public static event Action<bool> OnConnectedEvent
	{
		add { s_connected_event += value; }
		remove { s_connected_event -= value; }
	}

	public void start_connection_test()
	{
		// When the platform reports no reachability, the ping is skipped and the loss is reported
		// at once.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (s_connected_event != null && s_is_connected)
			{
				s_connected_event(false);
			}

			s_is_connected = false;
			return;
		}

		StartCoroutine(connection_test_coroutine());
	}

	/// <summary>
	/// The timeout is counted by adding frame times between end-of-frame waits. A ping not done
	/// within m_timeout_seconds marks the state down; completion within that time marks it up.
	/// </summary>
	public IEnumerator connection_test_coroutine()
	{
		float timer = 0f;
		Ping ping = new Ping(m_address);

		while (ping.isDone == false)
		{
			timer += Time.deltaTime;
			if (timer > m_timeout_seconds)
			{
				if (s_connected_event != null && s_is_connected)
				{
					s_connected_event(false);
				}

				s_is_connected = false;
				yield break;
			}

			yield return new WaitForEndOfFrame();
		}

		if (s_connected_event != null && !s_is_connected)
		{
			s_connected_event(true);
		}

		s_is_connected = true;
	}

	public void add_connected_event(Action<bool> connected_event)
	{
		s_connected_event += connected_event;
	}

	public void remove_connected_event(Action<bool> connected_event)
	{
		s_connected_event -= connected_event;
	}

	public IEnumerator continuous_connection_test_coroutine()
	{
		while (true)
		{
			start_connection_test();
			yield return new WaitForSeconds(m_continous_test_interval_seconds);
		}
	}

	public void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			start_connection_test();
		}
	}
}
