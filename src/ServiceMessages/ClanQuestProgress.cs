using System;
using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// A clan boss quest: the fight (a bossFights key), the boss health (below 0 while untouched),
	/// the members' contributions and the milestone rewards reached.
	/// </summary>
	public class ClanQuestProgress : MessageData
	{
		public string id = string.Empty;
		public int bossHealth = -1;
		public int repeat;
		public DateTime started;
		public DateTime finished;
		public DateTime levelStarted;
		public DateTime lastUpdated;
		public List<ClanQuestContribution> contribution = new List<ClanQuestContribution>();
		public List<ClanQuestRewardEvent> rewardEvents = new List<ClanQuestRewardEvent>();

		public ClanQuestProgress Copy()
		{
			return CopyAs<ClanQuestProgress>();
		}
	}
}
