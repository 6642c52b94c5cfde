namespace Common {
    /// <summary>
    /// On the invoker: the player's stars, one for each enemy tower or invoker destroyed.
    /// </summary>
    public class ScoreComponent : Component {
        private int score;

        public int GetScore() {
            return score;
        }

        internal void AddStar() {
            score++;
        }

        public override void Update(float deltaTime) {
        }

        public override void SetState(Messages.GameObjectState s) {
            score = s.scoreState.score;
        }

        public override void GetState(Messages.GameObjectState s) {
            s.scoreState = new Messages.ScoreComponentState { score = score };
        }
    }
}
