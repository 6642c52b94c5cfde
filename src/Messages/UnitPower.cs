using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// A power: after charge seconds it hits whom its influence affects with hitParams. An active
	/// power costs cost mana and waits cooldown before the next; an automatic one fires when its
	/// trigger expression is above 0.
	/// </summary>
	public class UnitPower
	{
		public string id;
		public string trigger;
		public float cooldown;
		public float cost;
		public float charge;
		/// <summary>
		/// The time the power bar takes after the power, when the power has one.
		/// </summary>
		public float recover;
		public Influence influence;
		public Influence projectile_influence;
		public HitParams hitParams;
		public List<string> parameters = new List<string>();
	}
}
