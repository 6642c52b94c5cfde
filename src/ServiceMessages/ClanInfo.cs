namespace ServiceMessages
{
	/// <summary>
	/// A clan as listed: its name and banner ("frame-icon-bg").
	/// </summary>
	public class ClanInfo : MessageData
	{
		public string name = string.Empty;
		public string banner = string.Empty;
		public int maxCapacity;
	}
}
