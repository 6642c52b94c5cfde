namespace Messages
{
	/// <summary>
	/// value1 and value2 hold what the kind of bonus keeps (the two pools of a break bonus; the
	/// control and the custodian's id of a control bonus).
	/// </summary>
	public class BonusComponentState
	{
		public bool claimed;
		public int claimerId;
		public float value1;
		public float value2;
	}
}
