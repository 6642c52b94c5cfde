namespace Messages
{
	/// <summary>
	/// What one hit does to its target: damage (magic damage is lowered by magic_resistance), heal,
	/// stun, and a shove back by shove_amount at shove_speed.
	/// </summary>
	public class HitParams
	{
		public float damage;
		public float magic_damage;
		public float heal;
		public float stun_time;
		public float shove_speed;
		public float shove_amount;
		public bool shield_piercing;
		public bool shove_to_distance;

		public HitParams Copy()
		{
			return (HitParams)MemberwiseClone();
		}
	}
}
