using System;
using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// A clan with its members, its officers and its boss quests.
	/// </summary>
	public class Clan : MessageData
	{
		public ClanInfo info = new ClanInfo();
		public List<PublicProfile> members = new List<PublicProfile>();
		public string admin = string.Empty;
		public List<string> co_admins = new List<string>();
		public List<string> elders = new List<string>();
		public ClanQuestProgress clanQuest;
		public ClanQuestProgress prevClanQuest;
		public DateTime clanQuestLock;
		public string clanQuestCurrentUser = string.Empty;
	}
}
