/*
 * Scenario tests for the battle simulation: each test builds a Battle, places units on lanes at x
 * positions, steps or runs the simulation, and asserts exact health, mana, stat and position
 * values. Three helpers support them. Hit applies one hit to a target without waiting for a real
 * attack. InFlight counts a shooter's live projectiles through its state snapshot. Bytes turns any
 * MessageData into raw bytes so that two whole simulation states can be compared for equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Messages;
using Model;
using ServiceMessages;
using Xunit;

public class SimulationTests
{
	static void Hit(Battle battle, Common.GameObject attacker, Common.GameObject target, HitParams hit)
	{
		// The hit goes straight through GameUtils.AttackUnit, so its damage, stun or shove lands
		// within the current frame, before any Step.
		GameUtils.AttackUnit(new AttackContext(attacker, target, battle.Sim, hit), true);
	}

	static int InFlight(Common.GameObject shooter)
	{
		// Reads the projectile count from a state snapshot, the same data a save would hold,
		// rather than from the component's own fields.
		var state = new GameObjectState();
		shooter.ProjectileComponent.GetState(state);
		return state.projectileState.projectiles.Count;
	}

	static byte[] Bytes(MessageData data)
	{
		// Two states give equal byte arrays only if every serialized field matches, so a byte
		// comparison covers the whole state at once.
		Message message = Message.Create("State");
		data.Serialize(message);
		var stream = new System.IO.MemoryStream();
		message.Write(new System.IO.BinaryWriter(stream));
		return stream.ToArray();
	}

	[Fact]
	public void MeleeUnitKillsAnEnemyInRangeAndItsTeamGetsTheMana()
	{
		var battle = new Battle();
		var knight = battle.Hero("knight", battle.Red, UnitType.Unit1, 14);
		var archer = battle.Hero("archer", battle.Blue, UnitType.Unit2, 15);
		// The loop stops once the archer is gone, so the mana and charge checks below see the kill
		// and nothing later.
		battle.RunUntil(() => battle.Dead(archer), 10);

		Assert.True(knight.health > 0);
		ManaComponent red = battle.RedInvoker.ManaComponent, blue = battle.BlueInvoker.ManaComponent;
		// Red's mana must be exactly 1 above Blue's, to 3 decimals, so the kill's reward is
		// isolated from the regular refill both teams get.
		Assert.Equal(blue.Mana + 1, red.Mana, 3);
		Assert.Equal(1, red.SuperCharge);
		Assert.Equal(0, blue.SuperCharge);
		Assert.True(battle.BlueInvoker.SummonerComponent.HasCooldown(UnitType.Unit2));
		// The dead hero's slot is on cooldown, so a respawn command for it is refused.
		Assert.False(battle.Command(battle.Blue, GameButton.SpawnUnit, UnitType.Unit2));
	}

	[Fact]
	public void RangedUnitsProjectileHitsAfterItsFlight()
	{
		var battle = new Battle();
		var archer = battle.Add("archer", PlayerTeam.Red, 10);
		var knight = battle.Add("knight", PlayerTeam.Blue, 14);
		// Stops while the first projectile is still in the air; the knight's 300 shows it has not
		// yet been hit.
		battle.RunUntil(() => InFlight(archer) == 1, 2);
		Assert.Equal(300, knight.health);
		battle.RunUntil(() => InFlight(archer) == 0, 1);
		// 300 - 270 = 30, the damage of one projectile landing after its flight.
		Assert.InRange(knight.health, 270, 270.1f);
	}

	[Fact]
	public void AreaAttackHitsTheNearestFullyAndTheOthersInPart()
	{
		var battle = new Battle();
		battle.Add("mage", PlayerTeam.Red, 14);
		var targets = new[] { 15, 15.5f, 16.5f, 17.5f }.Select(x => battle.Add("archer", PlayerTeam.Blue, x)).ToList();
		battle.RunUntil(() => targets[0].health < 150, 2);
		// The archers start at 150, since the loop waits for the nearest one to drop below that.
		// The nearest at 15 loses 40, the two at 15.5 and 16.5 lose 20 each, and the one at 17.5
		// is out of the area and keeps 150.
		Assert.Equal(new float[] { 110, 130, 130, 150 }, targets.Select(t => t.health));

		// A target the first hit kills leaves the others' hits as they were.
		battle = new Battle();
		battle.Add("mage", PlayerTeam.Red, 14);
		targets = new[] { 15, 15.5f, 16.5f }.Select(x => battle.Add("archer", PlayerTeam.Blue, x)).ToList();
		// With 30 hp the nearest archer dies from its 40-damage share of the first hit.
		targets[0].LivingComponent.health = 30;
		battle.RunUntil(() => targets[0].health <= 0, 2);
		Assert.Equal(new float[] { 130, 130 }, targets.Skip(1).Select(t => t.health));
	}

	[Fact]
	public void AutomaticPowerFiresWhenItsTriggerHoldsAndNotBefore()
	{
		var battle = new Battle();
		var golem = battle.Add("golem", PlayerTeam.Red, 14);
		var knight = battle.Add("knight", PlayerTeam.Blue, 15.5f);
		golem.LivingComponent.health = 560;
		// At 560 hp the trigger does not hold, so for 60 steps the power never starts.
		for (int i = 0; i < 60; i++)
		{
			battle.Sim.Step();
			Assert.False(golem.PowerupComponent.Attacking);
		}
		// Dropping to 380 hp meets the trigger, and the very next step starts the power.
		golem.LivingComponent.health = 380;
		battle.Sim.Step();
		Assert.True(golem.PowerupComponent.Attacking);
		float before;
		// Keeps the knight's health from just before the step that reaches Deploying, so the
		// difference below is that step's damage alone: 60.
		do
		{
			before = knight.health;
			battle.Sim.Step();
		} while (golem.PowerupComponent.CurrentState != PowerupComponent.State.Deploying);
		Assert.InRange(before - knight.health, 59.9f, 60);

		// "once": it does not fire again, though hp stays low and the cooldown is over.
		golem.LivingComponent.health = 300;
		battle.Run(3);
		Assert.False(golem.PowerupComponent.Attacking);
	}

	[Fact]
	public void BonusesAreClaimedByTheRightTeam()
	{
		var battle = new Battle();
		var pickup = battle.Add("bonus_pickup", PlayerTeam.None, 15);
		battle.Hero("knight", battle.Red, UnitType.Unit1, 12);
		battle.Hero("knight", battle.Blue, UnitType.Unit1, 20);
		var breakable = battle.Add("bonus_break", PlayerTeam.None, 15, 1);
		battle.Add("golem", PlayerTeam.Red, 14, 1);
		var blueKnight = battle.Add("knight", PlayerTeam.Blue, 16, 1);
		// The red hero at 12 is 3 from the pickup and the blue hero at 20 is 5 away, so Red
		// reaches it first; the owner is the red player's id.
		battle.RunUntil(() => pickup.BonusComponent.Claimed, 2);
		Assert.Equal(PlayerTeam.Red, pickup.team);
		Assert.Equal("player1", pickup.owner);
		battle.RunUntil(() => battle.Dead(pickup), 1);
		battle.RunUntil(() => breakable.BonusComponent.Claimed, 3);
		Assert.Equal(PlayerTeam.Red, breakable.team);
		var pools = (BreakBonus)breakable.BonusComponent;
		// Each team has its own pool on the breakable bonus. Red's golem empties Red's pool to 0
		// while Blue's pool still holds 30, so Red claims it.
		Assert.Equal(new float[] { 0, 30 }, new[] { pools.RedHP, pools.BlueHP });
		battle.Sim.Step();
		Assert.True(battle.Dead(breakable));
		// After the claim the breakable object is removed within one step, and the blue knight no
		// longer targets it.
		Assert.NotSame(breakable, blueKnight.AttackComponent.Enemy);

		var zone = new Battle();
		var control = zone.Add("bonus_control", PlayerTeam.None, 15);
		var bonus = (ControlBonus)control.BonusComponent;
		// The knight is stunned so it stays at 14.5, inside the zone; only standing there raises
		// control, about 1 per second.
		zone.Add("knight", PlayerTeam.Red, 14.5f).LivingComponent.Stun(10, null, false);
		zone.Run(1);
		float reached = bonus.CurrentControl;
		Assert.InRange(reached, 0.99f, 1.01f);
		var blue = zone.Add("knight", PlayerTeam.Blue, 15.5f);
		blue.LivingComponent.Stun(10, null, false);
		zone.Run(2);
		// With a stunned blue knight also in the zone, control stays frozen at its value for the
		// full 2 seconds.
		Assert.Equal(reached, bonus.CurrentControl);
		// Killing the blue knight leaves Red alone in the zone, so control rises again until the
		// claim.
		GameUtils.OnUnitDied(new AttackContext(null, blue, zone.Sim, new HitParams()));
		zone.RunUntil(() => bonus.Claimed, 2.1f);
		Assert.Equal(PlayerTeam.Red, control.team);
	}

	[Fact]
	public void StunRegenerationAndMagicResistance()
	{
		var battle = new Battle();
		var red = battle.Add("knight", PlayerTeam.Red, 10);
		var blue = battle.Add("knight", PlayerTeam.Blue, 20, 1);

		Hit(battle, red, blue, new HitParams { damage = 30 });
		// The knight is at 300, so a 30-damage hit leaves 270.
		Assert.Equal(270, blue.health);
		battle.Run(1);
		// One second of regeneration brings 270 to 272.
		Assert.Equal(272, blue.health, 2);

		// A shove of 2 units at speed 5 takes 2 / 5 = 0.4 s, while the stun lasts 1 s.
		Hit(battle, red, blue, new HitParams { stun_time = 1, shove_speed = 5, shove_amount = 2 });
		Assert.Equal(1, blue.stunCooldown);
		Assert.True(blue.MoveComponent.Retreating);
		float x = blue.posx;
		battle.Run(0.4f);
		// After 0.4 s the shove is complete: the knight sits exactly 2 units back.
		Assert.Equal(x + 2, blue.posx, 3);
		battle.Run(0.5f);
		// At 0.9 s the knight is still stunned and has not moved.
		Assert.Equal(x + 2, blue.posx, 3);
		battle.Run(0.2f);
		// At 1.1 s the stun is over and the blue knight walks back toward the red one, so its x
		// drops.
		Assert.True(blue.posx < x + 2);

		var golem = battle.Add("golem", PlayerTeam.Blue, 25, 1);
		Hit(battle, red, golem, new HitParams { magic_damage = 100 });
		// The expected 730 shows that the 100 magic damage removed much less than 100 health.
		Assert.Equal(730, golem.health, 2);
	}

	[Fact]
	public void AShotThatSlowsSlowsItsTargetsAttacksForItsTime()
	{
		var battle = new Battle();
		var healer = battle.Add("healer", PlayerTeam.Red, 10);
		var knight = battle.Add("knight", PlayerTeam.Blue, 14);
		battle.RunUntil(() => knight.Stats.attack_rate > 1, 2);
		// The slow doubles attack_rate from 1 to 2, and the three phases add up to the new rate:
		// 0.6 + 0.6 + 0.8 = 2.
		Assert.Equal(new[] { 2f, 0.6f, 0.6f, 0.8f }, new[] { knight.Stats.attack_rate, knight.Stats.charge, knight.Stats.recover, knight.Stats.attack_idle });
		// Original keeps the unmodified stats, which is what the slow is restored to when it ends.
		Assert.Equal(1, knight.StatsComponent.Original.attack_rate);
		// Killing the healer does not lift the slow: it stays at 2 after 0.7 s and has ended by
		// 0.9 s, on its own timer.
		GameUtils.OnUnitDied(new AttackContext(null, healer, battle.Sim, new HitParams()));
		battle.Run(0.7f);
		Assert.Equal(2, knight.Stats.attack_rate);
		battle.Run(0.2f);
		Assert.Equal(1, knight.Stats.attack_rate);
	}

	[Fact]
	public void TheDodgeFiresWhenItsUnitIsHitAndSoaksTheNextHitOrSlow()
	{
		var battle = new Battle();
		var dragon = battle.Add("dragon", PlayerTeam.Blue, 15);
		battle.Add("knight", PlayerTeam.Red, 14);
		// The knight's hits set evasionTime, which starts the dodge.
		battle.RunUntil(() => dragon.LivingComponent.evasionTime > 0, 4);
		float health = dragon.health;
		battle.RunUntil(() => dragon.LivingComponent.evasionTime == 0, 2);
		// Health is unchanged over the whole evasion window, so every hit during it was soaked.
		Assert.Equal(health, dragon.health);
		// Once evasion ends, hits do damage again.
		battle.RunUntil(() => dragon.health < health, 2);

		// A slow that comes while it evades is shrugged off: the attacks get no slower.
		battle = new Battle();
		dragon = battle.Add("dragon", PlayerTeam.Blue, 15);
		battle.Add("healer", PlayerTeam.Red, 11);
		battle.RunUntil(() => dragon.LivingComponent.evasionTime > 0, 4);
		// A buff is no harm: it is not evaded, and the dodge goes on.
		Assert.False(dragon.LivingComponent.EvadeModifiers(new[] { new StatModifier { field = "dps", sum = 5 } }));
		Assert.True(dragon.LivingComponent.evasionTime > 0);
		float rate = 0;
		while (dragon.LivingComponent.evasionTime > 0)
		{
			// Remembers the rate before each step so the check below compares the last evading
			// frame with the one after it.
			rate = dragon.Stats.attack_rate;
			battle.Sim.Step();
		}
		// The healer's slow arrived during evasion, so the attack rate never grew.
		Assert.True(dragon.Stats.attack_rate <= rate);
	}

	[Fact]
	public void AnOnDeathPowerFiresWhenItsUnitDies()
	{
		var battle = new Battle();
		var mage = battle.Add("mage", PlayerTeam.Red, 14);
		var golem = battle.Add("golem", PlayerTeam.Blue, 15);
		battle.RunUntil(() => mage.health <= 0, 10);
		// The power is already attacking while the dying mage is still present.
		Assert.True(mage.PowerupComponent.Attacking);
		float before = golem.health;
		battle.RunUntil(() => battle.Dead(mage), 1);
		// Between the mage reaching zero health and its removal, the power takes exactly 42 from
		// the golem.
		Assert.Equal(before - 42, golem.health, 3);
	}

	[Fact]
	public void ManaRefillsToItsCapPaysForPowerUpsAndComesFromTheEnemyInvoker()
	{
		var battle = new Battle();
		var mana = battle.RedInvoker.ManaComponent;
		battle.Run(4);
		// Mana starts empty and refills at about 1 per 4 seconds.
		Assert.Equal(1, mana.Mana, 2);
		battle.Run(20);
		// After 24 seconds mana stops at its cap of 4.
		Assert.Equal(4, mana.Mana);

		battle.Hero("knight", battle.Red, UnitType.Unit1, 14);
		var golem = battle.Add("golem", PlayerTeam.Blue, 15.5f);
		Assert.True(battle.Command(battle.Red, GameButton.Powerup, UnitType.Unit1));
		// The power-up costs 2, taking mana from 4 to 2.
		Assert.Equal(2, mana.Mana, 2);
		Assert.False(battle.Command(battle.Red, GameButton.Powerup, UnitType.Unit1));
		battle.Run(0.24f);
		// The power stuns the golem for more than 1.7 s but leaves its health at 760.
		Assert.Equal(760, golem.health);
		Assert.True(golem.stunCooldown > 1.7f);
		Assert.False(battle.Command(battle.Red, GameButton.Powerup, UnitType.Unit1));
		// The Invoker slot has no power-up to fire, so this command is also refused.
		Assert.False(battle.Command(battle.Red, GameButton.Powerup, UnitType.Invoker));

		var events = new List<SimulationEvent>();
		battle.Sim.OnEvent += (sender, e) => events.Add(e);
		float before = mana.Mana;
		// A hit with no attacker on the enemy invoker still gives Red 1 mana and raises exactly
		// one event, with the invoker as its target.
		Hit(battle, null, battle.BlueInvoker, new HitParams { damage = 150 });
		Assert.Equal(before + 1, mana.Mana, 3);
		Assert.Equal("InvokerFractionDamaged", events.Single().type);
		Assert.Same(battle.BlueInvoker, events.Single().target);
	}

	[Fact]
	public void BotDeploysInTheContestedLaneAndHoldsWhileBlocked()
	{
		var battle = new Battle();
		// The fixed seed keeps the bot's random choices the same on every run.
		var bot = new BotSmartAI(new Random(3), battle.Blue, 9, new Dictionary<string, float>(), ContentFiles.Load());
		foreach (var slot in new[] { UnitType.Unit1, UnitType.Unit2, UnitType.Unit3 })
		{
			// Each slot is spawned and its hero killed at once, so the bot must decide with all
			// three slots just used.
			Assert.True(battle.Command(battle.Blue, GameButton.SpawnUnit, slot));
			var hero = battle.Sim.GetObjectsOfTeam(PlayerTeam.Blue).Single(o => o.unitType == slot);
			GameUtils.OnUnitDied(new AttackContext(null, hero, battle.Sim, new HitParams()));
		}
		battle.Add("knight", PlayerTeam.Red, 16, 1);

		PlayerCommand command = null;
		battle.RunUntil(() => (command = bot.Evaluate(battle.Sim)) != null, 14);
		// The bot issues nothing for the first 10 seconds.
		Assert.True(battle.Sim.GetFrame() * Simulation.FrameTime >= 10);
		Assert.Equal(GameButton.SpawnUnit, command.buttonId);
		// The bot deploys in lane 1, where the red knight is, as player 2 and stamped with the
		// current frame.
		Assert.Equal(1, command.laneId);
		Assert.Equal(2, command.playerId);
		Assert.Equal(battle.Sim.GetFrame(), command.frame);
		// Applying the bot's command through the normal input path must succeed and place a unit
		// of the chosen type in lane 1.
		Assert.True(InGame.Input.CommandHandler.Apply(battle.Sim, command));
		Assert.Contains(battle.Sim.GetObjectsOfTeam(PlayerTeam.Blue), o => o.lane == 1 && o.unitType == (UnitType)command.key);
	}

	[Fact]
	public void SaveTakenMidFightRestoresIntoAFreshSimulation()
	{
		var battle = new Battle();
		battle.Hero("knight", battle.Red, UnitType.Unit1, 14);
		battle.Hero("archer", battle.Blue, UnitType.Unit2, 18);
		battle.Add("archer", PlayerTeam.Blue, 25, 1).PowerupComponent.Charge(PowerType.Active);
		battle.Add("healer", PlayerTeam.Blue, 16);
		battle.Add("knight", PlayerTeam.Red, 14, 1);
		battle.Add("bonus_break", PlayerTeam.None, 15, 1);
		battle.Add("bonus_control", PlayerTeam.None, 8);
		battle.Add("archer", PlayerTeam.Red, 8.5f).LivingComponent.Stun(10, null, false);
		// After 0.6 s the fight has built up the state checked below: a projectile in flight, a
		// half-drained bonus pool, some zone control, a charged power-up and a slow on a knight.
		battle.Run(0.6f);

		SimulationState saved = battle.Sim.GetState();
		Assert.Contains(saved.objects, o => o.projectileState != null && o.projectileState.projectiles.Count == 1);
		Assert.Contains(saved.objects, o => o.unitId == "bonus_break" && o.bonusState.value1 == 30);
		Assert.Contains(saved.objects, o => o.unitId == "bonus_control" && o.bonusState.value1 > 0.5f);
		Assert.Contains(saved.objects, o => o.unitId == "archer" && o.powerupState.depth == 1);
		Assert.Contains(saved.objects, o => o.unitId == "knight" && o.statsState.modifiers.Count == 1);
		// The state goes through the same message serialize and parse round trip a rejoining
		// client uses, then loads into a new Simulation.
		Message message = Message.Create("Rejoin");
		saved.Serialize(message);
		var received = new SimulationState();
		received.ParseFromMessage(message);
		var fresh = new Simulation(CoreContent.Globals);
		fresh.SetState(received);

		for (int i = 0; i < 100; i++)
		{
			battle.Sim.Step();
			fresh.Step();
		}
		// 100 more steps on both simulations must yield byte-identical states, so the restore left
		// nothing out that affects later frames.
		Assert.Equal(Bytes(battle.Sim.GetState()), Bytes(fresh.GetState()));
	}

	[Fact]
	public void MatchScoreGoesIntoTheProfile()
	{
		var battle = new Battle();
		battle.Hero("golem", battle.Red, UnitType.Unit4, 17);
		// Only the lane 0 tower is taken, the lane the red golem hero attacks in.
		var tower = battle.Sim.GetObjectsByType(GameObjectType.Tower, PlayerTeam.Blue).First(o => o.lane == 0);
		battle.RunUntil(() => battle.Dead(tower), 40);
		battle.Red.GetProfile().accumulatedScore.score = 5;
		ResultScreenReward.AddReward(battle.Sim, battle.Red);
		// Destroying the tower scores 1, added to the stored 5.
		Assert.Equal(6, battle.Red.GetProfile().accumulatedScore.score);

		// The beaten invoker is in the pool; its player starts a score of 0.
		GameUtils.OnUnitDied(new AttackContext(null, battle.BlueInvoker, battle.Sim, new HitParams()));
		// With the tower and the blue invoker both beaten, the red invoker's score is 2.
		Assert.Equal(2, battle.RedInvoker.ScoreComponent.GetScore());
		battle.Blue.GetProfile().accumulatedScore = null;
		ResultScreenReward.AddReward(battle.Sim, battle.Blue);
		// When the profile has no accumulated score, AddReward creates one at 0 for the losing
		// player.
		Assert.Equal(0, battle.Blue.GetProfile().accumulatedScore.score);
	}

	[Fact]
	public void AReservationPushesASpotOutOfAnotherTeamsCircle()
	{
		var tickets = new InGame.View.TicketSystem();
		tickets.AddReservation(new InGame.View.Reservation { position = new UnityEngine.Vector2(0, 0), radius = 1, team = PlayerTeam.Blue });
		var none = UnityEngine.Vector2.zero;
		bool found;
		var spot = tickets.FindSpot(new UnityEngine.Vector2(0.5f, 0), 0.5f, PlayerTeam.Red, none, none, 10, none, false, out found);
		Assert.True(found);
		// A red spot of radius 0.5 is pushed out of the blue circle of radius 1 to 1 + 0.5 = 1.5.
		Assert.Equal(1.5f, spot.x, 3);
		spot = tickets.FindSpot(new UnityEngine.Vector2(0.5f, 0), 0.5f, PlayerTeam.Blue, none, none, 10, none, false, out found);
		// The blue spot is not pushed out of its own team's circle.
		Assert.Equal(0.5f, spot.x, 3);
		// A spot pushed onto the edge of a circle is free, whatever the float rounding.
		tickets.AddReservation(new InGame.View.Reservation { position = new UnityEngine.Vector2(4, 0), radius = 0.5f, team = PlayerTeam.Blue });
		spot = tickets.FindSpot(new UnityEngine.Vector2(3.5f, 0), 0.3f, PlayerTeam.Red, none, none, 10, none, false, out found);
		Assert.True(found);
		// 4 - 0.5 - 0.3 = 3.2, the point where the spot just touches the circle.
		Assert.Equal(3.2f, spot.x, 3);

		// Between two overlapping circles the spot goes to a point that touches both.
		tickets.AddReservation(new InGame.View.Reservation { position = new UnityEngine.Vector2(2, 0), radius = 1, team = PlayerTeam.Unknown });
		spot = tickets.FindSpot(new UnityEngine.Vector2(1, 0.1f), 0.5f, PlayerTeam.Red, none, none, 10, none, false, out found);
		Assert.True(found);
		Assert.Equal(1f, spot.x, 3);
		// The spot must be 1 + 0.5 = 1.5 from both (0,0) and (2,0), so x = 1 and y = sqrt(1.5² -
		// 1²) = sqrt(1.25), about 1.118.
		Assert.Equal(Math.Sqrt(1.25), spot.y, 3);
	}
}
