/*
 * Deploys an object's automatic power when a trigger expression evaluates above zero.
 * TriggerConditionMeet replaces the trigger string's tokens (distances, hp, timers, attack flags,
 * once) with numbers, and MathEvaluator evaluates the result. Triggers containing autoattack fire
 * only from OnAutoAttack, which AttackComponent calls when an idle attack would start; onDied
 * triggers fire from OnUnitDied; the rest are checked every Update. Each deploy charges the
 * PowerupComponent and restarts the cooldown.
 */
using System;
using System.Globalization;
using System.Linq;


namespace Common
{
    public class AutomaticComponent : Component
    {
        /// <summary>
        /// Set by OnAttack and cleared at the end of every TriggerConditionMeet call, so each hit
        /// counts for one evaluation only.
        /// </summary>
        private bool attack;
        private bool attacked;
        private bool triggeredOnDeath;
        private GameObject gameObject;
        private PowerupComponent powerupComponent;
        private AttackComponent attackComponent;
        private Messages.UnitPower automatic;
        private float cooldown;
        private bool deployOnAutoAttack;
        private float timeSinceLastAttack;
        private MoveComponent moveComponent;
        /// <summary>
        /// False at start for autoattack triggers, so their cooldown stays frozen until the first
        /// OnAutoAttack call; other triggers count down from the start.
        /// </summary>
        private bool cooldownActive;
        private Simulation simulation;
        /// <summary>
        /// Set by the first Deploy; the once token reads 1 until then and 0 after.
        /// </summary>
        private bool once;

        public AutomaticComponent(GameObject gameObject, Simulation simulation, Messages.UnitPower automatic)
        {
            this.gameObject = gameObject;
            this.simulation = simulation;
            this.automatic = automatic;
        }

        public override void Start()
        {
            deployOnAutoAttack = automatic.trigger.ToLower().Contains("autoattack");
            cooldownActive = !deployOnAutoAttack;

            powerupComponent = gameObject.PowerupComponent;
            attackComponent = gameObject.AttackComponent;
            moveComponent = gameObject.MoveComponent;
            cooldown = automatic.cooldown;
        }

        /// <summary>
        /// The cooldown must drop strictly below zero before an Update-driven deploy. Update and
        /// Deploy use powerupComponent without a null check, so this component expects one.
        /// </summary>
        public override void Update(float deltaTime)
        {
            if (cooldownActive)
            {
                cooldown -= deltaTime;
            }
            // timeSinceLastAttack grows only while neither the basic attack nor the powerup is
            // attacking, and resets to 0 otherwise.
            if (attackComponent == null || !attackComponent.Attacking && !powerupComponent.Attacking)
            {
                timeSinceLastAttack += deltaTime;
            }
            else
            {
                timeSinceLastAttack = 0;
            }
            if (!powerupComponent.Attacking && !Retreating && cooldown < 0 && !deployOnAutoAttack && TriggerConditionMeet(automatic.trigger))
            {
                Deploy();
            }
        }

        public void OnAttack(AttackContext context)
        {
            if (context.attacker == gameObject)
            {
                attack = true;
            }
            if (context.enemy == gameObject)
            {
                attacked = true;
            }
        }

        public bool OnAutoAttack()
        {
            if (!deployOnAutoAttack)
            {
                return false;
            }
            cooldownActive = true;
            // "autoattack" (in any case, as Start finds it) is replaced by 1 so the rest of the
            // expression decides.
            if (cooldown < 0 && !Retreating && TriggerConditionMeet(automatic.trigger.Replace("autoattack", "1", StringComparison.OrdinalIgnoreCase)))
            {
                Deploy();
                return true;
            }
            return false;
        }

        internal bool OnUnitDied()
        {
            // triggeredOnDeath limits this to one deploy per object; the onDied match is
            // case-sensitive, unlike the autoattack token.
            if (cooldown < 0 && !Retreating && automatic.trigger.Contains("onDied") && !triggeredOnDeath && TriggerConditionMeet(automatic.trigger.Replace("onDied", "1")))
            {
                triggeredOnDeath = true;
                Deploy();
                return true;
            }
            return false;
        }

        private void Deploy()
        {
            powerupComponent.Charge(PowerType.Automatic);
            cooldown = automatic.cooldown;
            once = true;
        }

        private bool Retreating
        {
            get { return moveComponent != null && moveComponent.Retreating; }
        }

        /// <summary>
        /// Order matters: hpFactor is replaced before hp and onAttacked before onAttack, since each
        /// shorter token is a prefix of the longer. Replace is case-sensitive, so targetDistance
        /// does not match inside projectileTargetDistance. Values get two decimals in invariant
        /// culture: health 50 of hp 200 gives hpFactor 0.25. Without a LivingComponent, notEvading
        /// is left unreplaced.
        /// </summary>
        public bool TriggerConditionMeet(string trigger)
        {
            if (automatic.influence != null && trigger.Contains("targetDistance"))
            {
                trigger = trigger.Replace("targetDistance", NearestTargetDistance(automatic.influence).ToString("0.00", CultureInfo.InvariantCulture));
            }
            if (automatic.projectile_influence != null && trigger.Contains("projectileTargetDistance"))
            {
                trigger = trigger.Replace("projectileTargetDistance", NearestTargetDistance(automatic.projectile_influence).ToString("0.00", CultureInfo.InvariantCulture));
            }

            trigger = trigger.Replace("timeSinceLastAttack", timeSinceLastAttack.ToString("0.00", CultureInfo.InvariantCulture));
            trigger = trigger.Replace("hpFactor", (gameObject.health / gameObject.Stats.hp).ToString("0.00", CultureInfo.InvariantCulture));
            trigger = trigger.Replace("hp", gameObject.health.ToString("0.00", CultureInfo.InvariantCulture));
            if (gameObject.LivingComponent != null && trigger.Contains("notEvading"))
            {
                trigger = trigger.Replace("notEvading", gameObject.LivingComponent.evasionTime <= 0 ? "1" : "0");
            }
            trigger = trigger.Replace("once", once ? "0" : "1");
            trigger = trigger.Replace("onAttacked", attacked ? "1" : "0");
            trigger = trigger.Replace("onAttack", attack ? "1" : "0");
            attack = false;
            attacked = false;
            return InGame.Utils.MathEvaluator.Evaluate(trigger) > 0;
        }

        /// <summary>
        /// With no target found the lane length is returned, so distance conditions read the target
        /// as far away.
        /// </summary>
        private float NearestTargetDistance(Messages.Influence influence)
        {
            var closestTarget = InfluenceHelper.FindClosestTarget(simulation, influence, gameObject);
            return closestTarget != null ? Math.Abs(closestTarget.posx - gameObject.posx) : simulation.globals.laneLength;
        }

        public override void SetState(Messages.GameObjectState state)
        {
            cooldown = state.automaticState.cooldown;
            timeSinceLastAttack = state.automaticState.timeSinceLastAttack;
            attacked = state.automaticState.attacked;
            attack = state.automaticState.attack;
            cooldownActive = state.automaticState.cooldownActive;
            once = state.automaticState.once;
            triggeredOnDeath = state.automaticState.triggeredOnDeath;
        }
        
        public override void GetState(Messages.GameObjectState s)
        {
            s.automaticState = new Messages.AutomaticComponentState();
            s.automaticState.cooldown = cooldown;
            s.automaticState.timeSinceLastAttack = timeSinceLastAttack;
            s.automaticState.attacked = attacked;
            s.automaticState.attack = attack;
            s.automaticState.cooldownActive = cooldownActive;
            s.automaticState.once = once;
            s.automaticState.triggeredOnDeath = triggeredOnDeath;
        }
    }
}
