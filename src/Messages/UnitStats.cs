using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// A unit's battle stats (times in seconds, distances in lane units). range is the reach across
	/// the unit, half in front and half behind; an invoker reaches range in front.
	/// </summary>
	public class UnitStats
	{
		public string name;
		public int hp;
		public float hp_regen;
		public float dps;
		public float magic_dps;
		public float magic_resistance;
		public float attack_rate;
		public float charge;
		public float recover;
		public float attack_idle;
		public bool continuous;
		public float range;
		public float hysteresis;
		public float speed;
		public float shield;
		public float radius;
		public float mana_reload_rate;
		public AreaAttack areaAttack;
		public ProjectileParams projectile_params;
		public HitParams hitParams;
		public List<StatModifier> statModifiers = new List<StatModifier>();

		public UnitStats Copy()
		{
			return (UnitStats)MemberwiseClone();
		}
	}
}
