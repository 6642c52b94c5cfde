namespace Messages
{
	public class PowerupComponentState
	{
		public Common.PowerType charging;
		public float chargeTime;
		public float cooldown;
		public int playerId;
		public bool mustDieAfterPowerup;
	}
}
