using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// A running battle's snapshot: its frame, the next object id, every live object and the
	/// bonuses about to spawn.
	/// </summary>
	public class SimulationState : ServiceMessages.MessageData
	{
		public int frame;
		public int nextId;
		public List<GameObjectState> objects = new List<GameObjectState>();
		public List<SpawnBonusTask> bonusTasks = new List<SpawnBonusTask>();
	}
}
