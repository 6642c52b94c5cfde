using System;
using System.Collections.Generic;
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
		/// null when the content has no such quest. The quest is made with no parameters, so random
		/// draws nothing (QuestParameters.Type names no kind).
		/// </summary>
		public static PlayerQuest CreateQuest(MetaContentParser content, string id, PlayerProfileData profile, Random random)
		{
			Quest template;
			if (id == null || !content.quests.TryGetValue(id, out template))
			{
				return null;
			}
			Quest quest = template.Instantiate(content, profile, new List<QuestParameter>());
			return new PlayerQuest { id = quest.id, stages = quest.stages.Select(stage => new QuestStage()).ToList() };
		}
	}
}
