namespace Messages
{
	/// <summary>
	/// A player of a match: who it is, how it plays it, and its army (the invoker, then the heroes
	/// of slots Unit1-Unit4).
	/// </summary>
	public class PlayerConfig : ServiceMessages.MessageData
	{
		public ServiceMessages.PublicProfile profile = new ServiceMessages.PublicProfile();
		public PlayerConnection connection = new PlayerConnection();
		public ServiceMessages.Army army = new ServiceMessages.Army();
		// The invoker's starting health; 0 takes the content's (in a clan boss fight, the boss's life).
		public int health;
	}
}
