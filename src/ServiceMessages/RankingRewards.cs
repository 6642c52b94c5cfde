namespace ServiceMessages
{
	/// <summary>
	/// The reward of one rank: unlocked once reached, claimed once taken.
	/// </summary>
	public class RankingRewards : MessageData
	{
		public bool unlocked;
		public bool claimed;
	}
}
