/*
 * Tracks an object's health and three timers: evasion, unstoppable and stun. Update counts the
 * timers down, firing view events as evasion and stun end, and applies hp_regen as a heal or
 * damage through GameUtils.AttackUnit with no attacker. OnAttacked edits an incoming hit's
 * parameters before they land: unstoppable strips stun and shove speed, and evasion cancels one
 * harmful hit. EvadeModifiers does the same for harmful stat modifiers.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    public class LivingComponent : Component
    {
        private GameObject gameObject;
        private Simulation simulation;
        public float health;
        public float evasionTime;
        public float unstoppableTime;
        public UnitType unitType;
        public float stunCooldown;

        public LivingComponent(GameObject gameObject, Simulation simulation, float health = 0, UnitType unitType = UnitType.None)
        {
            this.health = health;
            this.unitType = unitType;
            this.gameObject = gameObject;
            this.simulation = simulation;
        }

        /// <summary>
        /// If the loaded state ends a running stun, the stun-end event fires so the view leaves the
        /// stunned state.
        /// </summary>
        public override void SetState(Messages.GameObjectState s)
        {
            health = s.livingState.health;
            if (stunCooldown > 0 && s.livingState.stunCooldown <= 0)
            {
                gameObject.DispatchEvent("OnViewStunnedEnd", gameObject);
            }
            stunCooldown = s.livingState.stunCooldown;
            evasionTime = s.livingState.evasionTime;
            unstoppableTime = s.livingState.unstoppableTime;
        }

        public override void GetState(Messages.GameObjectState s)
        {
            s.livingState = new Messages.LivingComponentState();
            s.livingState.health = health;
            s.livingState.stunCooldown = stunCooldown;
            s.livingState.evasionTime = evasionTime;
            s.livingState.unstoppableTime = unstoppableTime;
        }

        public override void Update(float deltaTime)
        {
            // Captured before the countdown, so the stun-end event fires once, on the tick the
            // timer crosses zero.
            var wasStunned = stunCooldown > 0;
            if (evasionTime > 0)
            {
                evasionTime = Math.Max(0, evasionTime - deltaTime);
                if (evasionTime <= 0)
                {
                    DispatchEvasionEnd();
                }
            }
            if (unstoppableTime > 0)
            {
                unstoppableTime = Math.Max(0, unstoppableTime - deltaTime);
            }
            if (wasStunned)
            {
                stunCooldown -= deltaTime;
                if (stunCooldown <= 0)
                {
                    stunCooldown = 0;
                    gameObject.DispatchEvent("OnViewStunnedEnd", gameObject);
                }
            }
            var stats = gameObject.Stats;
            if (health > 0)
            {
                // Negative regen burns even at full health; positive regen heals only below max
                // hp. For example hp_regen -2 over deltaTime 0.5 gives v = -1, dealt as 1 damage
                // that does not pierce shields.
                if (stats.hp_regen < 0 || (health < stats.hp && stats.hp_regen > 0))
                {
                    var v = stats.hp_regen * deltaTime;
                    Logger.Log(string.Format("[#{3}] Unit {0} {2} for {1} HP", gameObject.gameObjectId, v, v > 0 ? "regenerated" : "burns", simulation.GetFrame()), Logger.Level.Medium);
                    var hitParam = new Messages.HitParams();
                    if (v > 0)
                    {
                        hitParam.heal = v;
                    }
                    else
                    {
                        hitParam.shield_piercing = false;
                        hitParam.damage = -v;
                    }
                    GameUtils.AttackUnit(new AttackContext(null, gameObject, simulation, hitParam), true);
                }
            }
        }

        /// <summary>
        /// A new stun can extend the timer but never shorten it; the object is interrupted on each
        /// call, and the begin event carries the requested time.
        /// </summary>
        public void Stun(float time, GameObject byWho, bool shove)
        {
            stunCooldown = Math.Max(stunCooldown, time);
            gameObject.Interrupt();
            gameObject.DispatchEvent(new ViewEventArgs
                {
                    type = "OnViewStunnedBegin",
                    target = byWho,
                    parameters = new Dictionary<string, float>{{"shove", shove ? 1f : 0f}, {"time", time}}
                });
        }

        /// <summary>
        /// Acts only when this object is the target. Unstoppable is applied first, so an evading,
        /// unstoppable unit hit by a stun alone with no shove_amount has the stun zeroed, the hit
        /// judged harmless and its evasion kept. A harmful hit while evading has its damage, stun
        /// and shove speed zeroed and ends the evasion.
        /// </summary>
        internal void OnAttacked(AttackContext context)
        {
            if (context.enemy == gameObject)
            {
                if (unstoppableTime > 0)
                {
                    context.hitParams.stun_time = 0;
                    context.hitParams.shove_speed = 0;
                }
                if (evasionTime > 0 && IsHarmful(context))
                {
                    evasionTime = 0;
                    DispatchEvasionEnd();
                    context.hitParams.damage = 0;
                    context.hitParams.magic_damage = 0;
                    context.hitParams.stun_time = 0;
                    context.hitParams.shove_speed = 0;
                    Logger.Log(string.Format("{0}({1}) evaded a harmful attack", gameObject.Stats.name, gameObject.gameObjectId), Logger.Level.Medium);
                }
            }
        }

        /// <summary>
        /// Returns true if evasion was active and at least one modifier is harmful; evasion ends at
        /// the first harmful one.
        /// </summary>
        internal bool EvadeModifiers(IEnumerable<Messages.StatModifier> modifiers)
        {
            var evaded = false;
            if (evasionTime > 0)
            {
                foreach (var modifier in modifiers)
                {
                    if (!IsHarmful(modifier))
                    {
                        continue;
                    }
                    evasionTime = 0;
                    DispatchEvasionEnd();
                    Logger.Log(
                               string.Format(
                                             "{0}({1}) evaded an attack with bad {2}", 
                                             gameObject.Stats.name, 
                                             gameObject.gameObjectId,
                                             string.Format(modifier.sum <= 0 ? "{0}:{2}%" : "{0}:{1}", modifier.field, modifier.sum, modifier.factor)), Logger.Level.Medium);
                    evaded = true;
                }
            }
            return evaded;
        }

        private void DispatchEvasionEnd()
        {
            gameObject.DispatchEvent(new ViewEventArgs {type = "OnViewEvadeEnd"});
        }

        private bool IsHarmful(Messages.StatModifier mod)
        {
            // A negative value is harmful, for attack_speed as for every other field.
            return mod.sum < 0 || mod.factor < 0;
        }

        /// <summary>
        /// Magic damage counts only when magic_resistance is below 1; positive damage or stun and
        /// any non-zero shove amount or speed also count.
        /// </summary>
        private bool IsHarmful(AttackContext context)
        {
            return context.hitParams.damage > 0 || (context.hitParams.magic_damage > 0 && gameObject.Stats.magic_resistance < 1) || context.hitParams.stun_time > 0 || context.hitParams.shove_amount != 0 || context.hitParams.shove_speed != 0;
        }

        /// <summary>
        /// Like Stun, keeps the longer of the current and requested time.
        /// </summary>
        internal void Unstoppable(float time, GameObject byWho)
        {
            unstoppableTime = Math.Max(unstoppableTime, time);
        }

        /// <summary>
        /// Evasion can extend but never shorten, yet the begin event reports the requested time.
        /// </summary>
        internal void Evade(float time, GameObject byWho)
        {
            evasionTime = Math.Max(evasionTime, time);
            DispatchEvasionBegin(time, byWho);
        }

        private void DispatchEvasionBegin(float time, GameObject byWho)
        {
            gameObject.DispatchEvent(new ViewEventArgs
            {
                type = "OnViewEvadeBegin",
                target = byWho,
                parameters = new Dictionary<string, float>{{"time", time }}
            });
        }
    }
}
