/*
 * Saved attack state: cooldown, attackRate, AttackComponent.State and enemyID.
 */
namespace Messages
{
	public class AttackComponentState
	{
		public float cooldown;
		public float attackRate;
		public Common.AttackComponent.State state;
		public int enemyID;
	}
}
