using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Sets up Tapjoy for the Amazon or Google build and turns earned tap points into consumables.
/// </summary>
public class Tapjoy : MonoBehaviour
{
	#region receive messages

	public void init()
	{
		TapjoyAndroidManager.getUpdatePointsEvent += convert_points_to_balls;

		// init tapjoy
		if ( Platforms.isAmazon() )
			TapjoyAndroid.init( "TAPJOY_AMAZON_APP_ID", "TAPJOY_AMAZON_SECRET_KEY", true);
		else
			TapjoyAndroid.init( "TAPJOY_GOOGLE_APP_ID", "TAPJOY_GOOGLE_SECRET_KEY", true);


		// start checking tap points
		StartCoroutine( check_tap_points_coroutine() );
	}


	public void show_featured_app()
	{
		TapjoyAndroid.showFeaturedApp();
	}


	public void show_offers()
	{
		TapjoyAndroid.showOffers();
	}


	public void complete_action( string action )
	{
		TapjoyAndroid.actionComplete( action );
	}


	// query for tap points. Results arrive through the update points event
	public void update_tap_points()
	{
		TapjoyAndroid.getTapPoints();
	}


	// call to tell Tapjoy the user has spent points on something
	void spend_tap_points( int points )
	{
		TapjoyAndroid.spendTapPoints( points );
	}


	/// <summary>
	/// Each point becomes one consumable. The same amount is then spent on Tapjoy, so the balance
	/// goes back to zero and is not granted again by the next query. Zero or negative balances do
	/// nothing, and with no player the points stay for a later query.
	/// </summary>
	void convert_points_to_balls( int points )
	{
		if( points <= 0)
			return;

		// Award Player
		Player player = Player.get_instance();
		if( player != null)
		{
			player.increment_current_consumable( points, false, true );
			MetricsManager.log_event( "Monetize::CompleteTapJoyOffer" );
			MetricsManager.log_aggregate_event( "PaplinkoBall::Gain10", "Type", 10, "Tapjoy", points );

			// Spend tap points to free player up for future offers
			spend_tap_points( points );
		}
	}


	public void OnApplicationPause( bool paused )
	{
		// Queries again on resume, so points earned while the app was in the background are picked
		// up.
		if( !paused )
			update_tap_points();
	}

	#endregion


	#region Monobehaviour

	/// <summary>
	/// Queries once and then waits 60 seconds before finishing.
	/// </summary>
	IEnumerator check_tap_points_coroutine()
	{
		update_tap_points();
		yield return new WaitForSeconds( 60 );
	}

	#endregion
}
