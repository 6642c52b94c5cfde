using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// Clans found by a search or suggested (ClanSearch, ClanSuggest).
	/// </summary>
	public class ClanInfoList : MessageData
	{
		public List<ClanInfo> clan_info = new List<ClanInfo>();
	}
}
