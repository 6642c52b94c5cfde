/// <summary>
/// Values that the battle's messages carry.
/// </summary>
public static class MessageType
{
	/// <summary>
	/// How a match ended for a player; Draft is a draw.
	/// </summary>
	public enum EndMatchResult
	{
		Win,
		Lose,
		Draft
	}
}
