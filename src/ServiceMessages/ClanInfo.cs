namespace ServiceMessages
{
	/// <summary>
	/// A clan as listed: its name and banner ("bg-frame-icon"), its size and visibility, and its
	/// points (the members' scores).
	/// </summary>
	public class ClanInfo : MessageData
	{
		public string name = string.Empty;
		public string banner = string.Empty;
		public int maxCapacity;
		public string id = string.Empty;
		public string desc = string.Empty;
		public string countryflag = string.Empty;
		public string language = string.Empty;
		public Model.Clans.Access access;
		public int currentCapacity;
		public int points;
	}
}
