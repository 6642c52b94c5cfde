using System.Collections.Generic;
using Lanes;
using ServiceMessages;

namespace Model
{
	/// <summary>
	/// The parameters of a quest template: a text names the i-th one as "{i}".
	/// </summary>
	public static class QuestParameters
	{
		/// <summary>
		/// The kinds of parameter a quest template declares (Quest.parameters); the content's quests
		/// declare none, so it names no kind.
		/// </summary>
		public enum Type
		{
		}

		/// <summary>
		/// The text with each "{i}" replaced by the value of parameters[i]; a null text stays null.
		/// </summary>
		public static string Apply(string text, List<QuestParameter> parameters, MetaContentParser content, PlayerProfileData profile)
		{
			if (text == null)
			{
				return null;
			}
			for (int i = 0; i < parameters.Count; i++)
			{
				text = text.Replace("{" + i + "}", parameters[i].value);
			}
			return text;
		}
	}
}
