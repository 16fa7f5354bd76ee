/*
 * Puts Amazon or Google Play in-app purchasing behind four static events. init subscribes the
 * platform callbacks, which forward into those events. purchase_product does nothing until an
 * availability callback sets m_purchasing_enabled. Each successful purchase also adds the
 * product's configured price to a saved running total and logs a metrics event with the spend
 * range. The singleton is registered in Awake, so get_instance returns null before any Awake has
 * run.
 */
using UnityEngine;
using System;

public class PurchaseManager : MonoBehaviour
{

#region events

	/// <summary>
	/// The events are static, so subscribers attach to the class rather than to an instance. The
	/// success event carries the purchased product id.
	/// </summary>
	public static event Action<string> purchase_successful_event;
	public static event Action purchase_failed_event;
	public static event Action purchase_cancelled_event;
	public static event Action<bool> purchase_enabled_event;

#endregion

#region members

	/// <summary>
	/// Only the first PurchaseManager to run Awake is stored. Later ones log an error and are not
	/// stored.
	/// </summary>
	private static PurchaseManager s_instance = null;

	[SerializeField] private string[] m_store_kit_product_ids = null;

	/// <summary>
	/// Starts false and is set only by a platform availability callback. purchase_product checks it
	/// first.
	/// </summary>
	private bool m_purchasing_enabled = false;

#endregion

#region publicfacing

	public static PurchaseManager get_instance()
	{
		return s_instance;
	}


	/// <summary>
	/// Platforms.isAmazon picks the store, and every other build takes the Google Play branch.
	/// </summary>
	public void init()
	{
		Debug.Log("Attempting to init purchase manager");

		// set up amazon billing
		if( Platforms.isAmazon() )
		{
			AmazonIAPManager.purchaseSuccessfulEvent += amazon_purchase_successful_event;
			AmazonIAPManager.purchaseFailedEvent += amazon_purchase_failed_event;
			AmazonIAPManager.onSdkAvailableEvent += amazon_purchase_enabled_event;

			// Amazon item data is requested only when both the UI manager and its shop screen
			// exist at init time.
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			if (game_ui_manager)
			{
				var shop_screen = game_ui_manager.get_shop_screen();
				if (shop_screen)
				{
					AmazonIAP.initiateItemDataRequest( shop_screen.get_iap_item_skus().ToArray() );
				}
			}
		}
		else // google play
		{
			IABAndroidManager.billingSupportedEvent += google_play_purchase_enabled_event;
			IABAndroidManager.purchaseSucceededEvent += google_play_purchase_successful_event;
			IABAndroidManager.purchaseFailedEvent += google_play_purchase_failed_event;
			IABAndroidManager.purchaseCancelledEvent += google_play_purchase_cancelled_event;

			// pass in the base64 encoded string from your Android developer section on Google Play here.
			IABAndroid.init( "GOOGLE_PLAY_LICENSE_KEY" );
		}

		// Add in logging functions
		purchase_successful_event += log_total_spent;

		// Multicast delegates run in subscription order, so log_total_spent runs before the
		// "Purchase Succeeded" log line. Handlers added before init run before both.
		init_logging_functions();

		Debug.Log("Purchase Manager initialized");
	}


	#endregion


	#region Monobehaviour

	public void Awake()
	{
		if( !s_instance )
			s_instance = this;
		else
			Debug.LogError( "More than one PurchaseManager in scene" );
	}

	#endregion


#region billing

	/// <summary>
	/// Returns nothing useful. The outcome arrives later through the static events.
	/// </summary>
	public void purchase_product( string product_id )
	{
		if( !m_purchasing_enabled )
		{
			Debug.Log( "billing has not been initialized or is not supported on this device" );
			return;
		}
		
		if( Platforms.isAmazon() )
		{
			AmazonIAP.initiatePurchaseRequest( product_id );
		}
		else
		{
			IABAndroid.purchaseProduct( product_id );
		}
	}

	private void init_logging_functions()
	{
		purchase_successful_event += (string sku) =>
		{
			UnityEngine.Debug.Log( "Purchase Succeeded:" + sku );
		};

		purchase_failed_event += () =>
		{
			UnityEngine.Debug.Log( "Purchase Failed" );
		} ;

		purchase_cancelled_event += () =>
		{
			UnityEngine.Debug.Log( "Purchase Cancelled" );
		};

		purchase_enabled_event += (bool enabled) =>
		{
			UnityEngine.Debug.Log( "Purchase Enabled: " + (enabled ? "true" : "false") );
		};
	}

	/// <summary>
	/// Inspector-configured pairs that give a price for each product id, used only for spend
	/// tracking.
	/// </summary>
	[Serializable] private class ProductPricePair
	{
		public string product_id;
		public float price;
	}

	//Used to log total ammount spent in the game.
	[SerializeField] private ProductPricePair[] m_product_prices;
	/// <summary>
	/// Scans the pairs for an exact id match and adds that price to the saved total, which starts
	/// at 0 when unsaved. For example, 4.00 plus 2.99 gives 6.99, which logs "[5-10)". A total of
	/// exactly 5 also falls in "[5-10)".
	/// </summary>
	private void log_total_spent( string sku )
	{
		foreach( ProductPricePair pair in m_product_prices )
			if( pair.product_id.Equals( sku ) )
			{
				float total_spent = SaveSystem.GetFloat( "PurchaseManager::total_spent", 0.0f );
				total_spent += pair.price;
				SaveSystem.SetFloat( "PurchaseManager::total_spent", total_spent );
				
				//Log spent range
				if( total_spent < 5 )
					MetricsManager.log_event_with_parameters( "Monetize::IAPCompleted", "Item", sku,
					                                         "TotalSpentRange", "[1-5)" );
				else if( total_spent < 10 )
					MetricsManager.log_event_with_parameters( "Monetize::IAPCompleted", "Item", sku,
					                                         "TotalSpentRange", "[5-10)" );
				else if( total_spent < 25 )
					MetricsManager.log_event_with_parameters( "Monetize::IAPCompleted", "Item", sku,
					                                         "TotalSpentRange", "[10-25)" );
				else if( total_spent < 50 )
					MetricsManager.log_event_with_parameters( "Monetize::IAPCompleted", "Item", sku,
					                                         "TotalSpentRange", "[25-50)" );
				else if( total_spent < 100 )
					MetricsManager.log_event_with_parameters( "Monetize::IAPCompleted", "Item", sku,
					                                         "TotalSpentRange", "[50-100)" );
				else
					MetricsManager.log_event_with_parameters( "Monetize::IAPCompleted", "Item", sku,
					                                         "TotalSpentRange", "[>100]" );
				// Returning here means only the first matching pair counts. An unmatched id is
				// only logged, and the total stays unchanged.
				return;
			}
		
		Debug.Log( "m_product_prices does not contain price for id " + sku );
	}
#endregion



	#region unified event receivers

	/// <summary>
	/// Only the receipt's sku reaches subscribers.
	/// </summary>
	void amazon_purchase_successful_event( AmazonReceipt obj )
	{
		if( purchase_successful_event != null )
			purchase_successful_event.Invoke( obj.sku );
	}

	void amazon_purchase_failed_event()
	{
		if( purchase_failed_event != null )
			purchase_failed_event.Invoke();
	}

	/// <summary>
	/// Unlike the Google Play path, this also raises purchase_enabled_event.
	/// </summary>
	void amazon_purchase_enabled_event( bool available )
	{
		m_purchasing_enabled = available;
		if( purchase_enabled_event != null )
			purchase_enabled_event.Invoke( available );
	}





	void google_play_purchase_successful_event( string product_id )
	{
		if( purchase_successful_event != null )
			purchase_successful_event.Invoke( product_id );
	}

	/// <summary>
	/// The error text is dropped, and subscribers get no details.
	/// </summary>
	void google_play_purchase_failed_event( string error )
	{
		if( purchase_failed_event != null )
			purchase_failed_event.Invoke();
	}

	/// <summary>
	/// When billing is supported, restoreTransactions is requested at once.
	/// </summary>
	void google_play_purchase_enabled_event( bool available )
	{
		m_purchasing_enabled = available;
		if( m_purchasing_enabled )
			IABAndroid.restoreTransactions();
	}

	void google_play_purchase_cancelled_event(string product_id)
	{
		if( purchase_failed_event != null )
		{
			purchase_cancelled_event.Invoke();
		}
	}

		
	#endregion
}
