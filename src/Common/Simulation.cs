using System;
using System.Collections.Generic;
using System.Linq;

namespace Common {
    /// <summary>
    /// The match world: the live objects, the pool of removed ones, the bonuses about to spawn and
    /// the frame count. Each Step is one frame of FrameTime seconds that updates every component
    /// of every object, in the order the objects were made, then spawns the bonuses that are due. Objects are built from content (CoreContent.Units) and started
    /// as soon as all their components are attached. Red's base is at 0 and Blue's at
    /// globals.laneLength.
    /// </summary>
    public class Simulation {
        public const float FrameTime = 0.04f;

        public Globals globals;

        public event EventHandler<SimulationEvent> OnEvent;

        private List<GameObject> objects = new List<GameObject>();
        private List<GameObject> pool = new List<GameObject>();
        private List<Messages.SpawnBonusTask> bonusTasks = new List<Messages.SpawnBonusTask>();
        private int frame;
        private int nextId = 1;

        public Simulation(Globals globals) {
            this.globals = globals;
        }

        /// <summary>
        /// Puts a player's invoker at its base, in lane 0 (its summoner knows the player and the
        /// army), and a "tower" in each lane, TOWER_POSX in front of the base. invokerHealth, when
        /// above 0, is the invoker's starting health (a boss's life in a clan boss fight); else the
        /// content's.
        /// </summary>
        public GameObject AddPlayer(LanePlayer player, int invokerHealth = 0) {
            var team = player.GetTeam();
            var owner = player.GetProfile().pub.id;
            var heroes = player.GetArmy().heroes;
            var invoker = Create(heroes[0], team, 0, FromBase(team, 0), owner, UnitType.Invoker);
            invoker.SummonerComponent.playerId = player.GetId();
            invoker.SummonerComponent.heroes = new List<string>(heroes);
            invoker.PowerupComponent.playerId = player.GetId();
            if (invokerHealth > 0) invoker.LivingComponent.health = invokerHealth;
            for (var lane = 0; lane < 2; lane++) {
                Create("tower", team, lane, FromBase(team, globals.Get("TOWER_POSX")), owner);
            }
            return invoker;
        }

        private float FromBase(PlayerTeam team, float distance) {
            return team == PlayerTeam.Blue ? globals.laneLength - distance : distance;
        }

        public GameObject Create(string unitId, PlayerTeam team, int lane, float posx, string owner = "", UnitType unitType = UnitType.None) {
            return Build(nextId++, unitId, team, lane, posx, owner, unitType);
        }

        private GameObject Build(int id, string unitId, PlayerTeam team, int lane, float posx, string owner, UnitType unitType) {
            var description = CoreContent.Units[unitId];
            var stats = description.stats;
            var o = new GameObject(this) {
                gameObjectId = id, unitId = unitId, type = description.type, team = team, lane = lane, posx = posx,
                owner = owner, unitType = unitType
            };
            var fighter = description.type != default(GameObjectType);
            o.AddComponent(new StatsComponent(o, stats));
            if (fighter || description.bonus == "BreakBonus") {
                // A break bonus lives only so that units can target it; its pools take the damage.
                o.AddComponent(new LivingComponent(o, this, stats.hp, unitType));
            }
            if (description.type == GameObjectType.Unit || description.type == GameObjectType.Minion) {
                o.AddComponent(new MoveComponent(o, this));
            }
            if (fighter) {
                o.AddComponent(new AttackComponent(o, this));
            }
            if (stats.shield > 0) {
                o.AddComponent(new ShieldComponent(stats.shield));
            }
            if (stats.projectile_params != null) {
                o.AddComponent(new ProjectileComponent(o, this));
            }
            if (fighter || description.active != null) {
                o.AddComponent(new PowerupComponent(o, this, description.active, description.automatic));
            }
            if (description.automatic != null) {
                o.AddComponent(new AutomaticComponent(o, this, description.automatic));
            }
            switch (description.bonus) {
                case "Pickup":
                    o.AddComponent(new Pickup(o, this, stats.radius));
                    break;
                case "BreakBonus":
                    o.AddComponent(new BreakBonus(o, this, stats.hp));
                    break;
                case "ControlBonus":
                    // A control bonus is won after charge seconds of control.
                    o.AddComponent(new ControlBonus(o, this, stats.radius, stats.charge));
                    break;
            }
            if (description.type == GameObjectType.Invoker) {
                o.AddComponent(new ManaComponent(this, o, description));
                o.AddComponent(new SummonerComponent(o, this));
                o.AddComponent(new TierComponent(this));
                o.AddComponent(new ScoreComponent());
            }
            objects.Add(o);
            foreach (var component in o.Components) {
                component.Start();
            }
            return o;
        }

        public void Step() {
            foreach (var o in objects.ToArray()) {
                foreach (var component in o.Components.ToArray()) {
                    if (objects.Contains(o)) component.Update(FrameTime);
                }
            }
            foreach (var task in bonusTasks.ToArray()) {
                task.time -= FrameTime;
                if (task.time <= 0) {
                    bonusTasks.Remove(task);
                    Create(task.unitId, PlayerTeam.None, task.lane, task.posx);
                }
            }
            frame++;
        }

        /// <summary>
        /// Carries out the server's announcement of a bonus (a SpawnBonus command): the bonus of row
        /// command.key of the battle content's bonuses appears at command.laneId and command.posx
        /// BONUS_WARNING seconds later.
        /// </summary>
        public void ScheduleBonus(Messages.PlayerCommand command) {
            var time = globals.Get("BONUS_WARNING");
            bonusTasks.Add(new Messages.SpawnBonusTask {
                key = command.key, unitId = CoreContent.Bonuses[command.key.ToString()].unit, lane = command.laneId, posx = command.posx,
                originalTime = time, time = time
            });
        }

        /// <summary>
        /// The bonus spawn announced with that key, while it is to come; else null.
        /// </summary>
        public Messages.SpawnBonusTask GetSpawnBonusTask(int key) {
            return bonusTasks.FirstOrDefault(t => t.key == key);
        }

        public int GetFrame() {
            return frame;
        }

        /// <summary>
        /// Takes a dead object out of the world into the pool. A claimed bonus still has health
        /// there, so it is set to 0: nothing goes on targeting it.
        /// </summary>
        internal void Remove(GameObject o) {
            if (objects.Remove(o)) {
                pool.Add(o);
                if (o.LivingComponent != null) o.LivingComponent.health = 0;
                o.DispatchEvent("OnViewDestroyed", o);
            }
        }

        internal void RaiseEvent(string type, GameObject target) {
            if (OnEvent != null) OnEvent(this, new SimulationEvent { type = type, target = target });
        }

        public GameObject GetObjectById(int id) {
            return objects.FirstOrDefault(o => o.gameObjectId == id);
        }

        public IEnumerable<GameObject> GetObjects() {
            return objects;
        }

        public IEnumerable<GameObject> GetPool() {
            return pool;
        }

        public IEnumerable<GameObject> GetObjectsOfTeam(PlayerTeam team) {
            return objects.Where(o => o.team == team);
        }

        public IEnumerable<GameObject> GetObjectsByType(GameObjectType type) {
            return objects.Where(o => o.type == type);
        }

        public IEnumerable<GameObject> GetObjectsByType(GameObjectType type, PlayerTeam team) {
            return objects.Where(o => o.type == type && o.team == team);
        }

        public Messages.SimulationState GetState() {
            var state = new Messages.SimulationState { frame = frame, nextId = nextId, bonusTasks = bonusTasks.Select(t => t.Copy()).ToList() };
            foreach (var o in objects) {
                var s = new Messages.GameObjectState {
                    gameObjectId = o.gameObjectId, unitId = o.unitId, team = o.team, owner = o.owner,
                    unitType = o.unitType, lane = o.lane, posx = o.posx
                };
                foreach (var component in o.Components) {
                    component.GetState(s);
                }
                state.objects.Add(s);
            }
            return state;
        }

        /// <summary>
        /// Replaces the world with the saved one: builds each object again from content, restores
        /// its components, then lets every component resolve its references (PostLoad).
        /// </summary>
        public void SetState(Messages.SimulationState state) {
            objects.Clear();
            pool.Clear();
            frame = state.frame;
            nextId = state.nextId;
            bonusTasks = state.bonusTasks.Select(t => t.Copy()).ToList();
            foreach (var s in state.objects) {
                Build(s.gameObjectId, s.unitId, s.team, s.lane, s.posx, s.owner, s.unitType);
            }
            for (var i = 0; i < objects.Count; i++) {
                foreach (var component in objects[i].Components) {
                    component.SetState(state.objects[i]);
                }
            }
            foreach (var component in objects.SelectMany(o => o.Components)) {
                component.PostLoad();
            }
        }
    }
}
