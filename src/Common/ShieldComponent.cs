namespace Common {
    /// <summary>
    /// A unit's shield, Stats.shield points at the start: it takes a hit's damage before health,
    /// unless the hit is shield piercing.
    /// </summary>
    public class ShieldComponent : Component {
        public float shield;

        public ShieldComponent(float shield) {
            this.shield = shield;
        }

        public override void Update(float deltaTime) {
        }

        public override void SetState(Messages.GameObjectState s) {
            shield = s.shieldState.shield;
        }

        public override void GetState(Messages.GameObjectState s) {
            s.shieldState = new Messages.ShieldComponentState { shield = shield };
        }
    }
}
