using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// Who runs a clan.
	/// </summary>
	public class ExtendedClanInfo : MessageData
	{
		public string admin = string.Empty;
		public List<string> co_admins = new List<string>();
		public List<string> elders = new List<string>();
	}
}
