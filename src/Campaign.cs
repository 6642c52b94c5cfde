/// <summary>
/// The campaign: its battles are played in order (the profile's campaignBattles).
/// </summary>
public static class Campaign
{
	/// <summary>
	/// Where a battle of the campaign stands: not reached, the one to fight, won with its reward
	/// to claim, or completed.
	/// </summary>
	public enum Status
	{
		Locked,
		Completed,
		Fight,
		Claim
	}
}
