namespace ServiceMessages
{
	/// <summary>
	/// A hero the player has; level 0 means locked.
	/// </summary>
	public class Unit : MessageData
	{
		public string name = string.Empty;
		public int level;
		public int power_level;
		public int auto_level;
	}
}
