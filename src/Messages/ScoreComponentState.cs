/*
 * Saved score value as a single integer field.
 */
namespace Messages
{
	public class ScoreComponentState
	{
		public int score;
	}
}
