/*
 * Shows a review prompt through EtceteraAndroid with a fixed title and message, passing whether
 * the platform is Amazon.
 */
using UnityEngine;

public static class Etcetera
{
    private static string RATE_US_TITLE = "Enjoying Paplinko?";
    private static string RATE_US_MESSAGE = "Please take the time to give us a 5 star rating!";

    public static void show_rate_us_dialog()
    {
        EtceteraAndroid.askForReviewNow(RATE_US_TITLE,RATE_US_MESSAGE, Platforms.IsAmazon);
    }
}
