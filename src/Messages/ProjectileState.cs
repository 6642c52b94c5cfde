namespace Messages
{
	/// <summary>
	/// A projectile in flight: its target (and where the target was, for when it is gone), the time
	/// left, and what it does on impact.
	/// </summary>
	public class ProjectileState
	{
		public int targetId;
		public float targetPosx;
		public int lane;
		public float time;
		public HitParams hitParams;
		public System.Collections.Generic.List<StatModifier> statModifiers;
		public Influence influence;
		public bool shoveToTarget;
		public float shoveTarget;
	}
}
