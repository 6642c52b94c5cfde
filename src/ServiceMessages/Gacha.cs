namespace ServiceMessages
{
	/// <summary>
	/// A box the player holds, not yet opened: type is its Content.Boxes id.
	/// </summary>
	public class Gacha : MessageData
	{
		public string type = string.Empty;
		// A box that holds the hero of that row of the content's guaranteedBoxes (0 = none).
		public int guaranteed_id;
	}
}
