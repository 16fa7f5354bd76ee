// Stand-in for the Amazon in-app purchasing Unity plug-in (AmazonIAP, AmazonIAPManager,
// AmazonReceipt): the SDK is available but nothing is paid, so every purchase fails, unless a
// test's own call approved it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
	private static readonly List<string> s_approved = new List<string>();

	public static void initiateItemDataRequest(string[] items)
	{
		Debug.Log("[AmazonIAP] initiateItemDataRequest " + string.Join(",", items));
		SdkCallbacks.later(() => AmazonIAPManager.raise_sdk_available(true));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		if (s_approved.Remove(sku))
		{
			Debug.Log("[AmazonIAP] initiatePurchaseRequest " + sku + ": succeeded (approved by a test)");
			AmazonReceipt receipt = new AmazonReceipt();
			receipt.sku = sku;
			SdkCallbacks.later(() => AmazonIAPManager.raise_purchase_successful(receipt));
			return;
		}
		Debug.Log("[AmazonIAP] initiatePurchaseRequest " + sku + ": failed, not paid");
		SdkCallbacks.later(AmazonIAPManager.raise_purchase_failed);
	}

	// Test-only: the next purchase of this sku succeeds. Nothing in the program or host calls it.
	public static void TestApprovePurchases(string sku)
	{
		s_approved.Add(sku);
	}
}

public static class AmazonIAPManager
{
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseFailedEvent;
	public static event Action<bool> onSdkAvailableEvent;

	internal static void raise_sdk_available(bool available) { onSdkAvailableEvent?.Invoke(available); }
	internal static void raise_purchase_successful(AmazonReceipt receipt) { purchaseSuccessfulEvent?.Invoke(receipt); }
	internal static void raise_purchase_failed() { purchaseFailedEvent?.Invoke(); }
}

public class AmazonReceipt
{
	public string sku;
}
