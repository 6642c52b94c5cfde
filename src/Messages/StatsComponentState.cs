/*
 * Saved stat modifiers; a new state starts with an empty list.
 */
using System.Collections.Generic;

namespace Messages
{
	public class StatsComponentState
	{
		public List<StatModifier> modifiers = new List<StatModifier>();
	}
}
