namespace Messages
{
	/// <summary>
	/// A bonus the simulation is about to spawn: the row key of the battle content's bonuses, the
	/// unit, where it appears, and the time left of originalTime.
	/// </summary>
	public class SpawnBonusTask : ServiceMessages.MessageData
	{
		public int key;
		public string unitId = string.Empty;
		public int lane;
		public float posx;
		public float originalTime;
		public float time;

		public UnitDescription description
		{
			get { return CoreContent.Units[unitId]; }
		}

		internal SpawnBonusTask Copy()
		{
			return CopyAs<SpawnBonusTask>();
		}
	}
}
