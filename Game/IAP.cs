/*
 * Wraps the Android in-app billing plugin. init attaches this component's logging handlers to the
 * plugin's events and starts billing. The billing-supported callback sets the flag that
 * purchase_product checks. Other components attach their own purchase handlers straight to the
 * plugin events.
 */
using UnityEngine;
using System;

// manages in-app billing
// https://github.com/prime31/Prime31-Unity3d-IAP/wiki/Android
public class IAP : MonoBehaviour
{
	// store
	[SerializeField]
	private string[] m_store_kit_product_ids = null;
	
	// state
	private bool m_is_billing_supported = false;
	
	// events
	private Action<string> m_purchase_succeded_store_kit_event = null;
	
	//
	public void init()
	{
		IABAndroidManager.billingSupportedEvent += billing_supported;
		IABAndroidManager.purchaseSucceededEvent += purchase_succeeded;
		IABAndroidManager.purchaseCancelledEvent += purchase_cancelled;
		IABAndroidManager.purchaseFailedEvent += purchase_failed;
		// Handlers are attached first so they are in place when the plugin reports billing
		// support.
		IABAndroid.init("YOUR_ANDROID_BILLING_PUBLIC_KEY");
	}
	
	private void billing_supported(bool isSupported)
	{
		if (isSupported)
		{
			// Only ever set true; an unsupported report leaves it false, so every purchase_product
			// call returns early.
			m_is_billing_supported = true;
		}
		else
		{
			Debug.Log("billing is not supported on this device");
		}
	}
	
	public void purchase_product(string product_id)
	{
		if (!m_is_billing_supported)
		{
			Debug.Log("billing has not been initialised or is not supported on this device");
			return;
		}
		
		IABAndroid.purchaseProduct(product_id);
	}
	
	public void add_purchase_succeeded_event(Action<string> succeeded_event)
	{
		// Subscribers go straight onto the plugin event and run alongside purchase_succeeded; the
		// same delegate instance is needed to remove them.
		IABAndroidManager.purchaseSucceededEvent += succeeded_event;
	}

	public void remove_purchase_succeeded_event(Action<string> succeeded_event)
	{
		IABAndroidManager.purchaseSucceededEvent -= succeeded_event;
	}
	
	public void add_purchase_cancelled_event(Action<string> cancelled_event)
	{
		IABAndroidManager.purchaseCancelledEvent += cancelled_event;
	}
	
	public void remove_purchase_cancelled_event(Action<string> cancelled_event)
	{
		IABAndroidManager.purchaseCancelledEvent -= cancelled_event;
	}	
	
	public void add_purchase_failed_event(Action<string> failed_event)
	{
		IABAndroidManager.purchaseFailedEvent += failed_event;
	}
	
	public void remove_purchase_failed_event(Action<string> failed_event)
	{
		IABAndroidManager.purchaseFailedEvent -= failed_event;
	}			
	
	private void purchase_succeeded(string product_id)
	{
		Debug.Log("purchase succeeded: " + product_id);
	}
	
	private void purchase_cancelled(string error)
	{
		Debug.Log("purchase cancelled:" + error);
	}
	
	private void purchase_failed(string error)
	{
		Debug.Log("purchase_failed: " + error);
	}
	
	public void OnApplicationQuit()
	{
		// Stops the plugin's billing service as the app quits.
		IABAndroid.stopBillingService();
	}
}
