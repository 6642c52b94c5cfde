/*
 * Base for per-object behaviours: each ticks in Update and copies its state to and from a
 * GameObjectState; Start, PostLoad and OnAdded are optional hooks.
 */
namespace Common
{
    public abstract class Component
    {
        public abstract void Update(float deltaTime);
        public abstract void SetState(Messages.GameObjectState state);
        public abstract void GetState(Messages.GameObjectState state);

        protected Component()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void PostLoad()
        {
        }

        public virtual void OnAdded()
        {

        }
    }
}
