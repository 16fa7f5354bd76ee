// Stand-in for the Prime31 Etcetera plug-in (EtceteraAndroid): the review prompt is logged; nobody
// answers it.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		Debug.Log("[Etcetera] askForReviewNow \"" + title + "\" \"" + message + "\" amazon=" + isAmazonAppStore);
	}

	public static void askForReviewNow(string title, string message, string packageName, bool isAmazonAppStore)
	{
		Debug.Log("[Etcetera] askForReviewNow \"" + title + "\" \"" + message + "\" " + packageName + " amazon=" + isAmazonAppStore);
	}
}
