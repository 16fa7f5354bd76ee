// The project's own CheatDetection, absent from the first commit, written from its callers: checks the device clock against a time server.
using System;
using System.Net.Http;

/// <summary>
/// Compares the device clock with a time server's and tells the registered delegates whether the
/// clock has been moved. The server's address is a setting read at each check: the environment
/// variable GAME_TIME_SERVER, an http(s) URL whose response Date header gives the time. Unset (the
/// default), nothing is asked; then, as when the server does not answer, no cheating is reported.
/// </summary>
public static class CheatDetection
{
	private const double MAX_CLOCK_DIFFERENCE_MINUTES = 60.0;

	private static Action<bool> s_server_time_checked;

	public static void register_server_time_checked_delegate(Action<bool> server_time_checked)
	{
		s_server_time_checked += server_time_checked;
	}

	public static void check_server_time()
	{
		bool cheating = false;
		string url = Environment.GetEnvironmentVariable("GAME_TIME_SERVER");
		if (!string.IsNullOrEmpty(url))
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					client.Timeout = TimeSpan.FromSeconds(5);
					HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Head, url));
					if (response.Headers.Date.HasValue)
					{
						double minutes_off = (DateTime.UtcNow - response.Headers.Date.Value.UtcDateTime).TotalMinutes;
						cheating = Math.Abs(minutes_off) > MAX_CLOCK_DIFFERENCE_MINUTES;
					}
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("CheatDetection: no server time: " + e.Message);
			}
		}

		if (s_server_time_checked != null)
		{
			s_server_time_checked(cheating);
		}
	}
}
