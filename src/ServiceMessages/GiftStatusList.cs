using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// The gift requests of the player's friends.
	/// </summary>
	public class GiftStatusList : MessageData
	{
		public List<GiftStatus> giftStatus = new List<GiftStatus>();
	}
}
