namespace Messages
{
	/// <summary>
	/// A change of one stat for time seconds: sum is added, factor is a percentage.
	/// </summary>
	public class StatModifier
	{
		public string field;
		public float sum;
		public float factor;
		public float time;
	}
}
