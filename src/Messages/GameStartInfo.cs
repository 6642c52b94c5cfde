using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// A match as the server starts it: its id, its mode, the cinematic played before it (empty
	/// for none; "&lt;boss&gt;" and a boss fight id for a boss's), the seed of a bot's choices, and
	/// the players, in the order their invokers are put in the simulation.
	/// </summary>
	public class GameStartInfo : ServiceMessages.MessageData
	{
		public string battleId = string.Empty;
		public EGameMode mode;
		public string cinematic = string.Empty;
		public int seed;
		public List<PlayerConfig> playersConfig = new List<PlayerConfig>();
	}
}
