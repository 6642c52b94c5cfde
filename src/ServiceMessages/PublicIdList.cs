using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// Player ids whose public profiles are asked for.
	/// </summary>
	public class PublicIdList : MessageData
	{
		public List<string> ids = new List<string>();
	}
}
