namespace ServiceMessages
{
	/// <summary>
	/// A player in one of the friend lists: a friend, a player whose friend request waits, or a
	/// blocked player. Their public profile is fetched apart (FriendsListProfiles).
	/// </summary>
	public class FriendProfile : MessageData
	{
		public string id = string.Empty;
		public bool is_online;
	}
}
