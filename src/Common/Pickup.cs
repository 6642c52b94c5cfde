/*
 * Runs a bonus that the nearest matching unit picks up and then follows. Before it is claimed,
 * each Update looks within radius for units of the required team (any team when None) in the same
 * lane or a common zone. The closest is followed and Activate is called. After claim, it copies
 * the claimer's position every update.
 */
using Messages;
using System;
using System.Linq;

namespace Common {
    public class Pickup : BonusComponent {

		private float radius;
		private PlayerTeam team;

		public Pickup(GameObject gameObject, Simulation simulation, float radius, PlayerTeam team = PlayerTeam.None) : base(simulation, gameObject) {
            this.radius = radius;
			this.team = team;
		}

        private void Follow(GameObject claimer) {
            gameObject.posx = claimer.posx;
            gameObject.lane = claimer.lane;
        }

        public override void Update(float deltaTime) {
            if (!claimed) {
                var currentPosX = gameObject.posx;
                var myLane = gameObject.lane;

                var objects = simulation.GetObjects().Where(o =>
                    o.type == GameObjectType.Unit &&
                    (team == PlayerTeam.None || o.team == team) &&
                    (o.lane == myLane || GameUtils.CommonZone(simulation.globals, currentPosX, o.posx)) &&
                    Math.Abs(o.posx - currentPosX) < radius
                );

                // Equal distances keep GetObjects order, since OrderBy is stable.
                var obj = objects.OrderBy(o => Math.Abs(o.posx - currentPosX)).FirstOrDefault();
                if (obj != null) {
                    Follow(obj);
                    Activate(obj, null);
                }
            } else {
                // If the claimer can no longer be found, the pickup stays at its last position.
                var claimer = simulation.GetObjectById(this.claimerId);
                if (claimer != null)
                    Follow(claimer);
            }
        }
    }
}
