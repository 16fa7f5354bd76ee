/*
 * Sends analytics events from C# to a static Java class through Unity's Android bridge. The class
 * handle is created on first use and reused for every later call.
 */
using UnityEngine;

public class AnalyticsManagerAndroid
{
	static AndroidJavaClass s_plugin_class = null;
	
	static AndroidJavaClass AnalyticsJavaClass 
	{
		get 
		{
			if(s_plugin_class == null)
				s_plugin_class = new AndroidJavaClass("com.dalratec.Analytics");
			
			return s_plugin_class;
		}
	}
	
	public static void log_event(string event_name)
	{
		AnalyticsJavaClass.CallStatic("log_event", event_name);
	}

	public static void log_event_with_params(string event_name, string dictionary_json)
	{
		// The parameters cross the bridge as a single string, so callers must build the JSON
		// before calling.
		AnalyticsJavaClass.CallStatic("log_event_with_params", event_name, dictionary_json);
	}
}
