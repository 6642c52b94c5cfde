using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// The army's unit ids (the invoker first) and the respawn time left of each hero slot.
	/// </summary>
	public class SummonerComponentState
	{
		public int playerId;
		public List<string> heroes = new List<string>();
		public List<float> cooldowns = new List<float>();
	}
}
