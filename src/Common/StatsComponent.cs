using System.Collections.Generic;
using System.Linq;

namespace Common {
    /// <summary>
    /// A unit's stats: the content's (Original), and those in play (Stats), which are the
    /// original ones with the unit's stat modifiers applied in the order they came, each for its
    /// time. A modifier adds its sum and its factor as a percentage to the stat its field names;
    /// "attack_speed" is the speed of the attack cycle, so it scales the cycle's times.
    /// </summary>
    public class StatsComponent : Component {
        private GameObject gameObject;
        private List<Messages.StatModifier> modifiers = new List<Messages.StatModifier>();
        private Messages.UnitStats stats;

        public StatsComponent(GameObject gameObject, Messages.UnitStats original) {
            this.gameObject = gameObject;
            Original = original;
            stats = original;
        }

        public Messages.UnitStats Original { get; private set; }

        public Messages.UnitStats Stats {
            get { return stats; }
        }

        /// <summary>
        /// Starts the modifiers (copies, whose time counts down).
        /// </summary>
        public void AddModifiers(IEnumerable<Messages.StatModifier> added) {
            modifiers.AddRange(added.Select(Copy));
            Apply(true);
        }

        public override void Update(float deltaTime) {
            foreach (var modifier in modifiers.ToArray()) {
                modifier.time -= deltaTime;
                if (modifier.time <= 0) {
                    modifiers.Remove(modifier);
                    Apply(true);
                    gameObject.DispatchEvent("OnViewStatModifierEnd", gameObject);
                }
            }
        }

        private void Apply(bool notify) {
            var rate = stats.attack_rate;
            stats = Original.Copy();
            foreach (var modifier in modifiers) {
                if (modifier.field == "attack_speed") {
                    // The attack rate is the seconds of one attack, so the times scale by the
                    // inverse of the speed.
                    var speed = 1 / stats.attack_rate;
                    var scale = speed / (speed * (1 + modifier.factor / 100) + modifier.sum);
                    stats.attack_rate *= scale;
                    stats.charge *= scale;
                    stats.recover *= scale;
                    stats.attack_idle *= scale;
                } else {
                    var field = typeof(Messages.UnitStats).GetField(modifier.field);
                    field.SetValue(stats, (float)field.GetValue(stats) * (1 + modifier.factor / 100) + modifier.sum);
                }
            }
            if (notify && stats.attack_rate != rate && gameObject.AttackComponent != null) {
                gameObject.AttackComponent.OnChangedAttackSpeed();
            }
        }

        private static Messages.StatModifier Copy(Messages.StatModifier m) {
            return new Messages.StatModifier { field = m.field, sum = m.sum, factor = m.factor, time = m.time };
        }

        public override void SetState(Messages.GameObjectState s) {
            modifiers = s.statsState.modifiers.Select(Copy).ToList();
            Apply(false);
        }

        public override void GetState(Messages.GameObjectState s) {
            s.statsState = new Messages.StatsComponentState { modifiers = modifiers.Select(Copy).ToList() };
        }
    }
}
