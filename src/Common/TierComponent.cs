namespace Common {
    /// <summary>
    /// On the invoker: its tier, 1 at the start and one more every TIER_TIME seconds of the match.
    /// </summary>
    public class TierComponent : Component {
        private Simulation simulation;

        public TierComponent(Simulation simulation) {
            this.simulation = simulation;
        }

        public int GetCurrentTier() {
            return 1 + (int)(simulation.GetFrame() * Simulation.FrameTime / simulation.globals.Get("TIER_TIME"));
        }

        public override void Update(float deltaTime) {
        }

        public override void SetState(Messages.GameObjectState state) {
        }

        public override void GetState(Messages.GameObjectState state) {
        }
    }
}
