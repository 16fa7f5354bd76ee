// The project's own AdMediation, absent from the first commit, written from its callers: the providers to try, in turn, for one ad placement.
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Providers are tried from the lowest m_priority number up; providers with the same priority keep
/// the profile's order. get_first_provider starts over and get_next_provider gives null once every
/// provider has been tried.
/// </summary>
public class AdMediation
{
	public enum ServiceType
	{
		Banner,
		Interstitial,
		Incentivized
	}

	private string m_placement_alias;
	private List<AdProvider> m_providers;
	private int m_current_index = 0;

	public AdMediation(string placement_alias, IEnumerable<AdProvider> providers)
	{
		m_placement_alias = placement_alias;
		m_providers = providers.OrderBy(provider => provider.m_priority).ToList();
	}

	public string get_placement_alias()
	{
		return m_placement_alias;
	}

	public AdProvider get_first_provider()
	{
		m_current_index = 0;
		return get_current_provider();
	}

	public AdProvider get_next_provider()
	{
		m_current_index++;
		return get_current_provider();
	}

	private AdProvider get_current_provider()
	{
		return m_current_index < m_providers.Count ? m_providers[m_current_index] : null;
	}
}
