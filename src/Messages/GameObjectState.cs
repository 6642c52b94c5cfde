namespace Messages
{
	/// <summary>
	/// One object's snapshot: what it is (enough to build it again from content) and the state of
	/// each of its components (null for a component it has not).
	/// </summary>
	public class GameObjectState : ServiceMessages.MessageData
	{
		public int gameObjectId;
		public string unitId = string.Empty;
		public Common.PlayerTeam team;
		public string owner = string.Empty;
		public Common.UnitType unitType;
		public int lane;
		public float posx;
		public AttackComponentState attackState;
		public AutomaticComponentState automaticState;
		public BonusComponentState bonusState;
		public LivingComponentState livingState;
		public ManaComponentState manaState;
		public PowerupComponentState powerupState;
		public MoveComponentState moveState;
		public SummonerComponentState summonerState;
		public ScoreComponentState scoreState;
		public ProjectileComponentState projectileState;
		public ShieldComponentState shieldState;
		public StatsComponentState statsState;
	}
}
