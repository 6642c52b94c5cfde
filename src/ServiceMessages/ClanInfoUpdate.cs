namespace ServiceMessages
{
	/// <summary>
	/// A clan's new info, with the fields that changed (ClanUpdateInfo).
	/// </summary>
	public class ClanInfoUpdate : MessageData
	{
		public ClanInfo info = new ClanInfo();
		public Model.Clans.UpdateInfo flags;
	}
}
