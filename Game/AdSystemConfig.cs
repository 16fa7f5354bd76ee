// The project's own AdSystemConfig, absent from the first commit, written from its callers: which ad networks the ad system drives.
using System.Collections.ObjectModel;
using TapjoyUnity;

/// <summary>
/// The Tapjoy offer wall is the one network adapter in this build. Banners cycle every
/// BannerCycleRefreshFrequency seconds.
/// </summary>
public static class AdSystemConfig
{
	public static readonly ReadOnlyCollection<AdWrapperBase> AdSDKs = new ReadOnlyCollection<AdWrapperBase>(new AdWrapperBase[] { new TapjoyAdapter() });

	public const int BannerCycleRefreshFrequency = 30;
}
