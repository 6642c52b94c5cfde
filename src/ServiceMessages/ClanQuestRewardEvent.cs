using System;

namespace ServiceMessages
{
	/// <summary>
	/// A boss milestone reached: milestone indexes the boss reward bundle's clanCoins.
	/// </summary>
	public class ClanQuestRewardEvent : MessageData
	{
		public string id = string.Empty;
		public int repeat;
		public int milestone;
		public DateTime timestamp;

		public ClanQuestRewardEvent Copy()
		{
			return CopyAs<ClanQuestRewardEvent>();
		}
	}
}
