/*
 * Measures seconds elapsed since set_start_time recorded the current wall-clock moment, exposed
 * through a static property.
 */
using UnityEngine;
using System;

public class RealTimeReplacement : MonoBehaviour {
	private static DateTime s_start_date_time;
	
	public static void set_start_time() {
		s_start_date_time = DateTime.Now;
	}	
	
	public static float real_time_since_startup { get {
		// Before set_start_time runs, the start is DateTime's default value, so this returns an
		// enormous number.
		return (float)DateTime.Now.Subtract(s_start_date_time).TotalSeconds;
	} }
}
