namespace ServiceMessages
{
	/// <summary>
	/// A battle of the campaign, in the content's order (campaign), and where the player stands in it.
	/// </summary>
	public class CampaignBattle : MessageData
	{
		public Campaign.Status status;
	}
}
