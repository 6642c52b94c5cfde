namespace Messages
{
	/// <summary>
	/// The server's result of a match for the player: how it ended for them and their profile after
	/// it.
	/// </summary>
	public class GameResult : ServiceMessages.MessageData
	{
		public MessageType.EndMatchResult result;
		public ServiceMessages.PlayerProfileData profile;
	}
}
