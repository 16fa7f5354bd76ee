/*
 * Gathers two performance figures in static state and reports each as a ten-unit range through
 * MetricsManager. Load time is the gap between the start_load_timer and end_load_timer calls. The
 * frame rate comes from totals fed by update, which has a lowercase name, so Unity does not call
 * it and it must be invoked once per frame. log_average_fps resets those totals after reporting.
 */
using System;
using UnityEngine;

public class PerformanceMonitor : MonoBehaviour
{
	static ulong s_total_frame_count = 0;
	static double s_total_frame_time = 0;

	static DateTime s_start_load_time;
	static DateTime s_end_load_time;

	public static void start_load_timer()
	{
		s_start_load_time = DateTime.Now;
	}

	public static void end_load_timer()
	{
		s_end_load_time = DateTime.Now;
	}

	public static void log_load_time()
	{
		// The difference is truncated to whole seconds before bucketing. A load of 19.9 seconds
		// becomes 19 and lands in "[10-20)", and 60 or more lands in "[>60]".
		int seconds = (int)(s_end_load_time - s_start_load_time).TotalSeconds;

		if (seconds < 10)
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[0-10)");
		}
		else if (seconds < 20)
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[10-20)");
		}
		else if (seconds < 30)
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[20-30)");
		}
		else if (seconds < 40)
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[30-40)");
		}
		else if (seconds < 50)
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[40-50)");
		}
		else if (seconds < 60)
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[50-60)");
		}
		else
		{
			MetricsManager.log_event_with_parameters("Perf::LoadingTime", "TimeRange", "[>60]");
		}
	}

	public static void log_average_fps()
	{
		// The average rate is frames divided by summed frame time: 300 frames over 10 seconds
		// gives 30, reported as "[30-40)".
		float frames_per_second = (float)(s_total_frame_count / s_total_frame_time);

		if (frames_per_second < 10)
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[0-10)");
		}
		else if (frames_per_second < 20)
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[10-20)");
		}
		else if (frames_per_second < 30)
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[20-30)");
		}
		else if (frames_per_second < 40)
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[30-40)");
		}
		else if (frames_per_second < 50)
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[40-50)");
		}
		else if (frames_per_second < 60)
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[50-60)");
		}
		else
		{
			MetricsManager.log_event_with_parameters("Perf::AverageFramerate", "FramerateRange", "[>60]");
		}

		//reset the timer
		s_total_frame_count = 0;
		s_total_frame_time = 0;
	}

	/// <summary>
	/// Counts one frame and adds its frame time, feeding the next log_average_fps.
	/// </summary>
	public static void update()
	{
		s_total_frame_count++;
		s_total_frame_time += Time.deltaTime;
	}
}
