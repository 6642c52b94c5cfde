using System;

/// <summary>
/// Time texts for the screens.
/// </summary>
public static class DateTimeTools
{
	/// <summary>
	/// A countdown in its two largest units: "1d 4h", "4h 12m", "12m 5s", "5s"; nothing left is "0s".
	/// </summary>
	public static string countDownDHMS(TimeSpan time)
	{
		if (time < TimeSpan.Zero) time = TimeSpan.Zero;
		if (time.Days > 0) return string.Format("{0}d {1}h", time.Days, time.Hours);
		if (time.Hours > 0) return string.Format("{0}h {1}m", time.Hours, time.Minutes);
		if (time.Minutes > 0) return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
		return string.Format("{0}s", time.Seconds);
	}
}
