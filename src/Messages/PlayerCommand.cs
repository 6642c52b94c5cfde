namespace Messages
{
	/// <summary>
	/// A player's command for a frame: spawn the hero of slot key in lane laneId, or fire its
	/// power-up.
	/// </summary>
	public class PlayerCommand : ServiceMessages.MessageData
	{
		public int frame;
		public int playerId;
		public int laneId;
		public Common.GameButton buttonId;
		public int key;
	}
}
