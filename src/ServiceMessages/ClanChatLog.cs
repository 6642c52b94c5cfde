using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// A clan's chat, oldest line first (ClanGetChatLog).
	/// </summary>
	public class ClanChatLog : MessageData
	{
		public List<ClanChatMessage> msgs = new List<ClanChatMessage>();
	}
}
