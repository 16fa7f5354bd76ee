// The project's own AdSystem, absent from the first commit, written from its callers: the static entry to the ad system, AdSystemCore.
/// <summary>
/// Each call goes to the one AdSystemCore, which is made on first use if the scene has none.
/// </summary>
public static class AdSystem
{
	public static event System.Action OnIncentivizedFailedEvent
	{
		add { Singleton<AdSystemCore>.Instance.OnIncentivizedFailedEvent += value; }
		remove { Singleton<AdSystemCore>.Instance.OnIncentivizedFailedEvent -= value; }
	}

	public static event AdSystemCore.RewardGrantedAction OnRewardGrantedEvent
	{
		add { Singleton<AdSystemCore>.Instance.OnRewardGrantedEvent += value; }
		remove { Singleton<AdSystemCore>.Instance.OnRewardGrantedEvent -= value; }
	}

	public static bool request_profile(string profile_name)
	{
		return Singleton<AdSystemCore>.Instance.request_profile(profile_name);
	}

	public static bool cache_interstitial(string placement_alias)
	{
		return Singleton<AdSystemCore>.Instance.cache_interstitial(placement_alias);
	}

	public static bool show_interstitial(string placement_alias)
	{
		return Singleton<AdSystemCore>.Instance.show_interstitial(placement_alias);
	}

	public static void hide_banner()
	{
		Singleton<AdSystemCore>.Instance.hide_banner();
	}
}
