using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// The unit ids a player takes into a battle: the invoker, then the heroes of slots Unit1-Unit4.
	/// </summary>
	public class Army : MessageData
	{
		public List<string> heroes = new List<string>();
	}
}
