/*
 * Drives one object's basic attack as a per-tick state machine. Each Update first picks or keeps a
 * target through FindEnemy, then moves Idle to Charging (or Continuous) to Recovering and back to
 * Idle, with one cooldown field timing whichever state is current. A completed charge lands
 * through PerformAttack as a projectile, an area hit or a single melee hit, all passed to
 * GameUtils.AttackUnit or the ProjectileComponent; a Continuous attack deals per-frame damage
 * instead. Stun or a running powerup aborts the attack, and an AutomaticComponent may take over
 * when an idle attack would start. PostLoad must run after SetState to turn the saved enemy id
 * back into an object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InGame.Utils;

namespace Common
{
    public class AttackComponent : Component
    {
        /// <summary>
        /// Set in Start; true only when the stats carry an area attack with a positive radius, so a
        /// zero radius falls back to the single-target melee hit.
        /// </summary>
        private bool haveAreaAttack;
        private GameObject gameObject;
        private Simulation simulation;
        private GameObject enemy;
        /// <summary>
        /// Seconds left in the current state; Update lowers it by deltaTime and each state change
        /// reloads it from charge, recover or attack_idle.
        /// </summary>
        private float cooldown;
        private State state;
        private PowerupComponent powerup;
        private MoveComponent move;
        private AutomaticComponent automatic;
        /// <summary>
        /// Id of the current enemy or -1; FindEnemy keeps it in step, and PostLoad uses it to find
        /// the enemy again after a state load.
        /// </summary>
        private int enemyID = -1;
        /// <summary>
        /// The attack_rate in force when the cooldown was last set; OnChangedAttackSpeed compares
        /// it with the current stats to rescale the cooldown.
        /// </summary>
        private float attackRate;

        public AttackComponent(GameObject gameObject, Simulation world)
        {
            this.gameObject = gameObject;
            simulation = world;
        }

        /// <summary>
        /// True in Charging, Continuous and Recovering, so a unit counts as attacking until its
        /// recovery ends.
        /// </summary>
        public bool Attacking
        {
            get { return state != State.Idle; }
        }

        public GameObject Enemy
        {
            get { return enemy; }
        }

        public bool HasEnemy
        {
            get { return Enemy != null; }
        }

        /// <summary>
        /// Caches sibling components, any of which may be null as the null checks elsewhere allow,
        /// and the starting attack rate.
        /// </summary>
        public override void Start()
        {
            var stats = gameObject.Stats;
            haveAreaAttack = stats.areaAttack != null && stats.areaAttack.radius > 0;

            powerup = gameObject.PowerupComponent;
            move = gameObject.MoveComponent;
            automatic = gameObject.AutomaticComponent;
            attackRate = stats.attack_rate;
        }

        public override void GetState(Messages.GameObjectState s)
        {
            s.attackState = new Messages.AttackComponentState();
            s.attackState.cooldown = cooldown;
            s.attackState.attackRate = attackRate;
            s.attackState.state = state;
            // An enemy with health 0 or less is saved as -1, so a reload does not target it.
            s.attackState.enemyID = enemy != null && enemy.health > 0 ? enemy.gameObjectId : -1;
        }

        public override void SetState(Messages.GameObjectState s)
        {
            cooldown = s.attackState.cooldown;
            state = s.attackState.state;
            enemyID = s.attackState.enemyID;
            attackRate = s.attackState.attackRate;
        }

        /// <summary>
        /// Runs after SetState, once all objects exist; if the saved id matches no object the id is
        /// reset to -1.
        /// </summary>
        public override void PostLoad()
        {
            enemy = simulation.GetObjectById(enemyID);
            if (enemy == null)
            {
                enemyID = -1;
            }
        }

        /// <summary>
        /// Keeps the share of the current state's time already used when attack speed changes.
        /// relAttackSpeed is old rate over new rate, expectedTime the state's length under the old
        /// rate and standardTime its length under the stats. Example: old rate 2, new rate 1,
        /// Charging with charge 1 gives rel 2, expectedTime 2 and standardTime 1, so a cooldown of
        /// 1 becomes 1 × 0.5 = 0.5.
        /// </summary>
        public void OnChangedAttackSpeed()
        {
            var stats = gameObject.Stats;
            var relAttackSpeed = attackRate / stats.attack_rate;
            if (relAttackSpeed != 1)
            {
                attackRate = stats.attack_rate;

                float expectedTime, standardTime;

                switch (state)
                {
                    case State.Charging:
                        expectedTime = stats.charge*relAttackSpeed;
                        standardTime = stats.charge;
                        break;
                    case State.Recovering:
                        expectedTime = stats.recover*relAttackSpeed;
                        standardTime = stats.recover;
                        break;
                    // Idle and Continuous both rescale against attack_idle.
                    default:
                        expectedTime = stats.attack_idle*relAttackSpeed;
                        standardTime = stats.attack_idle;
                        break;
                }

                // The remaining fraction is clamped to 0..1 before scaling, so the new cooldown
                // stays between zero and standardTime.
                cooldown = standardTime*Math.Max(0, Math.Min(1, cooldown/expectedTime));
            }
        }

        public override void Update(float deltaTime)
        {
            // The target is refreshed every tick, even while stunned, so enemy and enemyID are
            // current before any state decision.
            FindEnemy();

            // Returning here means the cooldown is not lowered while stunned or while a powerup
            // attacks.
            if (gameObject.stunCooldown > 0 || (powerup != null && powerup.Attacking))
            {
                AbortAttack();
                return;
            }

            var stats = gameObject.Stats;

            cooldown -= deltaTime;
            switch (state)
            {
                case State.Idle:
                    if (enemy != null && cooldown <= 0)
                    {
                        // OnAutoAttack returning true means the automatic power was deployed
                        // instead, so no basic charge starts and the unit stays Idle.
                        if (automatic == null || !automatic.OnAutoAttack())
                        {
                            Charge();
                        }
                    }
                    break;

                // Continuous never moves to Recovering on its own: damage is dealt every tick
                // while an enemy exists, and the cooldown is only reloaded with recover when it
                // runs out. Losing the enemy returns the unit to Idle.
                case State.Continuous:
                    if (enemy != null)
                    {
                        ContinuousDamage();
                    }
                    else
                    {
                        AbortAttack();
                    }
                    if (cooldown <= 0)
                    {
                        cooldown = stats.recover;
                    }
                    break;

                case State.Charging:
                    if (cooldown <= 0)
                    {
                        // The recover time is loaded before the outcome is decided, so if the
                        // enemy is gone the unit goes Idle yet still waits recover seconds before
                        // charging again.
                        cooldown = stats.recover;
                        if (enemy != null)
                        {
                            PerformAttack();
                        }
                        else
                        {
                            AbortAttack();
                        }
                    }
                    break;

                case State.Recovering:
                    if (cooldown <= 0)
                    {
                        // On leaving recovery, the wait before the next charge is attack_idle.
                        state = State.Idle;
                        cooldown = stats.attack_idle;
                        gameObject.DispatchEvent(new ViewEventArgs {type = "OnViewAttackIdle", powerType = PowerType.None});
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns to Idle without touching the cooldown; the idle view event fires only if an
        /// attack was in progress, so repeated calls while idle stay silent.
        /// </summary>
        public void AbortAttack()
        {
            var oldState = state;
            state = State.Idle;
            if (oldState != State.Idle)
            {
                gameObject.DispatchEvent(new ViewEventArgs {type = "OnViewAttackIdle", target = null, powerType = PowerType.None});
            }
        }

        /// <summary>
        /// While walking the range shrinks by hysteresis: range 5 and hysteresis 1 give 4 while
        /// walking and 5 otherwise.
        /// </summary>
        private float MoveRange(Messages.UnitStats stats)
        {
            return move == null || !move.Walking  ? stats.range : stats.range - stats.hysteresis;
        }

        public enum State
        {
            Idle,
            Charging,
            Recovering,
            Continuous
        }

        /// <summary>
        /// Called only when a charge completes with an enemy present; projectile_params selects the
        /// ranged path, and either path leaves the state as Recovering.
        /// </summary>
        private void PerformAttack()
        {
            var stats = gameObject.Stats;
            if (stats.projectile_params != null)
            {
                ProjectileAttack();
            }
            else
            {
                MeleeAttack();
            }
            state = State.Recovering;
        }

        /// <summary>
        /// An area attack centres on the enemy's position; otherwise one hit is built from
        /// hitParams. Damage is the original attack_rate times the current dps, so attack_rate 0.5
        /// and dps 40 give 20.
        /// </summary>
        private void MeleeAttack()
        {
            var stats = gameObject.Stats;
            if (haveAreaAttack)
            {
                AreaAttack(enemy.posx);
            }
            else
            {
                var attackParam = stats.hitParams.Copy();
            
                attackParam.damage = gameObject.StatsComponent.Original.attack_rate*stats.dps;
                attackParam.magic_damage = gameObject.StatsComponent.Original.attack_rate*stats.magic_dps;
                var context = new AttackContext(gameObject, enemy, simulation, attackParam);
                GameUtils.AttackUnit(context, true);
            }

            gameObject.DispatchEvent(new ViewEventArgs
            {
                type = "OnViewAttack",
                target = enemy,
                position = enemy.posx,
                lane = enemy.lane
            });

            var deployArgs = new ViewEventArgs
                {
                    type = "OnViewDeploy",
                    position = gameObject.posx,
                    target = gameObject,
                    lane = gameObject.lane
                };
            gameObject.DispatchEvent(deployArgs);
            deployArgs.parameters = new Dictionary<string, float> { { "elasticTarget", 0 } };
        }

        /// <summary>
        /// Builds a projectile from the projectile and hit parameters, with damage computed as in
        /// MeleeAttack, and fires it at the enemy through the ProjectileComponent, which this path
        /// expects to exist.
        /// </summary>
        private void ProjectileAttack()
        {
            var stats = gameObject.Stats;
            var projectileConfig = new ProjectileConfig
                {
                    parameters = stats.projectile_params.Copy(),
                    hitParams = stats.hitParams.Copy(),
                    powerId = stats.name,
                    statModifiers = stats.statModifiers,
                    influence = new Messages.Influence {
                        id = stats.name + "Proj",
                        side = InfluenceSide.Enemy,
                        type = (stats.areaAttack == null
                            ? InfluenceType.CastSpell
                            : InfluenceType.Area),
                        units = GameObjectType.All
                    }
                };
            projectileConfig.hitParams.damage = gameObject.StatsComponent.Original.attack_rate*stats.dps;
            projectileConfig.hitParams.magic_damage = gameObject.StatsComponent.Original.attack_rate*stats.magic_dps;
            // With shove_to_distance the shove target is an absolute position: this object's posx
            // plus shove_amount scaled by GameUtils.SpeedFactor.
            if (projectileConfig.hitParams.shove_to_distance)
            {
                projectileConfig.shoveToTarget = true;
                projectileConfig.shoveTarget = gameObject.posx + GameUtils.SpeedFactor(gameObject)*projectileConfig.hitParams.shove_amount;
            }
            else
            {
                projectileConfig.shoveToTarget = false;
            }
            // Both branches leave the influence as an Area type; with an area attack it spans the
            // area radius, otherwise it is limited to one unit within radius 1.
            if (stats.areaAttack != null)
            {
                projectileConfig.influence.type = InfluenceType.Area;
                projectileConfig.influence.radius = stats.areaAttack.radius;
            }
            else
            {
                projectileConfig.influence.type = InfluenceType.Area;
                projectileConfig.influence.count = 1;
                projectileConfig.influence.radius = 1;
            }
            gameObject.ProjectileComponent.Attack(enemy, PowerType.None, projectileConfig, 0, true);
        }

        /// <summary>
        /// Hits every living opposing object within areaAttack.radius of center, sorted by distance
        /// from this object rather than from center. The first gets areaAttack.first percent of the
        /// truncated base damage, the rest others percent: base 30 with first 100 and others 50
        /// gives 30, then 15 to each other target. Magic damage is split the same way.
        /// </summary>
        public void AreaAttack(float center)
        {
            var stats = gameObject.Stats;
            var original = gameObject.StatsComponent.Original;
            var enemies = FindAreaEnemies(center).OrderBy(o => Math.Abs(o.posx - gameObject.posx)).ToList();
            var maxDamage = (int)(original.attack_rate*stats.dps);
            var maxMagicDamage = (int)(original.attack_rate*stats.magic_dps);
            // The targets are listed once, before the first hit, so one that a hit kills does not
            // shift the others.
            for (var i = 0; i < enemies.Count(); i++)
            {
                var damage = i == 0 ? maxDamage*(stats.areaAttack.first/100f) : maxDamage*(stats.areaAttack.others/100f);
                var magicDamage = i == 0 ? maxMagicDamage*(stats.areaAttack.first/100f) : maxMagicDamage*(stats.areaAttack.others/100f);
                var attackParams = stats.hitParams.Copy();
                attackParams.damage = damage;
                attackParams.magic_damage = magicDamage;

                var context = new AttackContext(gameObject, enemies.ElementAt(i), simulation, attackParams);
                GameUtils.AttackUnit(context, true);
            }
        }

        /// <summary>
        /// Each call deals dps times Simulation.FrameTime, so dps 30 at a frame time of 0.05 gives
        /// 1.5, whatever deltaTime Update received.
        /// </summary>
        private void ContinuousDamage()
        {
            var stats = gameObject.Stats;
            var p = stats.hitParams.Copy();
            p.damage = stats.dps*Simulation.FrameTime;
            p.magic_damage = stats.magic_dps*Simulation.FrameTime;
            var ctx = new AttackContext(gameObject, enemy, simulation, p);
            GameUtils.AttackUnit(ctx, true);
        }

        /// <summary>
        /// The charge time also serves as the first wait of a Continuous attack before its cooldown
        /// switches to recover.
        /// </summary>
        private void Charge()
        {
            var stats = gameObject.Stats;
            state = stats.continuous ? State.Continuous : State.Charging;
            cooldown = stats.charge;
            gameObject.DispatchEvent("OnViewCharge", enemy);
        }

        /// <summary>
        /// Invokers search from 0 to the full range; other objects pass range/2 as both bounds, so
        /// range 4 gives 2 and 2, whose meaning rests on GameUtils.IsEnemyInRange. A current enemy
        /// still in range is kept unless the FirstInOrder candidate by InfluenceHelper.ClosestRule
        /// has a strictly smaller value, so ties keep it; otherwise a fresh search runs and may
        /// leave enemy null.
        /// </summary>
        private void FindEnemy()
        {
            var range = MoveRange(gameObject.Stats);
            bool invokerRange = gameObject.type == GameObjectType.Invoker;
            float rangeMax = invokerRange ? range : range/2;
            float rangeMin = invokerRange ? 0 : range/2;
            if (enemy != null && GameUtils.IsEnemyInRange(simulation.globals, enemy, gameObject, rangeMax, invokerRange, rangeMin))
            {
                var previousEnemyRule = InfluenceHelper.ClosestRule(enemy, gameObject.posx);

                float enemyEucManhDistance;
                var upcomingEnemy = GameUtils.FindEnemiesInRange(simulation.globals, simulation.GetObjects(), gameObject, rangeMax, invokerRange, rangeMin)
                                           .FirstInOrder(o => InfluenceHelper.ClosestRule(o, gameObject.posx),out enemyEucManhDistance);

                if (upcomingEnemy != null && enemyEucManhDistance < previousEnemyRule)
                {
                    enemy = upcomingEnemy;
                }
            }
            else
            {
                enemy = GameUtils.FindEnemiesInRange(simulation.globals, simulation.GetObjects(), gameObject, rangeMax, invokerRange, rangeMin)
                                 .FirstInOrder(o => InfluenceHelper.ClosestRule(o, gameObject.posx));
            }
            // Resynced every tick, so it is -1 whenever no enemy is held.
            enemyID = enemy == null ? -1 : enemy.gameObjectId;
        }

        /// <summary>
        /// Distance is measured along posx only, and the comparison is inclusive, so a target
        /// exactly at the radius is hit.
        /// </summary>
        private IEnumerable<GameObject> FindAreaEnemies(float center)
        {
            return PotentialTargets().Where(o => Math.Abs(center - o.posx)  <= gameObject.Stats.areaAttack.radius);
        }

        /// <summary>
        /// Any object of another team with positive health counts, whatever its type.
        /// </summary>
        private IEnumerable<GameObject> PotentialTargets()
        {
            return simulation.GetObjects().Where(o => o.team != gameObject.team && o.health > 0);
        }

        /// <summary>
        /// Unlike AbortAttack, drops to Idle without a view event and reports whether an attack was
        /// stopped.
        /// </summary>
        internal bool Interrupt()
        {
            if (Attacking)
            {
                state = State.Idle;
                return true;
            }
            return false;
        }
    }
}
