/*
 * Runs a capture point with a signed control counter. While only one team's eligible units are in
 * range, the counter rises for Red and falls for any other team, and the custodian is re-chosen.
 * Once the counter's magnitude reaches controlTime the bonus activates for that custodian. A
 * contested point leaves counter and custodian unchanged; an empty point clears the custodian but
 * keeps the counter.
 */
using Messages;
using System;
using System.Linq;

namespace Common {
    public class ControlBonus : BonusComponent {
        private float radius;
        private float controlTime;
        private float currentControl;
        private GameObject custodian;

        public ControlBonus(GameObject gameObject, Simulation simulation, float radius, float controlTime) : base(simulation, gameObject) {
            this.radius = radius;
            this.controlTime = controlTime;
            currentControl = 0;
        }

        public float ControlTime { get { return controlTime; } }
        public float CurrentControl { get { return currentControl; } }
        public GameObject Custodian { get { return custodian; } }

        protected override void GetStateImpl(GameObjectState s) {
            s.bonusState.value1 = currentControl;
            // -1 marks no custodian in the synced state; SetStateImpl treats any negative value as
            // null.
            s.bonusState.value2 = custodian == null ? -1 : custodian.gameObjectId;
        }

        protected override void SetStateImpl(GameObjectState s) {
            currentControl = s.bonusState.value1;
            custodian = s.bonusState.value2 >= 0 ? simulation.GetObjectById((int)s.bonusState.value2) : null;
        }

        /// <summary>
        /// Eligible units are team units that are alive, or have no LivingComponent, and stand
        /// strictly within radius along x. They must share the lane or be in a common zone, judged
        /// either way.
        /// </summary>
        public bool CanControl(GameObject o) {
            return
                o.type == GameObjectType.Unit && 
                o.team != PlayerTeam.None &&
                (o.LivingComponent == null || o.LivingComponent.health > 0) &&
                (o.lane == gameObject.lane || GameUtils.CommonZone(simulation.globals, gameObject.posx, o.posx) || o.commonZone || gameObject.commonZone) &&
                Math.Abs(o.posx - gameObject.posx) < radius;
        }

        public override void Update(float deltaTime) {
            if (!claimed) {
                if (custodian != null) {
                    if (!CanControl(custodian)) {
                        custodian = null;
                    }
                }

                // This query is deferred and runs twice, once in the loop and again in OrderBy.
                var objects = simulation.GetObjects().Where(o => CanControl(o));

				var numObjsOfTeam = 0;
				var whichTeam = PlayerTeam.None;
				foreach (var o in objects) {
					// numObjsOfTeam ends as -1 if two teams are present, 0 if none, otherwise the
					// count for the single team.
					if (whichTeam == PlayerTeam.None || o.team == whichTeam) {
						whichTeam = o.team;
						numObjsOfTeam++;
					} else {
						numObjsOfTeam = -1;
						break;
					}
				}
				if (numObjsOfTeam > 0) {
					if (whichTeam == PlayerTeam.Red) {
						currentControl += deltaTime;
					} else {
						currentControl -= deltaTime;
					}
					custodian = objects.OrderBy(
						o => {
							var dx = (o.posx - gameObject.posx) * GameUtils.SpeedFactor(gameObject);
							// Scaled dx at or beyond Stats.radius sorts first by dx; a nearer unit
							// ahead adds 3 * radius and a unit behind or level uses -dx + 5 *
							// radius. With radius 4 and Stats.radius 1, dx of 2, 0.5 and -0.5 give
							// keys 2, 12.5 and 20.5.
							return dx >= gameObject.Stats.radius ? dx : (dx > 0 ? dx + 3 * radius : -dx + 5 * radius);
						}
					).FirstOrDefault();
					if (Math.Abs(currentControl) >= controlTime) {
                        Activate(custodian, null);
                    }

				} else if (numObjsOfTeam == 0) {
					custodian = null;
				}
            } else {
                custodian = null;
            }
        }
    }
}
