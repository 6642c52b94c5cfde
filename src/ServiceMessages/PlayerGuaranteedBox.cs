using System;

namespace ServiceMessages
{
	/// <summary>
	/// The guaranteed box on offer to the player: its id in the content's guaranteedBoxes (0 = none
	/// yet) and when it was given.
	/// </summary>
	public class PlayerGuaranteedBox : MessageData
	{
		public int id;
		public DateTime started;
	}
}
