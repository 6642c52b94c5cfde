using System;

/// <summary>
/// Texts of times.
/// </summary>
public static class DateTimeTools
{
	/// <summary>
	/// A countdown from its largest unit: "1d 2h 3m 4s", "3m 4s", "4s"; a time past gives "0s".
	/// </summary>
	public static string countDownDHMS(TimeSpan time)
	{
		if (time < TimeSpan.Zero)
		{
			time = TimeSpan.Zero;
		}
		string text = time.Seconds + "s";
		if (time.TotalMinutes >= 1) text = time.Minutes + "m " + text;
		if (time.TotalHours >= 1) text = time.Hours + "h " + text;
		if (time.TotalDays >= 1) text = time.Days + "d " + text;
		return text;
	}
}
