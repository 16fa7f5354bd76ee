// Stand-in for the Leanplum Unity SDK (namespace LeanplumSDK): there is no Leanplum server, so Start
// reports Started(false) on a later frame and every variable keeps its default; calls are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#pragma warning disable CS0067 // events that the absent service never raises

namespace LeanplumSDK
{
	public static class Leanplum
	{
		public static event Action<bool> Started;
		public static event Action VariablesChanged;
		public static event Action VariablesChangedAndNoDownloadsPending;

		public static void SetAppVersion(string version)
		{
			Debug.Log("[Leanplum] SetAppVersion " + version);
		}

		public static void SetDeviceId(string deviceId)
		{
			Debug.Log("[Leanplum] SetDeviceId " + deviceId);
		}

		public static void SetAppIdForDevelopmentMode(string appId, string accessKey)
		{
			Debug.Log("[Leanplum] SetAppIdForDevelopmentMode " + appId);
		}

		public static void SetAppIdForProductionMode(string appId, string accessKey)
		{
			Debug.Log("[Leanplum] SetAppIdForProductionMode " + appId);
		}

		/// <summary>
		/// An empty body in this stub: both timeouts are ignored, whereas the Leanplum SDK uses
		/// them for its server requests and its file downloads.
		/// </summary>
		public static void SetNetworkTimeout(int seconds, int downloadSeconds)
		{
		}

		public static void Start(Dictionary<string, object> attributes)
		{
			Start(null, attributes);
		}

		public static void Start(string userId, Dictionary<string, object> attributes)
		{
			Debug.Log("[Leanplum] Start " + (userId == null ? "" : userId + " ") + text(attributes) + ": no server, variables keep their defaults");
			SdkCallbacks.later(() => Started?.Invoke(false));
		}

		public static void SetUserId(string userId)
		{
			Debug.Log("[Leanplum] SetUserId " + userId);
		}

		public static void SetUserAttributes(Dictionary<string, object> attributes)
		{
			Debug.Log("[Leanplum] SetUserAttributes " + text(attributes));
		}

		/// <summary>
		/// Empty in this stub; the Leanplum SDK fetches the latest variable values from its server
		/// and raises the change events when they are applied.
		/// </summary>
		public static void ForceContentUpdate()
		{
		}

		public static void AdvanceTo(string state)
		{
			AdvanceTo(state, null, null);
		}

		public static void AdvanceTo(string state, string info)
		{
			AdvanceTo(state, info, null);
		}

		public static void AdvanceTo(string state, Dictionary<string, object> parameters)
		{
			AdvanceTo(state, null, parameters);
		}

		public static void AdvanceTo(string state, string info, Dictionary<string, object> parameters)
		{
			Debug.Log("[Leanplum] AdvanceTo " + state + (info == null ? "" : " " + info) + (parameters == null ? "" : " " + text(parameters)));
		}

		public static void PauseState()
		{
			Debug.Log("[Leanplum] PauseState");
		}

		public static void ResumeState()
		{
			Debug.Log("[Leanplum] ResumeState");
		}

		private static string text(Dictionary<string, object> values)
		{
			return values == null ? "{}" : "{" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}

	public abstract class LeanplumSDKObject
	{
	}

	public class LeanplumNative : LeanplumSDKObject
	{
	}

	public class LeanplumAndroid : LeanplumSDKObject
	{
	}

	public static class LeanplumFactory
	{
		public static LeanplumSDKObject SDK { get; set; }
	}

	public class SocketUtils
	{
	}

	public static class SocketUtilsFactory
	{
		public static SocketUtils Utils { get; set; }
	}

	public class Var
	{
		/// <summary>
		/// Registers nothing, unlike Leanplum, which declares the variable to its SDK so the server
		/// can set its value; here the default is only held.
		/// </summary>
		public static Var<U> Define<U>(string name, U defaultValue)
		{
			return new Var<U>(defaultValue);
		}
	}

	// A variable keeps its default: with no server nothing ever changes it.
	public class Var<T> : Var
	{
		public event Action ValueChanged;

		public T Value { get; private set; }

		internal Var(T defaultValue)
		{
			Value = defaultValue;
		}
	}
}
