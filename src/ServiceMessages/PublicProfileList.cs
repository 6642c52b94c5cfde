using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// Public profiles, the answer to a PublicIdList.
	/// </summary>
	public class PublicProfileList : MessageData
	{
		public List<PublicProfile> profiles = new List<PublicProfile>();
	}
}
