using Lanes;

namespace Model
{
	/// <summary>
	/// The achievements' rules.
	/// </summary>
	public static class Achievements
	{
		/// <summary>
		/// The value at which the achievement is completed.
		/// </summary>
		public static int GetGoal(Achievement achievement, MetaContentParser content)
		{
			return achievement.goal;
		}

		/// <summary>
		/// The same for the player's progress in one: its content's goal.
		/// </summary>
		public static int GetGoal(ServiceMessages.Achievement achievement, MetaContentParser content)
		{
			return GetGoal(content.achievements[achievement.id], content);
		}
	}
}
