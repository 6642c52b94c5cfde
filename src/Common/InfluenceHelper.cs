using System;
using System.Collections.Generic;
using System.Linq;
using InGame.Utils;

namespace Common {
    /// <summary>
    /// Whom a power or a projectile affects.
    /// </summary>
    public static class InfluenceHelper {
        /// <summary>
        /// How far o is from a lane position; the smaller, the better a target.
        /// </summary>
        public static float ClosestRule(GameObject o, float posx) {
            return Math.Abs(o.posx - posx);
        }

        public static GameObject FindClosestTarget(Simulation simulation, Messages.Influence influence, GameObject self) {
            return simulation.GetObjects().Where(o => Affects(simulation, influence, self, o, self.posx, self.lane))
                             .FirstInOrder(o => ClosestRule(o, self.posx));
        }

        /// <summary>
        /// The objects an influence affects around center: the closest one (CastSpell) or all
        /// within radius (Area), nearest first, at most count of them when count is above 0.
        /// </summary>
        internal static List<GameObject> FindTargets(Simulation simulation, Messages.Influence influence, GameObject self, float center, int lane) {
            var targets = simulation.GetObjects()
                .Where(o => Affects(simulation, influence, self, o, center, lane) && (influence.type == InfluenceType.CastSpell || Math.Abs(o.posx - center) <= influence.radius))
                .OrderBy(o => ClosestRule(o, center));
            return targets.Take(influence.type == InfluenceType.CastSpell ? 1 : influence.count > 0 ? influence.count : int.MaxValue).ToList();
        }

        /// <summary>
        /// A live enemy of self (self itself for a Self influence) whose kind is among the
        /// influence's units (a bonus has no kind), in the lane or the common zone; an invoker's
        /// influence reaches both lanes.
        /// </summary>
        private static bool Affects(Simulation simulation, Messages.Influence influence, GameObject self, GameObject o, float center, int lane) {
            return (influence.side == InfluenceSide.Self ? o == self : o.team != self.team) && o.health > 0 && (o.type & ~influence.units) == 0 &&
                (self.type == GameObjectType.Invoker || o.lane == lane || GameUtils.CommonZone(simulation.globals, o.posx, center));
        }
    }
}
