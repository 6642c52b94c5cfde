using UnityEngine;

/// <summary>
/// The device id an iPhone keeps saved (a device call, not rebuilt: a plain stand-in that logs
/// what it is asked).
/// </summary>
public static class iOSDeviceId
{
	/// <summary>
	/// Asks the device to delete the saved id: the stand-in only logs it.
	/// </summary>
	public static void deleteDeviceUID()
	{
		Debug.Log("iOSDeviceId: saved device id deleted");
	}
}
