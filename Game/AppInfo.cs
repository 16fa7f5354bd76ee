// The project's own AppInfo, absent from the first commit, written from its callers: facts about the running app.
using System.Globalization;

/// <summary>
/// The version is VersionInfo.VERSION_NUMBER as a number, e.g. "1.0" gives 1.0.
/// </summary>
public class AppInfo
{
	private static AppInfo s_instance = new AppInfo();

	public static AppInfo Instance
	{
		get { return s_instance; }
	}

	public float Version
	{
		get { return float.Parse(VersionInfo.VERSION_NUMBER, CultureInfo.InvariantCulture); }
	}
}
