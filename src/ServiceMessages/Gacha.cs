namespace ServiceMessages
{
	/// <summary>
	/// A box the player holds, not yet opened: type is its Content.Boxes id.
	/// </summary>
	public class Gacha : MessageData
	{
		public string type = string.Empty;
	}
}
