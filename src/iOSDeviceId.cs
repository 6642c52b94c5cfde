using UnityEngine;

/// <summary>
/// The device id an iPhone keeps saved (a device call, not rebuilt: a plain stand-in that logs
/// what it is asked).
/// </summary>
public static class iOSDeviceId
{
	/// <summary>
	/// Deletes the saved id; the device makes a new one when next asked.
	/// </summary>
	public static void deleteDeviceUID()
	{
		Debug.Log("iOSDeviceId: saved device id deleted");
	}
}
