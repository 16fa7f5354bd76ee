/*
 * Saves and compares times as DateTime.ToBinary values split into two 32-bit ints, so each half
 * fits an integer store such as SaveSystem.GetInt. get_current_time_struct and
 * get_midnight_tomorrow build such pairs, the get_time_difference_in_seconds overloads rebuild
 * DateTimes and return whole elapsed seconds, and format_time renders a second count as hours,
 * minutes and seconds.
 */
using UnityEngine;
using System;

public class TimeHelper : MonoBehaviour
{
	/// <summary>
	/// Holds the high and low 32 bits of one 64-bit DateTime binary value.
	/// </summary>
	public class TimeStruct
	{
		public int top_half;
		public int bottom_half;
		
		public void copy(TimeStruct other)
		{
			top_half = other.top_half;
			bottom_half = other.bottom_half;
		}
	}
	
	/// <summary> Get the difference in seconds between the two given times </summary>
	public static int get_time_difference_in_seconds(int	old_year,
													 int	old_month,
													 int	old_day,
													 int	old_hour,
													 int	old_minutes,
													 int	old_seconds,
													 int	new_year,
													 int	new_month,
													 int	new_day,
													 int	new_hour,
													 int	new_minutes,
													 int	new_seconds)
	{
		DateTime old_time = new DateTime(old_year, old_month, old_day, old_hour, old_minutes, old_seconds);
		DateTime new_time = new DateTime(new_year, new_month, new_day, new_hour, new_minutes, new_seconds);
		// Fractional seconds are truncated toward zero, and the result is negative when the new
		// time is earlier than the old.
		return (int)((new_time - old_time).TotalSeconds);
	}
	public static int get_time_difference_in_seconds(int	year,
													 int	month,
													 int	day,
													 int	hour,
													 int	minutes,
													 int	seconds)
	{
		DateTime old_time = new DateTime(year, month, day, hour, minutes, seconds);
		DateTime new_time = DateTime.Now;
		return (int)((new_time - old_time).TotalSeconds);
	}
	public static int get_time_difference_in_seconds(TimeStruct binary_time)
	{
		// The low half is cast to uint so a negative int is not sign-extended; a bottom_half of -1
		// adds 0xFFFFFFFF, not -1.
		Int64 ticks = (((Int64)binary_time.top_half) << 32) + (uint)binary_time.bottom_half;
		DateTime old_time = DateTime.FromBinary(ticks);
		DateTime new_time = DateTime.Now;
		return (int)((new_time - old_time).TotalSeconds);
	}
	public static int get_time_difference_in_seconds(TimeStruct binary_time, TimeStruct now_time)
	{
		Int64 ticks = (((Int64)binary_time.top_half) << 32) + (uint)binary_time.bottom_half;
		Int64 ticks2 = (((Int64)now_time.top_half) << 32) + (uint)now_time.bottom_half;
		DateTime old_time = DateTime.FromBinary(ticks);
		DateTime new_time = DateTime.FromBinary(ticks2);
		return (int)((new_time - old_time).TotalSeconds);
	}
		
	public static TimeStruct get_current_time_struct()
	{
		DateTime time = DateTime.Now;
		TimeStruct time_struct = new TimeStruct();
		// Shifting keeps the high 32 bits and masking the low 32; low values above int.MaxValue
		// wrap to negative ints, which the uint cast on reading undoes.
		time_struct.top_half = (int)(time.ToBinary() >> 32);
		time_struct.bottom_half = (int)(time.ToBinary() & 0x00000000FFFFFFFF);
		return time_struct;
	}
	
	public static DateTime get_date_time_from_time_struct(TimeStruct time)
	{
		Int64 time_in_binary = ((((Int64)time.top_half) << 32) + (uint)time.bottom_half);
		return DateTime.FromBinary(time_in_binary);
	}
	
	public static TimeStruct get_midnight_tomorrow()
	{
		// DateTime.Today is local midnight, so adding one day gives the start of tomorrow in local
		// time.
		DateTime time = DateTime.Today.AddDays(1);
		TimeStruct time_struct = new TimeStruct();
		time_struct.top_half = (int)(time.ToBinary() >> 32);
		time_struct.bottom_half = (int)(time.ToBinary() & 0x00000000FFFFFFFF);
		return time_struct;
	}

	public static void print_time_struct(TimeStruct time, string name)
	{
		DateTime date = get_date_time_from_time_struct(time);

		Debug.Log(name + ": " + date.ToString());
	}

	public static string get_timestamp_since_logon()
	{
		TimeStruct logon_time = new TimeStruct();
		logon_time.top_half = SaveSystem.GetInt("logon_top_half", 0);
		logon_time.bottom_half = SaveSystem.GetInt("logon_bottom_half", 0);

		// A saved logon time counts only when both halves are nonzero; otherwise an empty string
		// is returned.
		if (logon_time.top_half != 0 && logon_time.bottom_half != 0)
		{
			int time_difference_in_seconds = TimeHelper.get_time_difference_in_seconds(logon_time);

			return format_time(time_difference_in_seconds); 
		}

		return string.Empty;
	}

	public static string format_time(int in_seconds)
	{
		// For 3725 seconds: hours 1, minutes 2, seconds 5, giving "1:2:5" with no zero padding.
		int hours = Mathf.FloorToInt(in_seconds/3600f);
		int minutes = Mathf.FloorToInt((in_seconds-(3600*hours))/60f);
		int seconds = Mathf.FloorToInt(in_seconds-(3600*hours)-(60*minutes));
		return hours + ":" + minutes + ":" + seconds;

	}
}
