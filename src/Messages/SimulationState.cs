using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// A running battle's snapshot: its frame, the next object id and every live object.
	/// </summary>
	public class SimulationState : ServiceMessages.MessageData
	{
		public int frame;
		public int nextId;
		public List<GameObjectState> objects = new List<GameObjectState>();
	}
}
