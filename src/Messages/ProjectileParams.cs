namespace Messages
{
	/// <summary>
	/// How a ranged unit's projectile flies (lane units per second).
	/// </summary>
	public class ProjectileParams
	{
		public float speed;

		public ProjectileParams Copy()
		{
			return (ProjectileParams)MemberwiseClone();
		}
	}
}
