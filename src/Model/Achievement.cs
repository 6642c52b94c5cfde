using System.Diagnostics;

namespace Model
{
	/// <summary>
	/// An achievement of the content (achievements): the value the player reaches it at.
	/// </summary>
	[DebuggerDisplay("{id}")]
	public class Achievement
	{
		public string id;
		public string name;
		public int goal;
	}
}
