// Stand-in for UniAndroidPermission (a third-party Unity asset, not here), which asks Android for a
// permission: the device is not here, so the stand-in answers as the user allowing it, through the
// callback.
using System;
using UnityEngine;

public enum AndroidPermission
{
	WRITE_EXTERNAL_STORAGE,
}

public static class UniAndroidPermission
{
	public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
	{
		Debug.Log("UniAndroidPermission: " + permission + " allowed");
		if (onAllow != null)
		{
			onAllow();
		}
	}
}
