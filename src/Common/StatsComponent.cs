namespace Common {
    /// <summary>
    /// A unit's stats from content. Nothing modifies them yet, so the current stats are the
    /// original ones.
    /// </summary>
    public class StatsComponent : Component {
        public StatsComponent(Messages.UnitStats original) {
            Original = original;
        }

        public Messages.UnitStats Original { get; private set; }

        public Messages.UnitStats Stats {
            get { return Original; }
        }

        public override void Update(float deltaTime) {
        }

        public override void SetState(Messages.GameObjectState state) {
        }

        public override void GetState(Messages.GameObjectState state) {
        }
    }
}
