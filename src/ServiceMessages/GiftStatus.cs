using System;

namespace ServiceMessages
{
	/// <summary>
	/// A player's gift request: the hero whose tokens are asked for (empty when none), when it was
	/// asked, and how many of the tokens asked for friends have sent so far.
	/// </summary>
	public class GiftStatus : MessageData
	{
		public string user_id = string.Empty;
		public string gift_request = string.Empty;
		public DateTime last_gift_request;
		public int gift_request_received;
		public int gift_request_total;
	}
}
