namespace ServiceMessages
{
	/// <summary>
	/// The boss damage one member has done.
	/// </summary>
	public class ClanQuestContribution : MessageData
	{
		public string userId = string.Empty;
		public int contribution;

		public ClanQuestContribution Copy()
		{
			return CopyAs<ClanQuestContribution>();
		}
	}
}
