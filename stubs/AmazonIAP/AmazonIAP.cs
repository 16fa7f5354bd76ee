// Stand-in for the Amazon in-app purchasing Unity plug-in (AmazonIAP, AmazonIAPManager,
// AmazonReceipt): the SDK is available but nothing is paid, so every purchase fails.
using System;
using UnityEngine;

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items)
	{
		Debug.Log("[AmazonIAP] initiateItemDataRequest " + string.Join(",", items));
		SdkCallbacks.later(() => AmazonIAPManager.raise_sdk_available(true));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Debug.Log("[AmazonIAP] initiatePurchaseRequest " + sku + ": failed, not paid");
		SdkCallbacks.later(AmazonIAPManager.raise_purchase_failed);
	}
}

public static class AmazonIAPManager
{
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseFailedEvent;
	public static event Action<bool> onSdkAvailableEvent;

	internal static void raise_sdk_available(bool available) { onSdkAvailableEvent?.Invoke(available); }
	internal static void raise_purchase_failed() { purchaseFailedEvent?.Invoke(); }
}

public class AmazonReceipt
{
	public string sku;
}
