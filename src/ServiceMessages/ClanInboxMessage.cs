namespace ServiceMessages
{
	/// <summary>
	/// A clan inbox entry: its INBOX_* kind, its sender and its time in seconds since 1970.
	/// </summary>
	public class ClanInboxMessage : MessageData
	{
		public double timestamp;
		public string msg = string.Empty;
		public PublicProfile sender;
	}
}
