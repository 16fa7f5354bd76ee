// The project's own SessionManager, absent from the first commit, written from its callers: tells listeners when the app is paused, resumed or quit.
using System;
using UnityEngine;

/// <summary>
/// The first listener makes the SessionManager object that receives Unity's pause and quit
/// messages. A resume after SESSION_TIMEOUT_SECONDS or more away starts a new session; only a
/// resume can start one, so pause listeners always hear false.
/// </summary>
public class SessionManager : MonoBehaviour
{
	private const double SESSION_TIMEOUT_SECONDS = 30.0;

	private static Action<bool> s_pause_event;
	private static Action<bool> s_resume_event;
	private static Action s_quit_event;

	private DateTime m_pause_time = DateTime.MinValue;

	public static event Action<bool> OnApplicationPauseEvent
	{
		add
		{
			Singleton<SessionManager>.instantiate();
			s_pause_event += value;
		}
		remove { s_pause_event -= value; }
	}

	public static event Action<bool> OnApplicationResumeEvent
	{
		add
		{
			Singleton<SessionManager>.instantiate();
			s_resume_event += value;
		}
		remove { s_resume_event -= value; }
	}

	public static event Action OnApplicationQuitEvent
	{
		add
		{
			Singleton<SessionManager>.instantiate();
			s_quit_event += value;
		}
		remove { s_quit_event -= value; }
	}

	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			m_pause_time = DateTime.Now;
			if (s_pause_event != null)
			{
				s_pause_event(false);
			}
		}
		else
		{
			bool new_session = (DateTime.Now - m_pause_time).TotalSeconds >= SESSION_TIMEOUT_SECONDS;
			if (s_resume_event != null)
			{
				s_resume_event(new_session);
			}
		}
	}

	public void OnApplicationQuit()
	{
		if (s_quit_event != null)
		{
			s_quit_event();
		}
	}
}
