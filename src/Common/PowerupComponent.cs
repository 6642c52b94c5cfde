namespace Common {
    /// <summary>
    /// Charges and fires an object's powers: the active one (a player's power-up, or a claimed
    /// bonus's) and the automatic one its trigger fires. A power is a chain of depths, each the
    /// power its previous one names as "next" (a power with none is a chain of one). Each depth
    /// charges for its charge time, then deploys: it hits whom its influence affects around the
    /// object (granting them the "evasion" and "unstoppable" seconds of its parameters), fires
    /// again "repeat" times "repeat_cooldown" apart, recovers for its recover time, and the next
    /// depth starts. After the last depth an active power waits its cooldown.
    /// </summary>
    public class PowerupComponent : Component {
        private GameObject gameObject;
        private Simulation simulation;
        private Messages.UnitPower active;
        private Messages.UnitPower automatic;
        private PowerType charging = PowerType.None;
        private State state;
        private int depth;
        private int repeatCount;
        private float timeLeft;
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
        /// The phase of the depth in play: Charging before a hit (the charge, or the wait for a
        /// repeat), Deploying in the step of a hit, then Recovering.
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
            get { return state; }
        }

        /// <summary>
        /// The seconds left in CurrentState.
        /// </summary>
        public float GetStateTimeLeft() {
            return Attacking ? timeLeft : 0;
        }

        /// <summary>
        /// The depth in the chain being played, and the repeats fired or waited for at it.
        /// </summary>
        public int Depth {
            get { return depth; }
        }

        public int RepeatCount {
            get { return repeatCount; }
        }

        /// <summary>
        /// The last depth of the active power's chain.
        /// </summary>
        public int MaxActiveDepth {
            get {
                var last = 0;
                while (GetPowerup(PowerType.Active, last + 1) != null) last++;
                return last;
            }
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
        /// The power of that type at a depth of its chain, or null past its end.
        /// </summary>
        public Messages.UnitPower GetPowerup(PowerType type, int depth) {
            var power = type == PowerType.Active ? active : type == PowerType.Automatic ? automatic : null;
            for (var i = 0; i < depth && power != null; i++) {
                var next = Parameter.ParseString(power.parameters, "next", null);
                power = next != null ? CoreContent.Powers[next] : null;
            }
            return power;
        }

        public bool CanDeployActive() {
            return active != null && !Attacking && cooldown <= 0;
        }

        public void Charge(PowerType type) {
            if (GetPowerup(type, 0) == null) return;
            charging = type;
            depth = 0;
            ChargeDepth();
        }

        private void ChargeDepth() {
            var power = GetPowerup(charging, depth);
            repeatCount = 0;
            state = State.Charging;
            timeLeft = power.charge;
            gameObject.DispatchEvent(new ViewEventArgs { type = "OnViewCharge", target = gameObject, powerType = charging, powerId = power.id });
        }

        public override void Update(float deltaTime) {
            if (cooldown > 0) cooldown -= deltaTime;
            if (!Attacking) return;
            timeLeft -= deltaTime;
            if (timeLeft > 0) return;
            var power = GetPowerup(charging, depth);
            if (state == State.Charging) {
                Deploy(power);
            } else if (state == State.Deploying && repeatCount < Parameter.ParseInt(power.parameters, "repeat", 0)) {
                repeatCount++;
                state = State.Charging;
                timeLeft = Parameter.ParseFloat(power.parameters, "repeat_cooldown", 0);
            } else if (state == State.Deploying && power.recover > 0) {
                state = State.Recovering;
                timeLeft = power.recover;
            } else if (GetPowerup(charging, depth + 1) != null) {
                depth++;
                ChargeDepth();
            } else {
                End();
            }
        }

        private void Deploy(Messages.UnitPower power) {
            state = State.Deploying;
            timeLeft = 0;
            var evasion = Parameter.ParseFloat(power.parameters, "evasion", 0);
            var unstoppable = Parameter.ParseFloat(power.parameters, "unstoppable", 0);
            foreach (var target in InfluenceHelper.FindTargets(simulation, power.influence, gameObject, gameObject.posx, gameObject.lane)) {
                if (evasion > 0) target.LivingComponent.Evade(evasion, gameObject);
                if (unstoppable > 0) target.LivingComponent.Unstoppable(unstoppable, gameObject);
                GameUtils.AttackUnit(new AttackContext(gameObject, target, simulation, power.hitParams.Copy()), true);
            }
            gameObject.DispatchEvent(new ViewEventArgs {
                type = "OnViewDeploy", target = gameObject, powerType = charging, powerId = power.id, position = gameObject.posx, lane = gameObject.lane
            });
        }

        private void End() {
            if (charging == PowerType.Active) cooldown = active.cooldown;
            charging = PowerType.None;
            state = State.None;
            if (mustDieAfterPowerup) {
                GameUtils.OnUnitDied(new AttackContext(null, gameObject, simulation, new Messages.HitParams()));
            }
        }

        public override void SetState(Messages.GameObjectState s) {
            charging = s.powerupState.charging;
            state = s.powerupState.state;
            depth = s.powerupState.depth;
            repeatCount = s.powerupState.repeatCount;
            timeLeft = s.powerupState.timeLeft;
            cooldown = s.powerupState.cooldown;
            playerId = s.powerupState.playerId;
            mustDieAfterPowerup = s.powerupState.mustDieAfterPowerup;
        }

        public override void GetState(Messages.GameObjectState s) {
            s.powerupState = new Messages.PowerupComponentState {
                charging = charging, state = state, depth = depth, repeatCount = repeatCount, timeLeft = timeLeft, cooldown = cooldown,
                playerId = playerId, mustDieAfterPowerup = mustDieAfterPowerup
            };
        }
    }
}
