using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// A player's clan inbox, oldest entry first (ClanInboxAnswer).
	/// </summary>
	public class ClanInboxList : MessageData
	{
		public List<ClanInboxMessage> msgs = new List<ClanInboxMessage>();
	}
}
