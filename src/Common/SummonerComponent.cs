using System.Collections.Generic;
using System.Linq;

namespace Common {
    /// <summary>
    /// On the invoker: summons the army's heroes into the lanes, one hero of each slot at a time,
    /// and puts a slot on respawn cooldown (RESPAWN_TIME) when its hero dies.
    /// </summary>
    public class SummonerComponent : Component {
        /// <summary>
        /// The tier that unlocks the titan (Unit4); the other heroes come at tier 1.
        /// </summary>
        public const int TITAN_TIER = 2;

        private GameObject gameObject;
        private Simulation simulation;
        private List<float> cooldowns = new List<float> { 0, 0, 0, 0 };

        public int playerId;
        /// <summary>
        /// The army's unit ids: the invoker, then the heroes of slots Unit1-Unit4.
        /// </summary>
        public List<string> heroes = new List<string>();

        public SummonerComponent(GameObject gameObject, Simulation simulation) {
            this.gameObject = gameObject;
            this.simulation = simulation;
        }

        public static bool CanSummon(int tier, UnitType unitType) {
            return unitType == UnitType.Unit4 ? tier >= TITAN_TIER : unitType < UnitType.Unit4 && tier >= 1;
        }

        public bool HasCooldown(UnitType unitType) {
            return unitType <= UnitType.Unit4 && cooldowns[(int)unitType] > 0;
        }

        internal void StartCooldown(UnitType unitType) {
            if (unitType <= UnitType.Unit4) cooldowns[(int)unitType] = simulation.globals.Get("RESPAWN_TIME");
        }

        /// <summary>
        /// Puts the hero of a slot into a lane at the invoker's position, when the tier allows the
        /// slot, it is not on cooldown and its hero is not already fighting; else gives null.
        /// </summary>
        public GameObject Summon(UnitType unitType, int lane) {
            if (!CanSummon(gameObject.TierComponent.GetCurrentTier(), unitType) || HasCooldown(unitType) ||
                GetHero(unitType) != null) {
                return null;
            }
            var hero = simulation.Create(heroes[1 + (int)unitType], gameObject.team, lane, gameObject.posx, gameObject.owner, unitType);
            hero.PowerupComponent.playerId = playerId;
            return hero;
        }

        /// <summary>
        /// The player's hero of that slot while it fights (slot Invoker: the invoker); else null.
        /// </summary>
        public GameObject GetHero(UnitType unitType) {
            return unitType == UnitType.Invoker ? gameObject : simulation.GetObjectsOfTeam(gameObject.team)
                .FirstOrDefault(o => o.unitType == unitType && o.PowerupComponent.playerId == playerId);
        }

        public override void Update(float deltaTime) {
            for (var i = 0; i < cooldowns.Count; i++) {
                if (cooldowns[i] > 0) cooldowns[i] -= deltaTime;
            }
        }

        public override void SetState(Messages.GameObjectState s) {
            playerId = s.summonerState.playerId;
            heroes = new List<string>(s.summonerState.heroes);
            cooldowns = new List<float>(s.summonerState.cooldowns);
        }

        public override void GetState(Messages.GameObjectState s) {
            s.summonerState = new Messages.SummonerComponentState {
                playerId = playerId, heroes = new List<string>(heroes), cooldowns = new List<float>(cooldowns)
            };
        }
    }
}
