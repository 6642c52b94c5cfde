using System.Collections.Generic;

namespace Common {
    /// <summary>
    /// A simulation object (not a Unity one): a unit, invoker, tower or bonus, made of components.
    /// The typed accessors give null when the object has no such component.
    /// </summary>
    public class GameObject {
        public int gameObjectId = -1;
        /// <summary>
        /// The content unit id it was built from (CoreContent.Units).
        /// </summary>
        public string unitId = string.Empty;
        public float posx;
        public int lane;
        public PlayerTeam team;
        public string owner = string.Empty;
        public GameObjectType type;
        public UnitType unitType = UnitType.None;
        /// <summary>
        /// The view that gets the object's events, when one is attached.
        /// </summary>
        public ViewInterface view;

        private Simulation simulation;
        private List<Component> components = new List<Component>();

        public GameObject(Simulation simulation) {
            this.simulation = simulation;
        }

        /// <summary>
        /// True in the zone at either end of the lanes, which both lanes share.
        /// </summary>
        public bool commonZone {
            get { return simulation != null && GameUtils.CommonZone(simulation.globals, posx, posx); }
        }

        public float health {
            get { return LivingComponent != null ? LivingComponent.health : 0; }
        }

        public float stunCooldown {
            get { return LivingComponent != null ? LivingComponent.stunCooldown : 0; }
        }

        public Messages.UnitStats Stats {
            get { return StatsComponent != null ? StatsComponent.Stats : null; }
        }

        public StatsComponent StatsComponent { get { return Get<StatsComponent>(); } }
        public LivingComponent LivingComponent { get { return Get<LivingComponent>(); } }
        public MoveComponent MoveComponent { get { return Get<MoveComponent>(); } }
        public AttackComponent AttackComponent { get { return Get<AttackComponent>(); } }
        public ProjectileComponent ProjectileComponent { get { return Get<ProjectileComponent>(); } }
        public PowerupComponent PowerupComponent { get { return Get<PowerupComponent>(); } }
        public AutomaticComponent AutomaticComponent { get { return Get<AutomaticComponent>(); } }
        public BonusComponent BonusComponent { get { return Get<BonusComponent>(); } }
        public ManaComponent ManaComponent { get { return Get<ManaComponent>(); } }
        public SummonerComponent SummonerComponent { get { return Get<SummonerComponent>(); } }
        public TierComponent TierComponent { get { return Get<TierComponent>(); } }
        public ScoreComponent ScoreComponent { get { return Get<ScoreComponent>(); } }
        public ShieldComponent ShieldComponent { get { return Get<ShieldComponent>(); } }

        private T Get<T>() where T : Component {
            foreach (var component in components) {
                if (component is T) return (T)component;
            }
            return null;
        }

        internal void AddComponent(Component component) {
            components.Add(component);
            component.OnAdded();
        }

        internal IEnumerable<Component> Components {
            get { return components; }
        }

        public void DispatchEvent(ViewEventArgs args) {
            if (view != null) {
                typeof(ViewInterface).GetMethod(args.type).Invoke(view, new object[] { args });
            }
        }

        public void DispatchEvent(string type, GameObject target) {
            DispatchEvent(new ViewEventArgs { type = type, target = target });
        }

        /// <summary>
        /// Cuts off the attack (a stun does this).
        /// </summary>
        public void Interrupt() {
            if (AttackComponent != null) AttackComponent.Interrupt();
        }
    }
}
