/*
 * Thin static wrapper over FlurryAndroid analytics: init starts a session with a key chosen by
 * store platform, tags it with the device's unique identifier, then turns on Flurry logging in
 * MetricsManager. The remaining methods forward plain, timed and parameterized events unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flurry : MonoBehaviour
{
	public static void init()
	{
		if (Platforms.isAmazon())
		{
			FlurryAndroid.onStartSession("FLURRY_API_KEY_AMAZON");
		}
		else
		{
			FlurryAndroid.onStartSession("FLURRY_API_KEY_GOOGLE");
		}
		FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);

		MetricsManager.enable_flurry_logging();
	}

	public static void log_event(string eventName)
	{
		FlurryAndroid.logEvent(eventName);
	}

	/// <summary>
	/// A timed event stays open until end_timed_event is called with the same name.
	/// </summary>
	public static void log_event(string eventName, bool timed)
	{
		FlurryAndroid.logEvent(eventName, timed);
	}

	public static void end_timed_event(string eventName)
	{
		FlurryAndroid.endTimedEvent(eventName);
	}

	public static void log_event(string eventName, Dictionary<string, string> parameters)
	{
		FlurryAndroid.logEvent(eventName, parameters);
	}

	public static void log_event(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}

	public static void on_end_session()
	{
		FlurryAndroid.onEndSession();
	}
}
