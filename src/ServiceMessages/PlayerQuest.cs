using System.Collections.Generic;

namespace ServiceMessages
{
	/// <summary>
	/// A quest the player has: its id in the content's quests, and one entry per stage.
	/// </summary>
	public class PlayerQuest : MessageData
	{
		public string id = string.Empty;
		public List<QuestStage> stages = new List<QuestStage>();
		// When the quest was given (a StringDate); the next one is ready the quest's timeNext hours later.
		public string timestamp = string.Empty;
		public bool locked;
		public bool seenNextReady;
	}
}
