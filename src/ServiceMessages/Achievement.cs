namespace ServiceMessages
{
	/// <summary>
	/// The player's progress in an achievement of the content (id): its value toward the goal,
	/// whether it is completed, its reward claimed and the completion seen.
	/// </summary>
	public class Achievement : MessageData
	{
		public string id = string.Empty;
		public int value;
		public bool completed;
		public bool claimed;
		public bool seen;
	}
}
