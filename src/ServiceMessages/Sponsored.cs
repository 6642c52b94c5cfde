using System;

namespace ServiceMessages
{
	/// <summary>
	/// The player's sponsored time: it started then and lasts SPONSORED_DURATION seconds.
	/// </summary>
	public class Sponsored : MessageData
	{
		public DateTime started;
	}
}
