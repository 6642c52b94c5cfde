namespace ServiceMessages
{
	/// <summary>
	/// A line of clan chat: its time (Common.StringDate text), who said it and what.
	/// </summary>
	public class ClanChatMessage : MessageData
	{
		public string timestamp = string.Empty;
		public PublicProfile sender;
		public string text = string.Empty;
	}
}
