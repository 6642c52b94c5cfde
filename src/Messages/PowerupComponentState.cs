/*
 * Saved power state: charging type, phase, depth, repeatCount, timeLeft, cooldown, playerId and
 * mustDieAfterPowerup.
 */
namespace Messages
{
	public class PowerupComponentState
	{
		public Common.PowerType charging;
		public Common.PowerupComponent.State state;
		public int depth;
		public int repeatCount;
		public float timeLeft;
		public float cooldown;
		public int playerId;
		public bool mustDieAfterPowerup;
	}
}
