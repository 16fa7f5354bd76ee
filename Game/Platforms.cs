// The project's own Platforms, absent from the first commit, written from its callers: which platform and store the build targets.
using System;

/// <summary>
/// The build runs on Android. Which store it targets is a setting: the environment variable
/// GAME_STORE, "amazon" for the Amazon Appstore; anything else, or unset, is Google Play.
/// </summary>
public static class Platforms
{
	public static Platform platform
	{
		get { return Platform.Android; }
	}

	public static bool isAmazon()
	{
		return string.Equals(Environment.GetEnvironmentVariable("GAME_STORE"), "amazon", StringComparison.OrdinalIgnoreCase);
	}

	public static bool IsAmazon
	{
		get { return isAmazon(); }
	}

	public static bool IsAmazonUnlocked
	{
		get { return isAmazon(); }
	}

	/// <summary>
	/// Android screens come in many shapes, so layouts there follow the aspect ratio; iOS devices
	/// have fixed layouts per platform.
	/// </summary>
	public static bool IsPlatformAspectBased(string platform_name)
	{
		return platform_name != Platform.IPHONE.ToString() && platform_name != Platform.IPAD.ToString();
	}
}
