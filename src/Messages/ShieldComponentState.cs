/*
 * Saved shield amount as a single float field.
 */
namespace Messages
{
	public class ShieldComponentState
	{
		public float shield;
	}
}
