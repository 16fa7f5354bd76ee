// Stand-in for the Prime31 Facebook plug-ins (FacebookAndroid, FacebookManager, Facebook): there is
// no sign-in here, so the session stays invalid, login fails (its event never fires) and graph
// requests answer "not signed in".
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
#pragma warning disable CS0067 // events that the absent service never raises

public static class FacebookAndroid
{
	public static void init(string appId)
	{
		Debug.Log("[Facebook] init");
	}

	public static void extendAccessToken()
	{
		Debug.Log("[Facebook] extendAccessToken: not signed in");
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void loginWithRequestedPermissions(string[] permissions)
	{
		Debug.Log("[Facebook] login (" + string.Join(",", permissions) + "): failed, no sign-in here");
	}

	public static void logout()
	{
		Debug.Log("[Facebook] logout");
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		Debug.Log("[Facebook] showDialog " + dialogType + ": not signed in");
	}

	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
	{
		Debug.Log("[Facebook] graphRequest " + httpMethod + " " + graphPath + ": not signed in");
	}
}

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action loggedOutEvent;
}

public class Facebook
{
	public static Facebook instance { get; } = new Facebook();

	public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
	{
		graphRequest(path, verb, null, completionHandler);
	}

	public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		Debug.Log("[Facebook] graphRequest " + verb + " " + path + ": not signed in");
		SdkCallbacks.later(() => completionHandler?.Invoke("not signed in", null));
	}
}
