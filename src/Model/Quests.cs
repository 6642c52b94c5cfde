using System;
using System.Linq;
using Lanes;
using ServiceMessages;

namespace Model
{
	/// <summary>
	/// The player's quests.
	/// </summary>
	public static class Quests
	{
		/// <summary>
		/// A new quest of the content's quest of that id for the player, its stages not completed;
		/// null when the content has no such quest. A player's quest keeps no parameter values, so
		/// profile and random are not read (QuestParameters.Type names no kind).
		/// </summary>
		public static PlayerQuest CreateQuest(MetaContentParser content, string id, PlayerProfileData profile, Random random)
		{
			Quest quest;
			if (id == null || !content.quests.TryGetValue(id, out quest))
			{
				return null;
			}
			return new PlayerQuest { id = quest.id, stages = quest.stages.Select(stage => new QuestStage()).ToList() };
		}
	}
}
