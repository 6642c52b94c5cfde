/*
 * Saved health plus the stun, evasion and unstoppable timers.
 */
namespace Messages
{
	public class LivingComponentState
	{
		public float health;
		public float stunCooldown;
		public float evasionTime;
		public float unstoppableTime;
	}
}
