using System;

namespace ServiceMessages
{
	/// <summary>
	/// The player's gem subscription: the gems it gives a day, when it ends and when the next day's
	/// gems can be collected.
	/// </summary>
	public class GemsSubscription : MessageData
	{
		public int gems;
		public DateTime expiration;
		public DateTime next_delivery;
	}
}
