namespace Messages
{
	/// <summary>
	/// An attack that hits every enemy within radius: the nearest takes first percent of the damage,
	/// the others others percent.
	/// </summary>
	public class AreaAttack
	{
		public float radius;
		public float first;
		public float others;
	}
}
