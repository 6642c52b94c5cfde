using System;

namespace ServiceMessages
{
	/// <summary>
	/// Match scores added up since started.
	/// </summary>
	public class AccumulatedScore : MessageData
	{
		public int score;
		public DateTime started;
		public int last_box;
	}
}
