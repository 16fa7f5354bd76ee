/*
 * Manages a gameplay banner by switching between a network banner from AdMobAndroid and an
 * optional in-house banner object. init subscribes to the manager's load, failure and click
 * events, initializes the SDK only when the device has connectivity, and starts a coroutine that
 * keeps retrying initialization and banner creation. show picks which banner is visible from the
 * static load flag, and the ad events call show again whenever the banner should be visible, so a
 * load or failure swaps banners automatically. m_banner_hidden records whether the caller wants a
 * banner on screen, separately from whether a network banner exists.
 */
using UnityEngine;
using System;
using System.Collections;

public class AdMob : MonoBehaviour
{
	private bool m_admob_inited = false;
	private bool m_ad_banner_created = false;
	private bool m_banner_hidden = true;
	
	[SerializeField]
	private GameObject m_in_house_banner = null;
	
	[SerializeField]
	private int m_banner_check_time_seconds = 120;

	public void init()
	{
		AdMobAndroidManager.receivedAdEvent += new Action(received_ad_event);
		AdMobAndroidManager.failedToReceiveAdEvent += new Action<string>(failed_to_receive_ad_event);
		AdMobAndroidManager.presentingScreenEvent += new Action(presenting_screen_event);
		
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (Platforms.isAmazon())
			{
				AdMobAndroid.init("ADMOB_PUBLISHER_ID_AMAZON");
			}
			else
			{
				AdMobAndroid.init("ADMOB_PUBLISHER_ID_GOOGLE");
			}

			m_admob_inited = true;
		}
		
		StartCoroutine(check_banner_coroutine());
	}
	
	public void enable()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			AdMobAndroid.createBanner(AdMobAndroidAd.smartBanner, 0, 1);
			m_ad_banner_created = true;
			m_banner_hidden = false;	
		}
	}
	
	public void disable()
	{
		AdMobAndroid.destroyBanner();
		m_ad_banner_created = false;
		m_banner_hidden = true;
	}
	
	public void show()
	{
		// Creates the network banner on first use if the SDK is ready; enable may have done
		// nothing earlier because the device was offline.
		if (!m_ad_banner_created && m_admob_inited)
		{
			enable();
		}
		
		// With no network ad loaded, the network banner is hidden and the in-house banner takes
		// its place, with the internal ad system allowed to draw.
		if (!m_banner_loaded)
		{
			if (m_ad_banner_created)
			{
				AdMobAndroid.hideBanner(true);
			}
			
			if (m_in_house_banner)
			{
				m_in_house_banner.SetActiveRecursively(true);
				InternalAdSystem.set_allow_display(true);
			}
		}
		else
		{
			if (m_ad_banner_created)
			{
				AdMobAndroid.hideBanner(false);
			}
			else
			{
				// enable does nothing while offline, so m_ad_banner_created can still be false
				// after this call.
				enable();
			}
			
			if (m_in_house_banner)
			{
				m_in_house_banner.SetActiveRecursively(false);
				InternalAdSystem.set_allow_display(false);
			}
		}
		
		// Set after the branches so that later ad events know a banner should stay on screen and
		// call show again.
		m_banner_hidden = false;
	}
	
	public void hide()
	{
		if (m_ad_banner_created)
		{
			AdMobAndroid.hideBanner(true);
		}
		
		if (m_in_house_banner)
		{
			m_in_house_banner.SetActiveRecursively(false);
			InternalAdSystem.set_allow_display(false);
		}
		
		m_banner_hidden = true;
	}

	/// <summary>
	/// Static, so the load state is shared by every AdMob instance rather than kept per object.
	/// </summary>
	static bool m_banner_loaded = false;
	public void received_ad_event()
	{
		MetricsManager.log_event("Monetize::GameplayBannerAdDisplayed");
		
		m_banner_loaded = true;
		// While the banner is not meant to be shown, the load is only recorded, and the next show
		// call uses it.
		if (!m_banner_hidden)
		{
			show();
		}
	}

	public void failed_to_receive_ad_event(string error)
	{
		MetricsManager.log_event("Monetize::GameplayBannerAdFailed");
		
		m_banner_loaded = false;

		if (!m_banner_hidden)
		{
			show();
		}
	}

	public void presenting_screen_event()
	{
		MetricsManager.log_event("Monetize::GameplayBannerAdClickthrough");
	}
	
    public IEnumerator check_banner_coroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_banner_check_time_seconds);
            
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (!m_admob_inited)
                {
					if (Platforms.isAmazon())
					{
						AdMobAndroid.init("ADMOB_PUBLISHER_ID_AMAZON");
					}
					else
					{
						AdMobAndroid.init("ADMOB_PUBLISHER_ID_GOOGLE");
					}

                    m_admob_inited = true;
                }

                // Every m_banner_check_time_seconds (120 by default) while online, a visible slot
                // without a loaded ad gets its network banner unhidden or created.
                if (!m_banner_loaded && !m_banner_hidden)
                {           
                    if (m_ad_banner_created)
                    {
                        AdMobAndroid.hideBanner(false);
                    }
                    else
                    {
                        enable();
                    }
                }
            }
            else
            {
                AdMobAndroid.hideBanner(true);
            }
        }
    }		
}
