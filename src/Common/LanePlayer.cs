using ServiceMessages;

namespace Common {
    /// <summary>
    /// A match participant: its id, side, the army it plays (unit ids, the invoker first) and its
    /// profile.
    /// </summary>
    public class LanePlayer {
        private int id;
        private PlayerTeam team;
        private Army army;
        private PlayerProfileData profile;

        public LanePlayer(int id, PlayerTeam team, Army army, PlayerProfileData profile) {
            this.id = id;
            this.team = team;
            this.army = army;
            this.profile = profile;
        }

        public int GetId() {
            return id;
        }

        public PlayerTeam GetTeam() {
            return team;
        }

        public Army GetArmy() {
            return army;
        }

        public PlayerProfileData GetProfile() {
            return profile;
        }
    }
}
