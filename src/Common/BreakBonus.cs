/*
 * Gives a bonus one hit-point pool for Red attackers and one for Blue, both starting at hp. Each
 * team's attacks damage only its own pool, and OnDeath, passed as the callback to
 * GameUtils.DoDamage, activates the bonus for the attacker. Only the two pools are synced through
 * bonusState; the starting hp is not.
 */
using Messages;

namespace Common {
	public class BreakBonus : BonusComponent {

		private float hp;
		private float redHP;
		private float blueHP;

		public BreakBonus(GameObject gameObject, Simulation simulation, float hp) : base(simulation, gameObject) {
			this.hp = hp;
			this.redHP = hp;
			this.blueHP = hp;
		}

		public float Hp { get { return hp; } }
		public float RedHP { get { return redHP; } }
		public float BlueHP { get { return blueHP; } }

		protected override void GetStateImpl(GameObjectState s) {
			s.bonusState.value1 = redHP;
			s.bonusState.value2 = blueHP;
		}

		protected override void SetStateImpl(GameObjectState s) {
			redHP = s.bonusState.value1;
			blueHP = s.bonusState.value2;
		}

		public override void Update(float deltaTime) {
		}

		/// <summary>
		/// Attacks after the bonus is claimed, with no attacker, or from a team other than Red or
		/// Blue leave both damage outputs at 0.
		/// </summary>
		internal override void OnAttacked(AttackContext context, out float damageDone, out float magicDamageDone) {
			damageDone = 0;
			magicDamageDone = 0;
			if (!claimed) {
				if (context.attacker != null) {
					if (context.attacker.team == PlayerTeam.Red) {
						GameUtils.DoDamage(context, 0.0F, 0.0F, ref redHP, out damageDone, out magicDamageDone, OnDeath);
					} else if (context.attacker.team == PlayerTeam.Blue) {
						GameUtils.DoDamage(context, 0.0F, 0.0F, ref blueHP, out damageDone, out magicDamageDone, OnDeath);
					}
				}
			}
		}

		/// <summary>
		/// Negative pools are clamped to 0 before activation.
		/// </summary>
		private void OnDeath(AttackContext context) {
			if (redHP < 0) redHP = 0;
			if (blueHP < 0) blueHP = 0;
			Activate(context.attacker, null);
		}
	}
}
