namespace Messages
{
	/// <summary>
	/// Who a power or a projectile affects: the kinds of units, on which side, the closest one or
	/// all within radius (at most count of them when count is above 0).
	/// </summary>
	public class Influence
	{
		public string id;
		public Common.InfluenceSide side;
		public Common.InfluenceType type;
		public Common.GameObjectType units;
		public float radius;
		public int count;
	}
}
