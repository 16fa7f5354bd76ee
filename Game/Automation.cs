// The project's own Automation, absent from the first commit, written from its callers: whether an automated test run drives the app.
using System;

/// <summary>
/// Reached as Singleton&lt;Automation&gt;.Instance. Automated runs are a setting: the environment
/// variable GAME_AUTOMATION set to anything non-empty.
/// </summary>
public class Automation
{
	public bool IsEnabled
	{
		get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_AUTOMATION")); }
	}
}
