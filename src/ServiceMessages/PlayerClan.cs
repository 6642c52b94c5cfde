namespace ServiceMessages
{
	/// <summary>
	/// The clan a player belongs to, as shown on the player's public profile.
	/// </summary>
	public class PlayerClan : MessageData
	{
		public string id = string.Empty;
		public string name = string.Empty;
		public string banner = string.Empty;
		public Model.Clans.Credentials credentials;
	}
}
