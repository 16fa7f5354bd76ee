// The project's own Metrics, absent from the first commit, written from its callers: the newer metrics API, sent through MetricsManager.
using System;
using System.Text.Json;

/// <summary>
/// Events go to the scene's MetricsManager, which queues them for Flurry like its own events.
/// </summary>
public static class Metrics
{
	/// <summary>
	/// Metrics need no set-up of their own here, so they count as initialized and a handler runs as
	/// soon as it is added.
	/// </summary>
	public static event Action OnInitializedEvent
	{
		add { value(); }
		remove { }
	}

	public static void track_event(MetricEventData event_data)
	{
		track_event(event_data, MetricsLevel.Normal);
	}

	public static void track_event(MetricEventData event_data, MetricsLevel level)
	{
		MetricsManager metrics_manager = MetricsManager.get_instance();
		if (metrics_manager)
		{
			metrics_manager.track_event(event_data, level);
		}
	}

	/// <summary>
	/// Indented JSON; every line after the first also starts with indent.
	/// </summary>
	public static string object_to_formatted_json_string(object value, string indent)
	{
		string json = JsonSerializer.Serialize(value, new JsonSerializerOptions { WriteIndented = true });
		return json.Replace("\n", "\n" + indent);
	}
}
