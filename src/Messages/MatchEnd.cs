using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// The end of a match as the device played it (EndMatch): the frame it ended at, whether the
	/// local player surrendered, and every command applied, in order, with its frame.
	/// </summary>
	public class MatchEnd : ServiceMessages.MessageData
	{
		public string battleId = string.Empty;
		public int frame;
		public bool surrender;
		public List<PlayerCommand> commands = new List<PlayerCommand>();
	}
}
