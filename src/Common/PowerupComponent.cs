namespace Common {
    /// <summary>
    /// Charges and fires an object's powers: the active one (a player's power-up, or a claimed
    /// bonus's) and the automatic one its trigger fires. After the power's charge time it hits whom
    /// its influence affects around the object; an active power then waits its cooldown.
    /// </summary>
    public class PowerupComponent : Component {
        private GameObject gameObject;
        private Simulation simulation;
        private Messages.UnitPower active;
        private Messages.UnitPower automatic;
        private PowerType charging = PowerType.None;
        private float chargeTime;
        private float cooldown;

        /// <summary>
        /// The player the object fights for.
        /// </summary>
        public int playerId;
        public bool mustDieAfterPowerup;

        public PowerupComponent(GameObject gameObject, Simulation simulation, Messages.UnitPower active, Messages.UnitPower automatic) {
            this.gameObject = gameObject;
            this.simulation = simulation;
            this.active = active;
            this.automatic = automatic;
        }

        /// <summary>
        /// The phase of the power: Charging while one charges. These powers fire at the end of their
        /// charge, so they have no recovering or deploying phase.
        /// </summary>
        public enum State {
            None,
            Charging,
            Recovering,
            Deploying,
        }

        public bool Attacking {
            get { return charging != PowerType.None; }
        }

        public State CurrentState {
            get { return Attacking ? State.Charging : State.None; }
        }

        /// <summary>
        /// The seconds left in CurrentState.
        /// </summary>
        public float GetStateTimeLeft() {
            return Attacking ? chargeTime : 0;
        }

        /// <summary>
        /// The depth in the power's chain, and the repeats done at it: these powers have no chain
        /// and no repeats.
        /// </summary>
        public int Depth {
            get { return 0; }
        }

        public int RepeatCount {
            get { return 0; }
        }

        public int MaxActiveDepth {
            get { return 0; }
        }

        /// <summary>
        /// The seconds before the active power can be fired again.
        /// </summary>
        public float Cooldown {
            get { return cooldown; }
        }

        public Messages.UnitPower GetActivePowerup() {
            return active;
        }

        /// <summary>
        /// The power of that type at a depth of its chain. These powers have no chain, so only
        /// depth 0 has one.
        /// </summary>
        public Messages.UnitPower GetPowerup(PowerType type, int depth) {
            if (depth > 0) return null;
            return type == PowerType.Active ? active : type == PowerType.Automatic ? automatic : null;
        }

        public bool CanDeployActive() {
            return active != null && !Attacking && cooldown <= 0;
        }

        public void Charge(PowerType type) {
            var power = GetPowerup(type, 0);
            if (power == null) return;
            charging = type;
            chargeTime = power.charge;
            gameObject.DispatchEvent(new ViewEventArgs { type = "OnViewCharge", target = gameObject, powerType = type, powerId = power.id });
        }

        public override void Update(float deltaTime) {
            if (cooldown > 0) cooldown -= deltaTime;
            if (!Attacking) return;
            chargeTime -= deltaTime;
            if (chargeTime > 0) return;
            var type = charging;
            var power = GetPowerup(type, 0);
            charging = PowerType.None;
            if (type == PowerType.Active) cooldown = power.cooldown;
            foreach (var target in InfluenceHelper.FindTargets(simulation, power.influence, gameObject, gameObject.posx, gameObject.lane)) {
                GameUtils.AttackUnit(new AttackContext(gameObject, target, simulation, power.hitParams.Copy()), true);
            }
            gameObject.DispatchEvent(new ViewEventArgs {
                type = "OnViewDeploy", target = gameObject, powerType = type, powerId = power.id, position = gameObject.posx, lane = gameObject.lane
            });
            if (mustDieAfterPowerup) {
                GameUtils.OnUnitDied(new AttackContext(null, gameObject, simulation, new Messages.HitParams()));
            }
        }

        public override void SetState(Messages.GameObjectState s) {
            charging = s.powerupState.charging;
            chargeTime = s.powerupState.chargeTime;
            cooldown = s.powerupState.cooldown;
            playerId = s.powerupState.playerId;
            mustDieAfterPowerup = s.powerupState.mustDieAfterPowerup;
        }

        public override void GetState(Messages.GameObjectState s) {
            s.powerupState = new Messages.PowerupComponentState {
                charging = charging, chargeTime = chargeTime, cooldown = cooldown, playerId = playerId, mustDieAfterPowerup = mustDieAfterPowerup
            };
        }
    }
}
