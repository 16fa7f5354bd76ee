using UnityEngine;

/// <summary>
/// the interstitial actions that happen during play
/// </summary>
public class InterstitialType
{
    public static string GameLaunch = string.Empty;
    public static string ZeroBalls = string.Empty;
    public static string GameExit = string.Empty;
}

public class MoreGamesInterstitialType
{
    public static string MainScreen = string.Empty;
}
