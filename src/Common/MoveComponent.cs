/*
 * Each Update does one of two things. If the unit was shoved, it carries the unit toward its
 * clamped shove target at the shove speed and skips everything else. Otherwise it walks the unit
 * by its speed stat times GameUtils.SpeedFactor, clamped to the lane, unless a stun, a power cast
 * or an attack holds it. Walking is reset at the start of every frame. Walking and the shove
 * fields round-trip through MoveComponentState, so a restored unit resumes a shove where it
 * stopped.
 */
using System;

namespace Common {
    /// <summary>
    /// Walks a unit toward the enemy base at its speed while it has no enemy and casts no power,
    /// and carries it to where a shove sends it. A stunned unit stands.
    /// </summary>
    public class MoveComponent : Component {
        private GameObject gameObject;
        private Simulation simulation;
        private bool walking;
        private bool shoved;
        private float shoveTarget;
        private float shoveSpeed;

        public MoveComponent(GameObject gameObject, Simulation simulation) {
            this.gameObject = gameObject;
            this.simulation = simulation;
        }

        public bool Walking {
            get { return walking; }
        }

        /// <summary>
        /// Being carried back toward its own base.
        /// </summary>
        public bool Retreating {
            // The shove counts as a retreat when the remaining offset points against the walking
            // direction. For example, with posx 13, target 10 and SpeedFactor 1, (10 - 13) * 1 =
            // -3 < 0, so it is true.
            get { return shoved && (shoveTarget - gameObject.posx) * GameUtils.SpeedFactor(gameObject) < 0; }
        }

        internal void Shove(float target, float speed) {
            shoved = true;
            // The target is clamped to [0, laneLength] so a shove never leaves the lane; a newer
            // shove replaces one in progress.
            shoveTarget = Math.Max(0, Math.Min(simulation.globals.laneLength, target));
            shoveSpeed = speed;
        }

        public override void Update(float deltaTime) {
            walking = false;
            if (shoved) {
                var step = shoveSpeed * deltaTime;
                // When the rest of the way fits in this frame's step, the unit snaps to the target
                // and the shove ends, so it never overshoots. For example, speed 10 at deltaTime
                // 0.04 gives a step of 0.4, so a target 0.3 away is reached this frame.
                if (Math.Abs(shoveTarget - gameObject.posx) <= step) {
                    gameObject.posx = shoveTarget;
                    shoved = false;
                } else {
                    gameObject.posx += Math.Sign(shoveTarget - gameObject.posx) * step;
                }
                // A shoved unit skips the stun and attack checks and walking this frame, so
                // Walking stays false while it is carried.
                return;
            }
            var attack = gameObject.AttackComponent;
            var powerup = gameObject.PowerupComponent;
            if (gameObject.stunCooldown > 0 || (powerup != null && powerup.Attacking) || (attack != null && (attack.HasEnemy || attack.Attacking))) {
                return;
            }
            var posx = Math.Max(0, Math.Min(simulation.globals.laneLength, gameObject.posx + GameUtils.SpeedFactor(gameObject) * gameObject.Stats.speed * deltaTime));
            // Walking is false when clamping holds the unit at a lane end or when its speed is 0.
            walking = posx != gameObject.posx;
            gameObject.posx = posx;
        }

        public override void SetState(Messages.GameObjectState s) {
            walking = s.moveState.walking;
            shoved = s.moveState.shoved;
            shoveTarget = s.moveState.shoveTarget;
            shoveSpeed = s.moveState.shoveSpeed;
        }

        public override void GetState(Messages.GameObjectState s) {
            s.moveState = new Messages.MoveComponentState {
                walking = walking, shoved = shoved, shoveTarget = shoveTarget, shoveSpeed = shoveSpeed
            };
        }
    }
}
