using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the device's local notifications (a device call, not rebuilt): it logs each
/// notification it is asked to schedule or cancel and keeps the scheduled ones in Scheduled, with
/// the time each would fire.
/// </summary>
public static class NotificationClient
{
	public enum NotificationID
	{
		GemsSubscriptionReady,
		Inactive7d,
	}

	/// <summary>
	/// Set by the debug panel to have its test notification scheduled; the stand-in schedules every
	/// notification.
	/// </summary>
	public static bool forceSend;

	public static readonly Dictionary<NotificationID, DateTime> Scheduled = new Dictionary<NotificationID, DateTime>();

	/// <summary>
	/// A notification of that id replaces the one scheduled before.
	/// </summary>
	public static void ScheduleNotification(NotificationID id, TimeSpan delay)
	{
		Scheduled[id] = DateTime.UtcNow + delay;
		Debug.Log("Notification " + id + " scheduled in " + delay);
	}

	public static void CancelNotification(NotificationID id)
	{
		Scheduled.Remove(id);
		Debug.Log("Notification " + id + " cancelled");
	}
}
