namespace Messages
{
	/// <summary>
	/// What the simulation builds for a content unit id: its kind, the bonus it is (Pickup,
	/// BreakBonus or ControlBonus; empty for others), its stats and its powers (either may be null).
	/// </summary>
	public class UnitDescription
	{
		public Common.GameObjectType type;
		public string bonus;
		public UnitStats stats;
		public UnitPower active;
		public UnitPower automatic;
	}
}
