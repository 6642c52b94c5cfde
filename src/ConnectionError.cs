/// <summary>
/// The connection's errors.
/// </summary>
public static class ConnectionError
{
	/// <summary>
	/// The reason of the last error, e.g. "game_ping_timeout".
	/// </summary>
	public static string lastError;
}
