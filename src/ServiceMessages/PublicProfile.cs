using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// What other players see of a player. A null clan means no clan.
	/// </summary>
	public class PublicProfile : MessageData
	{
		public string id = string.Empty;
		public string username = string.Empty;
		public string usercode = string.Empty;
		public string avatar = string.Empty;
		public string flag = string.Empty;
		public int rank;
		public int season;
		public double elo;
		public List<string> last_wins = new List<string>();
		public PlayerClan clan;
		public int xp;
		public bool is_online;
	}
}
