// Stand-in for the Prime31 Facebook plug-ins (FacebookAndroid, FacebookManager, Facebook): a plain
// sign-in that always succeeds. The session is a file in the data folder, so a later start finds it
// valid until logout. Graph requests answer from the player and friends that GAME_FACEBOOK_FRIENDS
// lists; dialogs and DELETE requests are logged with their parameters (a deleted request is gone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;

public static class FacebookAndroid
{
	private static string session_file { get { return Path.Combine(Application.persistentDataPath, "FacebookSession.txt"); } }

	public static void init(string appId)
	{
		FacebookGraph.s_app_id = appId;
		Debug.Log("[Facebook] init");
	}

	public static void extendAccessToken()
	{
		Debug.Log("[Facebook] extendAccessToken");
	}

	public static bool isSessionValid()
	{
		return File.Exists(session_file);
	}

	// Signs in on a later frame, as the plug-in answers once its dialog closes.
	public static void loginWithRequestedPermissions(string[] permissions)
	{
		Debug.Log("[Facebook] login (" + string.Join(",", permissions) + ")");
		SdkCallbacks.later(() =>
		{
			File.WriteAllText(session_file, "");
			FacebookManager.login_succeeded();
		});
	}

	public static void logout()
	{
		Debug.Log("[Facebook] logout");
		File.Delete(session_file);
		SdkCallbacks.later(FacebookManager.logged_out);
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		Debug.Log("[Facebook] showDialog " + dialogType + " " + FacebookGraph.format(options));
	}

	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
	{
		Debug.Log("[Facebook] graphRequest " + httpMethod + " " + graphPath + " " + FacebookGraph.format(parameters));
		if (httpMethod == "DELETE")
			File.AppendAllText(FacebookGraph.deleted_file, graphPath + "\n");
	}
}

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action loggedOutEvent;

	internal static void login_succeeded()
	{
		loginSucceededEvent?.Invoke();
	}

	internal static void logged_out()
	{
		loggedOutEvent?.Invoke();
	}
}

public class Facebook
{
	public static Facebook instance { get; } = new Facebook();

	public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
	{
		graphRequest(path, verb, null, completionHandler);
	}

	// Answers on a later frame: a Hashtable, or an error.
	public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		Debug.Log("[Facebook] graphRequest " + verb + " " + path + " " + FacebookGraph.format(parameters));
		string error = null;
		Hashtable result = FacebookAndroid.isSessionValid() ? FacebookGraph.answer(path, parameters, ref error) : null;
		if (result == null && error == null)
			error = "not signed in";
		SdkCallbacks.later(() => completionHandler?.Invoke(error, result));
	}
}

// The stand-in's graph: GAME_FACEBOOK_FRIENDS is a comma-separated list whose first entry is the
// player and the others their friends. An entry is a name, then `=SCORE` if they play (the score may
// be left out), then `+` if they have sent the player a request. Ids are the places in the list,
// from 1 (the player).
internal static class FacebookGraph
{
	internal static string s_app_id;
	// The requests deleted, kept in the data folder as the service keeps them.
	internal static string deleted_file { get { return Path.Combine(Application.persistentDataPath, "FacebookDeletedRequests.txt"); } }
	private static List<Person> s_people;

	private class Person
	{
		public string id, name, score;
		public bool plays, request;
	}

	internal static string format<T>(Dictionary<string, T> parameters)
	{
		return parameters == null ? "{}" : "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
	}

	private static List<Person> people()
	{
		if (s_people != null)
			return s_people;
		s_people = new List<Person>();
		foreach (string item in (Environment.GetEnvironmentVariable("GAME_FACEBOOK_FRIENDS") ?? "").Split(','))
		{
			string entry = item.Trim();
			if (entry.Length == 0)
				continue;
			Person p = new Person { id = (s_people.Count + 1).ToString(), request = entry.EndsWith("+") };
			entry = entry.TrimEnd('+');
			int eq = entry.IndexOf('=');
			p.name = (eq < 0 ? entry : entry.Substring(0, eq)).Trim();
			p.plays = eq >= 0 || s_people.Count == 0;
			int score;
			if (eq >= 0 && int.TryParse(entry.Substring(eq + 1).Trim(), out score))
				p.score = score.ToString();
			else if (eq >= 0 && entry.Substring(eq + 1).Trim().Length > 0)
				Debug.LogWarning("[Facebook] GAME_FACEBOOK_FRIENDS: no score in \"" + entry + "\"");
			s_people.Add(p);
		}
		return s_people;
	}

	private static Hashtable user(Person p)
	{
		return new Hashtable { { "id", p.id }, { "name", p.name } };
	}

	private static Hashtable data(IEnumerable<Hashtable> rows)
	{
		return new Hashtable { { "data", new ArrayList(rows.ToArray()) } };
	}

	// `/me`, `/me/friends` (the fields asked for, else the names), `/me/apprequests` (those not yet
	// deleted), `/<app id>/scores` (of those who play and have one).
	internal static Hashtable answer(string path, Dictionary<string, object> parameters, ref string error)
	{
		List<Person> all = people();
		IEnumerable<Person> friends = all.Skip(1);
		if (path == "/me" && all.Count > 0)
			return user(all[0]);
		if (path == "/me")
			error = "no player given (GAME_FACEBOOK_FRIENDS)";
		else if (path == "/me/friends")
		{
			string fields = parameters != null && parameters.ContainsKey("fields") ? parameters["fields"].ToString() : "name";
			return data(friends.Select(p =>
			{
				Hashtable row = new Hashtable { { "id", p.id } };
				if (fields.Contains("name"))
					row["name"] = p.name;
				if (fields.Contains("installed") && p.plays)
					row["installed"] = true;
				return row;
			}));
		}
		else if (path == "/me/apprequests")
		{
			string[] deleted = File.Exists(deleted_file) ? File.ReadAllLines(deleted_file) : new string[0];
			return data(friends.Where(p => p.request && !deleted.Contains("request" + p.id)).Select(p => new Hashtable { { "id", "request" + p.id }, { "from", user(p) } }));
		}
		else if (path == "/" + s_app_id + "/scores")
			return data(all.Where(p => p.plays && p.score != null).Select(p => new Hashtable { { "score", p.score }, { "user", user(p) } }));
		else
			error = "no such graph path: " + path;
		return null;
	}
}
