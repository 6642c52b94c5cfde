/*
 * Saved mana, superCharge and manaReloadMultiplier values of one component.
 */
namespace Messages
{
	public class ManaComponentState
	{
		public float mana;
		public float superCharge;
		public float manaReloadMultiplier;
	}
}
