namespace ServiceMessages
{
	/// <summary>
	/// Clan coins of one kind (coinCommon, coinRare or coinEpic).
	/// </summary>
	public class ClanCoins : MessageData
	{
		public string type = string.Empty;
		public int value;
	}
}
