using System;
using System.Collections.Generic;
using System.Linq;

namespace Common {
    /// <summary>
    /// The simulation's rules for hits, deaths, the common zone and attack ranges.
    /// </summary>
    public static class GameUtils {
        /// <summary>
        /// Applies one hit to context.enemy: the target's evasion and unstoppable lower it first; a
        /// bonus takes it on its own; else it heals, then damages (a shield takes the damage first,
        /// magic damage is lowered by magic_resistance), stuns and shoves back. The other team's invokers get the mana for the
        /// damage, and an invoker that loses a tenth of its hp raises "InvokerFractionDamaged".
        /// With notify, the automatic powers of both sides hear of the hit.
        /// </summary>
        public static void AttackUnit(AttackContext context, bool notify) {
            var enemy = context.enemy;
            var p = context.hitParams;
            var living = enemy.LivingComponent;
            if (enemy.health <= 0) return;
            if (notify) {
                if (context.attacker != null && context.attacker.AutomaticComponent != null) context.attacker.AutomaticComponent.OnAttack(context);
                if (enemy.AutomaticComponent != null) enemy.AutomaticComponent.OnAttack(context);
            }
            living.OnAttacked(context);
            float damageDone, magicDamageDone;
            if (enemy.BonusComponent != null) {
                enemy.BonusComponent.OnAttacked(context, out damageDone, out magicDamageDone);
                return;
            }
            var hp = enemy.Stats.hp;
            if (p.heal > 0) living.health = Math.Min(hp, living.health + p.heal);
            var prevHP = living.health;
            var shield = enemy.ShieldComponent;
            DoDamage(context, shield != null ? shield.shield : 0, enemy.Stats.magic_resistance, ref living.health, out damageDone, out magicDamageDone, OnUnitDied);
            if (shield != null && !p.shield_piercing) shield.shield = Math.Max(0, shield.shield - p.damage);
            if (damageDone + magicDamageDone > 0) {
                foreach (var invoker in Invokers(context.simulation, Opponent(enemy.team))) {
                    invoker.ManaComponent.OnDamagedEnemyUnit(context, prevHP);
                }
                if (enemy.type == GameObjectType.Invoker && (int)(prevHP * 10 / hp) > (int)(living.health * 10 / hp)) {
                    context.simulation.RaiseEvent("InvokerFractionDamaged", enemy);
                }
            }
            if (living.health <= 0) return;
            if (p.stun_time > 0) living.Stun(p.stun_time, context.attacker, p.shove_speed > 0);
            if (p.shove_speed > 0 && enemy.MoveComponent != null) {
                enemy.MoveComponent.Shove(enemy.posx - SpeedFactor(enemy) * p.shove_amount, p.shove_speed);
            }
        }

        /// <summary>
        /// Lowers hp by the hit's damage, less what a shield of the given strength takes (unless
        /// the hit is shield piercing), and by its magic damage, less the magicResistance part
        /// (0 none, 1 all). Calls onDeath when hp reaches 0.
        /// </summary>
        public static void DoDamage(AttackContext context, float shield, float magicResistance, ref float hp, out float damageDone, out float magicDamageDone, Action<AttackContext> onDeath) {
            var p = context.hitParams;
            damageDone = p.shield_piercing ? p.damage : Math.Max(0, p.damage - shield);
            magicDamageDone = Math.Max(0, p.magic_damage * (1 - magicResistance));
            var wasAlive = hp > 0;
            hp -= damageDone + magicDamageDone;
            if (wasAlive && hp <= 0) onDeath(context);
        }

        /// <summary>
        /// context.enemy dies. An automatic power that fires on death goes first, and the object
        /// dies when that power ends. Else the other team's invokers get the kill's mana and
        /// super-charge, and a star for a tower or an invoker; a hero's slot goes on respawn
        /// cooldown; and the object goes to the pool.
        /// </summary>
        public static void OnUnitDied(AttackContext context) {
            var dead = context.enemy;
            var simulation = context.simulation;
            if (dead.AutomaticComponent != null && dead.AutomaticComponent.OnUnitDied()) {
                dead.PowerupComponent.mustDieAfterPowerup = true;
                return;
            }
            foreach (var invoker in Invokers(simulation, Opponent(dead.team))) {
                invoker.ManaComponent.OnDestroyEnemyUnit(context);
                if (dead.type == GameObjectType.Tower || dead.type == GameObjectType.Invoker) invoker.ScoreComponent.AddStar();
            }
            if (dead.type == GameObjectType.Unit) {
                foreach (var invoker in Invokers(simulation, dead.team).Where(i => i.SummonerComponent.playerId == dead.PowerupComponent.playerId)) {
                    invoker.SummonerComponent.StartCooldown(dead.unitType);
                }
            }
            simulation.Remove(dead);
        }

        private static List<GameObject> Invokers(Simulation simulation, PlayerTeam team) {
            return simulation.GetObjectsByType(GameObjectType.Invoker, team).ToList();
        }

        private static PlayerTeam Opponent(PlayerTeam team) {
            return team == PlayerTeam.Red ? PlayerTeam.Blue : team == PlayerTeam.Blue ? PlayerTeam.Red : PlayerTeam.None;
        }

        /// <summary>
        /// True when both positions are in the same end zone (COMMON_ZONE long), which both lanes
        /// share.
        /// </summary>
        public static bool CommonZone(Globals globals, float posA, float posB) {
            var zone = globals.Get("COMMON_ZONE");
            var end = globals.laneLength - zone;
            return (posA <= zone && posB <= zone) || (posA >= end && posB >= end);
        }

        /// <summary>
        /// The direction an object walks in: Red toward laneLength, Blue toward 0.
        /// </summary>
        public static float SpeedFactor(GameObject o) {
            return o.team == PlayerTeam.Blue ? -1 : 1;
        }

        /// <summary>
        /// Whether self can hit enemy: a live object of another team, in self's lane or in the
        /// common zone with it (an invoker reaches both lanes), from rangeMin behind self to
        /// rangeMax in front of it.
        /// </summary>
        public static bool IsEnemyInRange(Globals globals, GameObject enemy, GameObject self, float rangeMax, bool invokerRange, float rangeMin) {
            if (enemy.health <= 0 || enemy.team == self.team) return false;
            if (!invokerRange && enemy.lane != self.lane && !CommonZone(globals, enemy.posx, self.posx)) return false;
            var ahead = (enemy.posx - self.posx) * SpeedFactor(self);
            return ahead <= rangeMax && ahead >= -rangeMin;
        }

        public static IEnumerable<GameObject> FindEnemiesInRange(Globals globals, IEnumerable<GameObject> objects, GameObject self, float rangeMax, bool invokerRange, float rangeMin) {
            return objects.Where(o => IsEnemyInRange(globals, o, self, rangeMax, invokerRange, rangeMin));
        }
    }
}
