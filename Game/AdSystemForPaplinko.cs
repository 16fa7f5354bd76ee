/*
 * Picks an ad profile from the platform and an ads-disabled flag, requests it from AdSystem, and
 * shows named interstitials. Start requests the profile, hides the banner and caches all four
 * interstitials, so they are ready before any show call. A static flag records whether the
 * out-of-balls interstitial has been shown, and a resume that starts a new session clears it.
 */
using UnityEngine;

public class AdSystemForPaplinko : MonoBehaviour
{
    public const string INTRO_INTERSTITIAL = "intro";
    public const string OUT_OF_BALLS_INTERSTITIAL = "out_of_balls";
    public const string EXIT_INTERSTITIAL = "games_exit";
    public const string DEFAULT_BANNER = "default";
    public const string MORE_GAMES_INTERSTITIAL = "more_games";

    /// <summary>
    /// Set by show_out_of_resource_interstitial and cleared only by on_application_resume with a
    /// new session, so it lasts for one session.
    /// </summary>
    private static bool s_has_shown_out_of_resource_interstitial = false;
    private static bool s_ads_disabled = false;

    void Start()
    {
        refresh_ad_profile();
        AdSystem.hide_banner();
        cache_all_interstitials();
    }

    public static void refresh_ad_profile()
    {
        // Example: Android without Amazon and with ads disabled gives "Paplinko.GooglePlay.NoAds";
        // a platform that is neither Android nor iPhone/iPad keeps just "Paplinko" plus any
        // suffix.
        string profile = "Paplinko";
        if (Platforms.platform == Platform.Android)
        {
            if (Platforms.IsAmazon)
            {
                profile = profile + ".Amazon";
            }
            else
            {
                profile = profile + ".GooglePlay";
            }
        }
        else if (Platforms.platform == Platform.IPHONE || Platforms.platform == Platform.IPAD)
        {
            profile = profile + ".iPhone";
        }

        // The no-ads suffix always goes last, after any store or device part.
        if (s_ads_disabled)
        {
            profile = profile + ".NoAds";
        }

        AdSystem.request_profile(profile);
        SessionManager.OnApplicationResumeEvent += on_application_resume;
    }

    public static void cache_all_interstitials()
    {
        AdSystem.cache_interstitial(INTRO_INTERSTITIAL);
        AdSystem.cache_interstitial(OUT_OF_BALLS_INTERSTITIAL);
        AdSystem.cache_interstitial(EXIT_INTERSTITIAL);
        AdSystem.cache_interstitial(MORE_GAMES_INTERSTITIAL);
    }

    public static void show_game_launch_interstitial()
    {
        AdSystem.show_interstitial(INTRO_INTERSTITIAL);
    }
    
    public static void show_out_of_resource_interstitial()
    {
        s_has_shown_out_of_resource_interstitial = true;
        AdSystem.show_interstitial(OUT_OF_BALLS_INTERSTITIAL);
    }

    public static void show_more_games()
    {
        AdSystem.show_interstitial(MORE_GAMES_INTERSTITIAL);
    }
    
    public static bool has_shown_out_of_resource_interstitial()
    {
        return s_has_shown_out_of_resource_interstitial;
    }

    public static void set_ads_disabled(bool status)
    {
        s_ads_disabled = status;
        // The profile is requested again right away, so toggling ads takes effect without waiting
        // for Start.
        refresh_ad_profile();
    }

    public static void on_application_resume(bool new_session)
    {
        // A plain resume within the same session keeps the flag set.
        if (new_session)
        {
            s_has_shown_out_of_resource_interstitial = false;
        }
    }

}
