namespace Messages
{
	/// <summary>
	/// A player's command for a frame: spawn the hero of slot key in lane laneId, or fire its
	/// power-up; or the server's announcement of the bonus of row key of the battle content's
	/// bonuses, at laneId and posx.
	/// </summary>
	public class PlayerCommand : ServiceMessages.MessageData
	{
		public int frame;
		public int playerId;
		public int laneId;
		public Common.GameButton buttonId;
		public int key;
		public float posx;
	}
}
