/*
 * Base for pickups that a claimer takes over: Activate hands the bonus to the claimer and then
 * fires its active power or removes it. Subclasses add their own state through GetStateImpl and
 * SetStateImpl, which run after the shared claimed flag and claimer id.
 */
using System.Collections.Generic;
using Messages;


namespace Common
{
    public abstract class BonusComponent : Component
    {
        protected int claimerId;
        protected Simulation simulation;
        protected GameObject gameObject;

        public BonusComponent(Simulation simulation, GameObject gameObject)
        {
            this.simulation = simulation;
            this.gameObject = gameObject;
        }

        protected bool claimed { get; private set; }
        public bool Claimed { get { return claimed; } }

        /// <summary>
        /// Team and owner switch to the claimer's before the view event. With a PowerupComponent
        /// the bonus takes the claimer's playerId, which needs the claimer to have one too, charges
        /// its active power and is marked to die afterwards; without one it is reported dead at
        /// once with no attacker.
        /// </summary>
        protected void Activate(GameObject claimer, Dictionary<string, float> viewParameters = null)
        {
            claimed = true;
            claimerId = claimer.gameObjectId;
            gameObject.team = claimer.team;
            gameObject.owner = claimer.owner;
            
            gameObject.DispatchEvent(new ViewEventArgs {
                type = "OnViewBonusActivate",
                target = claimer,
                powerType = PowerType.Active,
                position = gameObject.posx,
                lane = gameObject.lane,
                parameters = viewParameters
            });
            var powerup = gameObject.PowerupComponent;
            if (powerup != null)
            {
                powerup.playerId = claimer.PowerupComponent.playerId;
                powerup.Charge(PowerType.Active);
                powerup.mustDieAfterPowerup = true;
            }
            else
            {
                GameUtils.OnUnitDied(new AttackContext(null, gameObject, simulation, new Messages.HitParams()));
            }
        }

        protected virtual void SetStateImpl(Messages.GameObjectState s)
        {
        }

        protected virtual void GetStateImpl(Messages.GameObjectState s)
        {
        }

        public override void SetState(Messages.GameObjectState s)
        {
            claimed = s.bonusState.claimed;
            claimerId = s.bonusState.claimerId;
            SetStateImpl(s);
        }

        /// <summary>
        /// Subclass state is written through GetStateImpl and restored through SetStateImpl.
        /// </summary>
        public override void GetState(Messages.GameObjectState s)
        {
            s.bonusState = new Messages.BonusComponentState
                {
                    claimed = claimed,
                    claimerId = claimerId
                };
            GetStateImpl(s);
        }

        /// <summary>
        /// Default absorbs nothing: both outputs are 0.
        /// </summary>
        internal virtual void OnAttacked(AttackContext context, out float damageDone, out float magicDamageDone)
        {
            damageDone = 0;
            magicDamageDone = 0;
        }
    }
}
