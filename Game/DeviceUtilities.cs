// The project's own DeviceUtilities, absent from the first commit, written from its callers: the device's advertiser id.
using System;
using UnityEngine;

/// <summary>
/// The advertiser id here is the device's unique identifier, which is known at once, so a handler
/// hears it as soon as it is added and never again.
/// </summary>
public static class DeviceUtilities
{
	public static event Action<string> OnAdvertiserIDObtained
	{
		add { value(SystemInfo.deviceUniqueIdentifier); }
		remove { }
	}
}
