namespace Model
{
	/// <summary>
	/// One parameter value of a player's quest.
	/// </summary>
	public class QuestParameter
	{
		public string value = string.Empty;
	}
}
