/*
 * Holds an object's mana, capped at 4, and a supercharge capped at the active power's cost. While
 * below the cap, Update refills mana at the summed mana_reload_rate of all the team's objects with
 * stats, scaled by a multiplier. Kills and damage to an enemy invoker add mana, and kills add
 * supercharge when SuperChargeEnabled. Callers check with Has and spend with Drain.
 */
using System;
using System.Linq;

namespace Common
{
    public class ManaComponent : Component
    {
        private const float MAX_MANA = 4;
        private Simulation simulation;
        private GameObject gameObject;

        private float mana;
        private float manaReloadMultiplier = 1;
        private float maxSuperCharge;
        private float superCharge;


        public ManaComponent(Simulation simulation, GameObject gameObject, Messages.UnitDescription description)
        {
            this.simulation = simulation;
            this.gameObject = gameObject;
            // Without an active power the cap is 0, so supercharge cannot grow.
            maxSuperCharge = description.active != null ? description.active.cost : 0;
        }

        public override void Update(float deltaTime)
        {
            if (mana < MAX_MANA)
            {
                var manaReload =
                    simulation.GetObjectsOfTeam(gameObject.team)
                              .Where(u => u.Stats != null)
                              .Sum(u => u.Stats.mana_reload_rate);
                // For example reload rates 0.2 and 0.3, multiplier 1 and deltaTime 0.1 give 0.05
                // mana; IncreaseMana clamps at MAX_MANA.
                IncreaseMana(manaReload*manaReloadMultiplier*deltaTime);
            }
        }

        public override void SetState(Messages.GameObjectState s)
        {
            mana = s.manaState.mana;
            superCharge = s.manaState.superCharge;
            manaReloadMultiplier = s.manaState.manaReloadMultiplier;
        }

        public override void GetState(Messages.GameObjectState s)
        {
            s.manaState = new Messages.ManaComponentState();
            s.manaState.mana = mana;
            s.manaState.superCharge = superCharge;
            s.manaState.manaReloadMultiplier = manaReloadMultiplier;
        }

        public float Mana
        {
            get { return mana; }
        }

        public float SuperCharge
        {
            get { return superCharge; }
        }

        internal bool Has(float amount, bool fromSuperCharge = false)
        {
            return amount <= (fromSuperCharge ? superCharge : mana);
        }

        internal bool Drain(float amount, bool fromSuperCharge = false)
        {
            return (fromSuperCharge) ? DrainSuperCharge(amount) : DrainMana(amount);
        }

        /// <summary>
        /// Insufficient mana leaves it unchanged and returns false; DrainSuperCharge follows the
        /// same rule.
        /// </summary>
        internal bool DrainMana(float amount)
        {
            if (amount > mana)
            {
                return false;
            }
            mana = Math.Max(0, mana - amount);
            return true;
        }

        internal bool DrainSuperCharge(float amount)
        {
            if (amount > superCharge)
            {
                return false;
            }
            superCharge = Math.Max(0, superCharge - amount);
            return true;
        }

        public void IncreaseMana(float amount)
        {
            mana = Math.Min(MAX_MANA, mana + amount);
        }

        private void IncreaseSuperCharge(float amount)
        {
            // Does nothing while the powerup cannot deploy its active power.
            if (SuperChargeEnabled)
            {
                superCharge = Math.Min(maxSuperCharge, superCharge + amount);
                Logger.LogInfo(string.Format("[#{3,0000}] Team {2} got {0} supercharge -> {1}", amount, superCharge, gameObject.team, simulation.GetFrame()), Logger.Level.Medium);
            }
        }

        internal void SetReloadMultiplier(float manaReloadMultiplier)
        {
            this.manaReloadMultiplier = manaReloadMultiplier;
        }

        /// <summary>
        /// Grants mana for each tenth of the invoker's max hp crossed. With hp 1000 a tenth is 100;
        /// a hit from 850 to 640 moves from part 8 to part 6, so 2 ×
        /// MANA_ON_INVOKER_TENTH_FRACTION_DESTROY is added.
        /// </summary>
        internal void OnDamagedEnemyUnit(AttackContext context, float prevHP)
        {
            var livingComponent = context.enemy.LivingComponent;
            if (context.enemy.type == GameObjectType.Invoker && livingComponent != null)
            {
                var divPart = context.enemy.Stats.hp/10;
                var prevPart = (int) (prevHP/divPart);
                var part = (int) (livingComponent.health/divPart);
                if (prevPart > part)
                {
                    IncreaseMana((prevPart - part)*context.simulation.globals.Get("MANA_ON_INVOKER_TENTH_FRACTION_DESTROY"));
                }
            }
        }

        /// <summary>
        /// Enemy types other than Tower, Minion and Unit give nothing.
        /// </summary>
        internal void OnDestroyEnemyUnit(AttackContext context)
        {
            switch (context.enemy.type)
            {
                case GameObjectType.Tower:
                    IncreaseMana(context.simulation.globals.Get("MANA_ON_TOWER_DESTROY"));
                    IncreaseSuperCharge(context.simulation.globals.Get("SUPERCHARGE_ON_KILL_TOWER"));
                    break;
                case GameObjectType.Minion:
                    IncreaseMana(context.simulation.globals.Get("MANA_ON_MINION_DESTROY"));
                    IncreaseSuperCharge(context.simulation.globals.Get("SUPERCHARGE_ON_KILL_MINION"));
                    break;
                case GameObjectType.Unit:
                    // unitType Unit4 selects the titan keys for both mana and supercharge.
                    IncreaseMana(context.simulation.globals.Get(context.enemy.unitType == UnitType.Unit4 ? "MANA_ON_TITAN_DESTROY" : "MANA_ON_UNIT_DESTROY"));
                    IncreaseSuperCharge(context.simulation.globals.Get(context.enemy.unitType == UnitType.Unit4 ? "SUPERCHARGE_ON_KILL_TITAN" : "SUPERCHARGE_ON_KILL_UNIT"));
                    // While supercharge is below its cap, one extra portion is added for every
                    // UnitType value on cooldown in each same-team invoker's SummonerComponent, so
                    // two types on cooldown give 2 × SUPERCHARGE_EXTRA_PER_DEAD.
                    if (superCharge < maxSuperCharge && SuperChargeEnabled)
                    {
                        var deadCount = 0;
                        foreach (var invoker in simulation.GetObjects().Where(o => o.unitType == UnitType.Invoker && o.team == gameObject.team && o.SummonerComponent != null).Select(i => i.SummonerComponent))
                        {
                            foreach (var i in Enum.GetValues(typeof (UnitType)))
                            {
                                if (invoker.HasCooldown((UnitType) i))
                                {
                                    ++deadCount;
                                }
                            }
                        }
                        IncreaseSuperCharge(deadCount * context.simulation.globals.Get("SUPERCHARGE_EXTRA_PER_DEAD"));
                    }
                    break;
            }
                
        }

        public bool SuperChargeEnabled
        {
            get { return gameObject.PowerupComponent != null && gameObject.PowerupComponent.CanDeployActive(); }
        }
    }
}
