/*
 * Keeps a list of pending shots, each a ProjectileState with a countdown and the config values
 * taken at launch. Attack appends a shot and may raise a view event. Update subtracts deltaTime
 * from each shot and hands those that reach zero to Hit. Hit asks InfluenceHelper for the affected
 * objects and applies modifiers, damage through GameUtils.AttackUnit, and optional shoves.
 * GetState and SetState rebuild every entry through Copy, so later countdowns never change a saved
 * state's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common {
    /// <summary>
    /// A ranged unit's shots. A shot flies for the distance to its target over its speed, then
    /// hits whom its influence affects around the target (or where the target was, when it is
    /// gone), and gives them its stat modifiers unless they evade them.
    /// </summary>
    public class ProjectileComponent : Component {
        private GameObject gameObject;
        private Simulation simulation;
        private List<Messages.ProjectileState> projectiles = new List<Messages.ProjectileState>();

        public ProjectileComponent(GameObject gameObject, Simulation simulation) {
            this.gameObject = gameObject;
            this.simulation = simulation;
        }

        /// <summary>
        /// Launches a shot; a visible one is shown (OnViewProjectile, with its speed and the power
        /// chain depth).
        /// </summary>
        public void Attack(GameObject target, PowerType powerType, ProjectileConfig config, int depth, bool visible) {
            // Flight time is fixed at launch as distance over speed. A target 6 away at speed 12
            // is hit after 0.5 s even if it moves meanwhile. targetPosx and lane are recorded for
            // the case where the target is gone by then.
            projectiles.Add(new Messages.ProjectileState {
                targetId = target.gameObjectId,
                targetPosx = target.posx,
                lane = target.lane,
                time = Math.Abs(target.posx - gameObject.posx) / config.parameters.speed,
                hitParams = config.hitParams,
                statModifiers = config.statModifiers,
                influence = config.influence,
                shoveToTarget = config.shoveToTarget,
                shoveTarget = config.shoveTarget
            });
            if (visible) {
                gameObject.DispatchEvent(new ViewEventArgs {
                    type = "OnViewProjectile", target = target, powerType = powerType, powerId = config.powerId,
                    position = target.posx, lane = target.lane,
                    parameters = new Dictionary<string, float> { { "speed", config.parameters.speed }, { "depth", depth } }
                });
            }
        }

        public override void Update(float deltaTime) {
            // Iterates over an array snapshot because landed shots are removed from the list
            // inside the loop.
            foreach (var projectile in projectiles.ToArray()) {
                projectile.time -= deltaTime;
                if (projectile.time <= 0) {
                    projectiles.Remove(projectile);
                    Hit(projectile);
                }
            }
        }

        private void Hit(Messages.ProjectileState projectile) {
            var target = simulation.GetObjectById(projectile.targetId);
            // If GetObjectById finds no target, the hit centres on the position and lane recorded
            // at launch; otherwise it centres on where the target is now.
            var center = target != null ? target.posx : projectile.targetPosx;
            var lane = target != null ? target.lane : projectile.lane;
            foreach (var o in InfluenceHelper.FindTargets(simulation, projectile.influence, gameObject, center, lane)) {
                // Modifiers are tried only when the shot carries some. A true result from
                // EvadeModifiers skips them, but the damage below still lands.
                if (projectile.statModifiers.Count > 0 && !o.LivingComponent.EvadeModifiers(projectile.statModifiers)) {
                    o.StatsComponent.AddModifiers(projectile.statModifiers);
                }
                // Each victim's AttackContext gets its own Copy of hitParams, so nothing done to
                // one context's parameters reaches the next victim's.
                GameUtils.AttackUnit(new AttackContext(gameObject, o, simulation, projectile.hitParams.Copy()), true);
                // The shove comes after the damage and applies only to victims that survived it
                // and have a MoveComponent. It uses the shot's shoveTarget and
                // hitParams.shove_speed.
                if (projectile.shoveToTarget && o.health > 0 && o.MoveComponent != null) {
                    o.MoveComponent.Shove(projectile.shoveTarget, projectile.hitParams.shove_speed);
                }
            }
        }

        public override void SetState(Messages.GameObjectState s) {
            projectiles = s.projectileState.projectiles.Select(Copy).ToList();
        }

        public override void GetState(Messages.GameObjectState s) {
            s.projectileState = new Messages.ProjectileComponentState { projectiles = projectiles.Select(Copy).ToList() };
        }

        /// <summary>
        /// Builds a new entry with the same field values, so changing one entry's time leaves the
        /// other's alone.
        /// </summary>
        private static Messages.ProjectileState Copy(Messages.ProjectileState p) {
            return new Messages.ProjectileState {
                targetId = p.targetId, targetPosx = p.targetPosx, lane = p.lane, time = p.time, hitParams = p.hitParams,
                statModifiers = p.statModifiers, influence = p.influence, shoveToTarget = p.shoveToTarget, shoveTarget = p.shoveTarget
            };
        }
    }
}
