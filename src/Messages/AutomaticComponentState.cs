/*
 * Saved cooldown, timeSinceLastAttack and the attacked, attack, cooldownActive, once and
 * triggeredOnDeath flags.
 */
namespace Messages
{
	public class AutomaticComponentState
	{
		public float cooldown;
		public float timeSinceLastAttack;
		public bool attacked;
		public bool attack;
		public bool cooldownActive;
		public bool once;
		public bool triggeredOnDeath;
	}
}
