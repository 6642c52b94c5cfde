namespace ServiceMessages
{
	/// <summary>
	/// One gift: who sent it, and the tokens of which hero.
	/// </summary>
	public class GiftReceivedItem : MessageData
	{
		public PublicProfile profile;
		public string token = string.Empty;
		public int quantity;
	}
}
