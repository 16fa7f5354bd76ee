// The project's own CoreTech.TimerManager, absent from the first commit, written from its callers: named countdown timers.
using System;

namespace CoreTech
{
	/// <summary>
	/// A named timer is kept as its end time, UTC ticks, saved under "TimerManager::" + name.
	/// </summary>
	public static class TimerManager
	{
		/// <summary>
		/// Zero for a timer never set or already run out.
		/// </summary>
		public static TimeSpan get_time_remaining(string timer_name)
		{
			long end_ticks;
			if (!long.TryParse(SaveSystem.GetString("TimerManager::" + timer_name, string.Empty), out end_ticks))
			{
				return TimeSpan.Zero;
			}
			TimeSpan remaining = new DateTime(end_ticks, DateTimeKind.Utc) - DateTime.UtcNow;
			return (remaining > TimeSpan.Zero) ? remaining : TimeSpan.Zero;
		}
	}
}
