// Stand-in for the Prime31 Flurry analytics plug-in (FlurryAndroid): each call is printed as a
// console line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey)
	{
		Debug.Log("[Flurry] onStartSession " + apiKey);
	}

	public static void onEndSession()
	{
		Debug.Log("[Flurry] onEndSession");
	}

	public static void setUserID(string userId)
	{
		Debug.Log("[Flurry] setUserID " + userId);
	}

	public static void logEvent(string eventName)
	{
		Debug.Log("[Flurry] logEvent " + eventName);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log("[Flurry] logEvent " + eventName + (isTimed ? " (timed)" : ""));
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		logEvent(eventName, parameters, false);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		string text = parameters == null ? "{}" : "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		Debug.Log("[Flurry] logEvent " + eventName + " " + text + (isTimed ? " (timed)" : ""));
	}

	/// <summary>
	/// Only logs the name: nothing here pairs it with a timed logEvent, whereas Flurry ends that
	/// event and records how long it lasted.
	/// </summary>
	public static void endTimedEvent(string eventName)
	{
		Debug.Log("[Flurry] endTimedEvent " + eventName);
	}
}
