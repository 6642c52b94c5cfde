/*
 * Finds a free spot for a circle of a given radius among registered circular reservations, pushing
 * the candidate out of any circle that belongs to another team or to no known team. FindSpot
 * repeats up to sixteen times: it clamps the candidate toward the lane, tests it against the
 * reservations, moves it onto the edge of one or two colliding circles, and every fourth round
 * steps it back. Callers add and remove reservations between searches, and the shared Instance is
 * the most recently constructed TicketSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Common;
using InGame.Utils;

namespace InGame.View
{
    public class Reservation
    {
        public Vector2 position;
        public UnityEngine.GameObject gameObject;
        public float radius;
        public PlayerTeam team;
    }

    public class TicketSystem
    {
        /// <summary>
        /// Stepping back happens when i % 4 == 1, so on rounds 1, 5, 9 and 13.
        /// </summary>
        private const int FINDSPOT_STEP_BACK_ITERATIONS = 4;
        private const int FINDSPOT_MAXITERATIONS = 16;
        
        static TicketSystem instance;
        static TicketSystem()
        {
        }
        /// <summary>
        /// Null until a TicketSystem has been constructed; each new construction replaces it.
        /// </summary>
        public static TicketSystem Instance { get { return instance; } }
        public TicketSystem()
        {
            instance = this;
        }
        List<Reservation> reservations = new List<Reservation>();

        public void Clear()
        {
            reservations.Clear();
        }
        
        /// <summary>
        /// The result is the last candidate even when found is false, so callers must check found
        /// before trusting that the spot is free.
        /// </summary>
        public Vector2 FindSpot(Vector2 target, float radius, PlayerTeam team, Vector2 laneCenter, Vector2 hint, float maxSeparationFromLane, Vector2 stepBack, bool commonZone, out bool found)
        {
            for (int i = 0; i < FINDSPOT_MAXITERATIONS; i++)
            {
                // Inside a common zone, clamping only applies when the target lies farther from y
                // = 0 than the lane center. For example, with laneCenter.y = 2,
                // maxSeparationFromLane = 1 and target.y = 4, y becomes 3 and x moves back by
                // stepBack.x.
                if (!commonZone || (Math.Abs(target.y) > Math.Abs(laneCenter.y)))
                {
                    if (Math.Abs(target.y - laneCenter.y) > maxSeparationFromLane)
                    {
                        target.y = laneCenter.y + maxSeparationFromLane * Math.Sign(target.y - laneCenter.y);
                        target.x -= stepBack.x;
                    }
                }

                // Same-team reservations never block, except those marked Unknown. Squared
                // distances avoid a square root, and the 0.0001 margin keeps circles that exactly
                // touch from counting as overlapping.
                var collisions = reservations
                    .Where(r => (r.team==PlayerTeam.Unknown ||  r.team != team) && (target - r.position).sqrMagnitude < MathUtils.Sqr(radius + r.radius - 0.0001f)).ToList();

                switch(collisions.Count)
                {
                    case 0:
                        found = true;
                        return target;
                    case 1:
                        // Places the target on the contact ring at distance col.radius + radius
                        // from the centre. If the target sits exactly on the centre, the hint
                        // gives the direction. Example: col at (0,0) with radius 1, radius 0.5 and
                        // target (0.5,0) gives (1.5,0).
                        var col = collisions[0];
                        var diff = target - col.position;
                        target = col.position + ((diff != Vector2.zero ? diff : hint - col.position).normalized * (col.radius + radius));
                        break;
                    case 2:
                        target = TwoCirclesTangent(collisions[0], collisions[1], target, radius);
                        break;
                    default:
                        // With three or more overlaps, only the two nearest centres are resolved
                        // this round, and the next round retests everything.
                        var firstTwo = collisions.OrderBy(c => (target - c.position).sqrMagnitude).Take(2);
                        target = TwoCirclesTangent(firstTwo.First(), firstTwo.Last(), target, radius);
                        break;
                }
                
                if (i%FINDSPOT_STEP_BACK_ITERATIONS==1)
                {
                    target -= stepBack;
                }
            }
                      
            found = false;
            return target;
        }

        /// <summary>
        /// Grows both circles by radius, so any intersection point touches both reservations
        /// without overlapping. Of the two points, the one nearer the current target is kept, and
        /// with no intersection the target is returned unchanged.
        /// </summary>
        Vector2 TwoCirclesTangent(Reservation r0, Reservation r1, Vector2 target, float radius)
        {
            Vector2 i0, i1;
            var intersections = MathUtils.FindCircleCircleIntersections(r0.position.x, r0.position.y, r0.radius + radius, r1.position.x, r1.position.y, r1.radius + radius, out i0, out i1);
            return intersections > 0 ?
                ((i0 - target).sqrMagnitude < (i1 - target).sqrMagnitude ? i0 : i1) // choose the closest to target
                : target;
        }

        public void AddReservation(Reservation reservation)
        {
            reservations.Add(reservation);
        }

        public void RemoveReservation(Reservation reservation)
        {
            reservations.Remove(reservation);
        }
        
        public void OnDrawGizmos()
        {
        }

        /// <summary>
        /// Pairs a reservation with its offset from a target point.
        /// </summary>
        private struct CollisionTest
        {
            public Reservation r;
            public Vector2 diff;

            public CollisionTest(Reservation r, Vector2 target)
            {
                this.r = r;
                diff = target - r.position;
            }
        }
    }
}
