using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// The player's friend lists, as the server keeps them (FriendsListAnswer).
	/// </summary>
	public class FriendsList : MessageData
	{
		public List<FriendProfile> requests = new List<FriendProfile>();
		public List<FriendProfile> friends = new List<FriendProfile>();
		public List<FriendProfile> blocked = new List<FriendProfile>();
	}
}
