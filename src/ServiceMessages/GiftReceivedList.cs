using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// The gifts sent to the player and not collected yet.
	/// </summary>
	public class GiftReceivedList : MessageData
	{
		public List<GiftReceivedItem> gifts = new List<GiftReceivedItem>();
	}
}
