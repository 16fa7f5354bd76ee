// Stand-in for the Prime31 Google Play billing plug-in (IABAndroid, IABAndroidManager): billing is
// supported but nothing is paid, so every purchase fails, unless a test's own call approved it.
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0067 // events that the absent service never raises

public static class IABAndroid
{
	private static readonly List<string> s_approved = new List<string>();

	public static void init(string publicKey)
	{
		Debug.Log("[IAB] init");
		SdkCallbacks.later(() => IABAndroidManager.raise_billing_supported(true));
	}

	public static void purchaseProduct(string productId)
	{
		if (s_approved.Remove(productId))
		{
			Debug.Log("[IAB] purchaseProduct " + productId + ": succeeded (approved by a test)");
			SdkCallbacks.later(() => IABAndroidManager.raise_purchase_succeeded(productId));
			return;
		}
		Debug.Log("[IAB] purchaseProduct " + productId + ": failed, not paid");
		SdkCallbacks.later(() => IABAndroidManager.raise_purchase_failed("purchase of " + productId + " not paid"));
	}

	public static void restoreTransactions()
	{
		Debug.Log("[IAB] restoreTransactions: nothing owned");
	}

	public static void stopBillingService()
	{
		Debug.Log("[IAB] stopBillingService");
	}

	// Test-only: the next purchase of this product succeeds. Nothing in the program or host calls it.
	public static void TestApprovePurchases(string productId)
	{
		s_approved.Add(productId);
	}
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void raise_billing_supported(bool supported) { billingSupportedEvent?.Invoke(supported); }
	internal static void raise_purchase_succeeded(string productId) { purchaseSucceededEvent?.Invoke(productId); }
	internal static void raise_purchase_failed(string error) { purchaseFailedEvent?.Invoke(error); }
}
