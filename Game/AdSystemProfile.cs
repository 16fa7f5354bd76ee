// The project's own AdSystemProfile, absent from the first commit, written from its callers: one ad set-up, the mediation of each placement and ad type.
using System.Collections.Generic;

/// <summary>
/// get_mediation gives null for a placement the profile does not list under that ad type.
/// </summary>
public class AdSystemProfile
{
	private Dictionary<string, AdMediation> m_mediations = new Dictionary<string, AdMediation>();

	public void add_mediation(AdMediation.ServiceType service_type, AdMediation mediation)
	{
		m_mediations[service_type + ":" + mediation.get_placement_alias()] = mediation;
	}

	public AdMediation get_mediation(string placement_alias, AdMediation.ServiceType service_type)
	{
		AdMediation mediation;
		return m_mediations.TryGetValue(service_type + ":" + placement_alias, out mediation) ? mediation : null;
	}
}
