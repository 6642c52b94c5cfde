/*
 * The four fields MoveComponent.GetState writes and SetState reads back.
 */
namespace Messages
{
	public class MoveComponentState
	{
		public bool walking;
		public bool shoved;
		public float shoveTarget;
		public float shoveSpeed;
	}
}
