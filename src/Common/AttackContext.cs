namespace Common {
    /// <summary>
    /// One hit: who hits (null for regeneration, burns and bonuses), who is hit, and what the hit
    /// does (the receiving side may lower it).
    /// </summary>
    public class AttackContext {
        public GameObject attacker;
        public GameObject enemy;
        public Simulation simulation;
        public Messages.HitParams hitParams;

        public AttackContext(GameObject attacker, GameObject enemy, Simulation simulation, Messages.HitParams hitParams) {
            this.attacker = attacker;
            this.enemy = enemy;
            this.simulation = simulation;
            this.hitParams = hitParams;
        }
    }
}
