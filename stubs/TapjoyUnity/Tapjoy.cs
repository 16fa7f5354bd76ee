// Stand-in for the Tapjoy SDK 11+ Unity plug-in (namespace TapjoyUnity: Tapjoy, TJPlacement,
// TJActionRequest): there is no Tapjoy server, so connecting fails, the balance is 0 and placement
// requests have no fill.
using System;
using UnityEngine;
#pragma warning disable CS0067 // events that the absent service never raises

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnEarnedCurrency;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;

		public static bool IsConnected
		{
			// Always false here; the real plug-in reports whether it has connected to the Tapjoy
			// service.
			get { return false; }
		}

		public static void Connect()
		{
			Debug.Log("[Tapjoy] Connect: failed, no server");
			// Fails a frame later on every call; the real SDK raises OnConnectSuccess once it
			// reaches the server.
			SdkCallbacks.later(() => OnConnectFailure?.Invoke());
		}

		public static void ActionComplete(string actionID)
		{
			Debug.Log("[Tapjoy] ActionComplete " + actionID);
		}

		public static void SetUserLevel(int userLevel)
		{
		}

		public static void SetDebugEnabled(bool enable)
		{
		}

		public static void GetCurrencyBalance()
		{
			SdkCallbacks.later(() => OnGetCurrencyBalanceResponse?.Invoke("points", 0));
		}

		public static void SpendCurrency(int amount)
		{
			Debug.Log("[Tapjoy] SpendCurrency " + amount + ": failed, balance 0");
			SdkCallbacks.later(() => OnSpendCurrencyResponseFailure?.Invoke("balance 0"));
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

		private readonly string m_name;

		private TJPlacement(string name)
		{
			m_name = name;
		}

		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement(placementName);
		}

		public string GetName()
		{
			return m_name;
		}

		public void RequestContent()
		{
			Debug.Log("[Tapjoy] RequestContent " + m_name + ": no fill");
			SdkCallbacks.later(() => OnRequestFailure?.Invoke(this, "no fill"));
		}

		public bool IsContentReady()
		{
			return false;
		}

		public void ShowContent()
		{
			Debug.Log("[Tapjoy] ShowContent " + m_name + ": no content");
		}
	}

	public class TJActionRequest
	{
	}
}
