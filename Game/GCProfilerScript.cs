/*
 * Collects profiling data in debug builds. Start destroys the object in release builds and
 * otherwise keeps it across scene loads. When enabled, Update samples the used heap every
 * m_mem_query_time seconds and tracks the change and the peak. Static named timers store a start
 * time in a dictionary; end_timer removes the entry and can send the elapsed milliseconds as a
 * metric event. The timer methods are marked Conditional("DEBUG"), so calls to them are dropped
 * when that symbol is not defined.
 */
using System.Collections.Generic;
using UnityEngine;

public class GCProfilerScript : MonoBehaviour
{
    /// <summary>
    /// Save key holding a run count; end_timer reads it to tell a first load from a reload.
    /// </summary>
    private const string FIRST_RUN_TIME = "GameBase::number_of_runs";

    [SerializeField]
    private float m_mem_query_time = 10f;
    
    [SerializeField]
    private bool m_memory_profiling_enabled = false;

    static private double s_current_mem_usage = 0;
    static private double s_previous_mem_usage = 0;
    static private double s_highest_mem_usage = 0;
    static private double s_change_in_memory = 0;

    //store timers as they're run and log metrics for them and remove when finished.
    static private Dictionary<string, float> s_running_timers;

    private void Start()
    {
        if (!Debug.isDebugBuild)
        {
            //GCProfilerScript not used in release builds.
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
        }

        // The static timer methods also create the dictionary, since they may be called before
        // this Start runs.
        if (s_running_timers == null)
        {
            s_running_timers = new Dictionary<string, float>();
        }
    }

    static private float s_curr_mem_query_elapsed_time = 0;
    private void Update()
    {
        if (Debug.isDebugBuild && m_memory_profiling_enabled)
        {
            s_curr_mem_query_elapsed_time += Time.deltaTime;
            if (s_curr_mem_query_elapsed_time >= m_mem_query_time)
            {
                s_previous_mem_usage = s_current_mem_usage;
                // usedHeapSize is in bytes, so multiplying by 1e-6 gives megabytes; the first
                // sample's change equals the full usage, because the previous value starts at 0.
                s_current_mem_usage = Profiler.usedHeapSize * 1e-6;
                s_change_in_memory = s_current_mem_usage - s_previous_mem_usage;
                s_highest_mem_usage = (s_current_mem_usage > s_highest_mem_usage) ? s_current_mem_usage : s_highest_mem_usage;

                s_curr_mem_query_elapsed_time = 0;
            }
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    static public void start_timer(string timerName, string log = "")
    {
        if (s_running_timers == null)
        {
            s_running_timers = new Dictionary<string, float>();
        }

        // A repeated start with the same name keeps the earlier start time.
        if (s_running_timers.ContainsKey(timerName) == false)
        {
            s_running_timers.Add(timerName, Time.realtimeSinceStartup);
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    static public void check_timer_current_time(string timerName, string log = "")
    {
        if (s_running_timers == null)
        {
            return;
        }

		if (s_running_timers.ContainsKey(timerName) == true)
		{
			float timer = (Time.realtimeSinceStartup - s_running_timers[timerName]);
		}
    }

    [System.Diagnostics.Conditional("DEBUG")]
    static public void end_timer(string timerName, string log = "", bool send_event = false)
    {
        if (s_running_timers == null)
        {
            return;
        }

        if (s_running_timers.ContainsKey(timerName) == true)
        {
            // Elapsed real seconds since start_timer, not affected by Time.timeScale.
            float timer = (Time.realtimeSinceStartup - s_running_timers[timerName]);
            s_running_timers.Remove(timerName);

            if (send_event)
            {
                // A missing key reads as 0, so both no stored runs and one run count as a first
                // load.
                bool first_load = (SaveSystem.GetInt(FIRST_RUN_TIME, 0) <= 1);
                // Example: 1.25 seconds is sent as 1250.
                Metrics.track_event(new MetricEventData(timerName, "Metrics", "Loading", (first_load ? "ShopPanelDeferred:FirstLoad" : "ShopPanelDeferred:Reload"), (int)(timer * 1000f)));
            }
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    static public void clear_timers(string timerName = "", string log = "")
    {
        if (s_running_timers == null)
        {
            return;
        }

        // The default empty name clears every timer; any other name removes just that one, if
        // present.
        if (timerName == string.Empty)
        {
            s_running_timers.Clear();
        }
        else if (s_running_timers.Remove(timerName))
        {

        }
    }

    /// <summary>
    /// Returns 0 in release builds or before any timer dictionary exists.
    /// </summary>
    static private int get_timers_count()
    {
        if (!Debug.isDebugBuild)
        {
            return 0;
        }

        if (s_running_timers == null)
        {
            return 0;
        }
        else
        {
            return s_running_timers.Count;
        }
    }
}
