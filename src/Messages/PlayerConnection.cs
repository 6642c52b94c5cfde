namespace Messages
{
	/// <summary>
	/// How a player is in a match: its player id in the simulation, its side, and whether it is a
	/// bot (played on the device of its opponent, with that skill, 0 to 9).
	/// </summary>
	public class PlayerConnection : ServiceMessages.MessageData
	{
		public int playerId;
		public Common.PlayerTeam team;
		public bool bot;
		public int skill;
	}
}
