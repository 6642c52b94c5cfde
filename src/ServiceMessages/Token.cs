namespace ServiceMessages
{
	/// <summary>
	/// Tokens of one hero.
	/// </summary>
	public class Token : MessageData
	{
		public string id = string.Empty;
		public int quantity;
	}
}
