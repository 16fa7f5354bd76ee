// The project's own AdSystemProfileParserJSON, absent from the first commit, written from its callers: reads an ad profile from its JSON text.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A profile lists, per ad type ("Banner", "Interstitial", "Incentivized"), each placement alias
/// with its providers, for example:
/// {"Interstitial": {"intro": [{"GC_PROVIDER_NAME": "Tapjoy", "PRIORITY": 1, "GC_PLACEMENT_ID": "offer_wall", "PARAMS": ""}]}}
/// An ad type the profile leaves out has no placements.
/// </summary>
public static class AdSystemProfileParserJSON
{
	private const string PRIORITY_KEY = "PRIORITY";
	private const string PARAMS_KEY = "PARAMS";

	public static AdSystemProfile parse(string json)
	{
		AdSystemProfile profile = new AdSystemProfile();
		Hashtable service_types = JSONUtility.decode_json(json) as Hashtable;

		foreach (AdMediation.ServiceType service_type in Enum.GetValues(typeof(AdMediation.ServiceType)))
		{
			Hashtable placements = service_types[service_type.ToString()] as Hashtable;
			if (placements == null)
				continue;

			foreach (DictionaryEntry placement in placements)
			{
				List<AdProvider> providers = new List<AdProvider>();
				foreach (Hashtable entry in (ArrayList)placement.Value)
				{
					AdProvider provider = new AdProvider();
					provider.m_provider = entry[AdSystemCore.JSON_PROVIDER_NAME_KEY] as string;
					provider.m_priority = Convert.ToInt32(entry[PRIORITY_KEY]);
					provider.m_placement_id = entry[AdSystemCore.JSON_PLACEMENT_ID_KEY] as string;
					provider.m_params = entry[PARAMS_KEY] as string;
					providers.Add(provider);
				}
				profile.add_mediation(service_type, new AdMediation((string)placement.Key, providers));
			}
		}

		return profile;
	}
}
