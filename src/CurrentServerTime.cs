using System;

/// <summary>
/// The server's clock: the time the server gave at login, moved on by the local clock since.
/// </summary>
public class CurrentServerTime
{
	public static readonly CurrentServerTime Instance = new CurrentServerTime();

	TimeSpan offset;

	public DateTime now()
	{
		return DateTime.UtcNow + offset;
	}

	public void Synchronize(DateTime serverTime)
	{
		offset = serverTime - DateTime.UtcNow;
	}
}
