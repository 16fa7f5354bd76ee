// The project's own AppIDs, absent from the first commit, written from its callers: the app's ids with the analytics and A/B services.
/// <summary>
/// Placeholders, as in PluginID: the real ids are filled in for a release build.
/// </summary>
public class AppIDs
{
	public const string AppleID = "YOUR_APPLE_APP_ID";

	public const string LeanPlumID = "YOUR_LEANPLUM_APP_ID";
	public const string LeanPlumDevelopmentKey = "YOUR_LEANPLUM_DEVELOPMENT_KEY";
	public const string LeanPlumProductionKey = "YOUR_LEANPLUM_PRODUCTION_KEY";
}
