using System;

namespace ServiceMessages
{
	/// <summary>
	/// One fight's change to a clan boss quest, for the clan's other copies.
	/// </summary>
	public class ClanQuestUpdate : MessageData
	{
		public string id = string.Empty;
		public DateTime lastUpdated;
		public int bossHealth;
		public ClanQuestContribution contribution;
		public ClanQuestRewardEvent rewardEvent;
	}
}
