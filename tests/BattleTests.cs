/*
 * xUnit tests that drive the whole game one EngineHost frame at a time. Each test builds a Game in
 * a using block and loads the Battle scene through StartBattle, either without match info or with
 * a local Match built here. It then taps named scene objects by sending OnClick and checks
 * simulation state, UI widgets, Messenger broadcasts and TrackingClient.Events. Run steps a fixed
 * span of time, and RunUntil steps until a condition holds and fails past a limit. The tests rely
 * on scene object names such as HeroN, LaneN, UI_Root and "Bars_" plus a view's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Messages;
using ServiceMessages;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The battle scene on a logged-in game, stepped by the frame loop at 0.04 s a frame: the
/// server's match against its bot, or a launcher's match against an opponent that does nothing.
/// </summary>
public class BattleTests
{
	/// <summary>
	/// Loads the scene and runs one frame so its objects start before any match is requested.
	/// Without info it does not call StartMatch; it only waits.
	/// </summary>
	internal static GameManager StartBattle(GameStartInfo info = null)
	{
		SceneManager.LoadScene("Battle");
		EngineHost.Frame();
		if (info != null)
		{
			GameManager.Instance.StartMatch(info);
		}
		// EngineHost.RunUntil reports success as a bool, hence the Assert.True. The local RunUntil
		// below asserts by itself instead.
		Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetSimulation() != null, 10f));
		return GameManager.Instance;
	}

	/// <summary>
	/// The local player (Red) against an opponent that does nothing (Blue).
	/// </summary>
	static GameStartInfo Match(Game game, string cinematic = "")
	{
		// The battleId "local" is the value the pickup test later finds in the tracked
		// battle_event.
		var info = new GameStartInfo { battleId = "local", cinematic = cinematic };
		foreach (var team in new[] { PlayerTeam.Red, PlayerTeam.Blue })
		{
			// Blue gets a bare profile with id "opponent", the owner id that UNIT_CLICKED later
			// reports for enemy units.
			var config = new PlayerConfig { profile = team == PlayerTeam.Red ? game.Profile.pub : new PublicProfile { id = "opponent" } };
			// Each player id is the team's enum value cast to int.
			config.connection.playerId = (int)team;
			config.connection.team = team;
			// Both sides field the same five unit ids. The lane tap test expects slot Unit1 to
			// deploy "knight", the second entry.
			config.army.heroes.AddRange(new[] { "invoker", "knight", "archer", "healer", "golem" });
			info.playersConfig.Add(config);
		}
		return info;
	}

	/// <summary>
	/// Steps Math.Round(seconds / FrameTime) frames, so Run(1) is 25 frames at 0.04 s. Rounding
	/// keeps float error such as 24.999... from dropping a frame. Spans under half a frame run
	/// none, and halves round to even.
	/// </summary>
	static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Simulation.FrameTime); i++)
		{
			EngineHost.Frame(Simulation.FrameTime);
		}
	}

	/// <summary>
	/// The condition is checked before each frame, so one already true runs no frame. The test
	/// fails once the summed float time reaches maxSeconds.
	/// </summary>
	internal static void RunUntil(Func<bool> done, float maxSeconds)
	{
		for (float t = 0; !done(); t += Simulation.FrameTime)
		{
			Assert.True(t < maxSeconds, "not within " + maxSeconds + " s");
			EngineHost.Frame(Simulation.FrameTime);
		}
	}

	static void Tap(string name)
	{
		// Taps by sending OnClick to the object found by this name, the message a UI click
		// delivers.
		UnityEngine.GameObject.Find(name).SendMessage("OnClick");
	}

	/// <summary>
	/// Selects the hero on the HUD (unless it is) and taps the lane.
	/// </summary>
	static void TapLane(UnitType slot, int lane)
	{
		// Hero buttons are named "Hero" plus the slot's integer value and lanes "Lane" plus the
		// index. The hero tap is skipped when the HUD already has that slot selected.
		if (Hud_HeroDeploy.UnitSelected != slot)
		{
			Tap("Hero" + (int)slot);
		}
		Tap("Lane" + lane);
	}

	static Common.GameObject Hero(GameManager battle, UnitType slot)
	{
		// Gives the first unit of the player's team in that slot, or null before one is deployed.
		// Tests therefore step a frame after a deploy tap before calling this.
		return battle.GetSimulation().GetObjectsOfTeam(battle.GetPlayerTeam()).FirstOrDefault(o => o.unitType == slot);
	}

	static T Find<T>(string name) where T : UnityEngine.Component
	{
		return UnityEngine.GameObject.Find(name).GetComponent<T>();
	}

	static int Bars()
	{
		// Counts GenericBar components under UI_Root, inactive ones included. It shows that bars
		// exist during a battle and are gone after it.
		return UnityEngine.GameObject.Find("UI_Root").GetComponentsInChildren<GenericBar>(true).Length;
	}

	[Fact]
	public void AMatchAgainstTheBotRunsToItsEndAndItsResultReachesTheProfile()
	{
		using (var game = new Game())
		{
			var battle = StartBattle();
			PlayerProfileData before = game.Profile.Copy();
			// The starting profile holds three quests. Later asserts read quest 1 for a win and
			// quest 2 for three or more stars.
			Assert.Equal(3, before.quests.Count);
			Assert.True(Bars() > 0);
			// Every 50 frames (2 s at 25 frames a second), all four slots are tapped. The lane for
			// each is the slot's value modulo 2.
			var slots = new[] { UnitType.Unit1, UnitType.Unit2, UnitType.Unit3, UnitType.Unit4 };
			for (int frame = 0; battle.GameResult == null; frame++)
			{
				// 25 * 900 frames is 900 s of play; the match must end within that.
				Assert.True(frame < 25 * 900, "the match did not end");
				if (frame % 50 == 0)
				{
					foreach (var slot in slots)
					{
						TapLane(slot, (int)slot % 2);
					}
				}
				EngineHost.Frame(Simulation.FrameTime);
				// Once the pool holds an object of type Invoker, the result must arrive within 10
				// s of frames or the test fails.
				if (battle.GetSimulation().GetPool().Any(o => o.type == GameObjectType.Invoker))
				{
					Assert.True(EngineHost.RunUntil(() => battle.GameResult != null, 10f));
				}
			}

			// The server played the match again from its commands and found the same end.
			bool won = battle.GetEnemyInvoker().health <= 0;
			// Exactly one invoker must be down. The win is read from the enemy's health and must
			// differ from the player's state.
			Assert.NotEqual(won, battle.GetPlayerInvoker().health <= 0);
			Assert.Equal(won ? MessageType.EndMatchResult.Win : MessageType.EndMatchResult.Lose, battle.GameResult.result);
			// Elo is awaited because the profile update arrives some frames after the result.
			Assert.True(EngineHost.RunUntil(() => game.Profile.pub.elo != before.pub.elo, 10f));
			// A win or a loss moves elo 16 either way of 1200, giving 1216 or 1184.
			Assert.Equal(won ? 1216 : 1184, game.Profile.pub.elo);
			Assert.Equal(won ? 1 : 0, game.Profile.stars);
			Assert.Equal(Model.Rank.MAX_RANK, game.Profile.pub.rank);
			// The player invoker's score is this match's stars. It is added to the accumulated
			// score, which the result message's profile must show too.
			int stars = battle.GetPlayerInvoker().ScoreComponent.GetScore();
			Assert.Equal(before.accumulatedScore.score + stars, game.Profile.accumulatedScore.score);
			Assert.Equal(game.Profile.accumulatedScore.score, battle.GameResult.profile.accumulatedScore.score);
			// The client profile and the server's copy must agree on elo.
			Assert.Equal(game.ServerProfile.pub.elo, game.Profile.pub.elo);
			Assert.Equal(won, game.Profile.quests[1].stages[0].completed);
			Assert.Equal(stars >= 3, game.Profile.quests[2].stages[0].completed);

			// The bars go with the game.
			EngineHost.Frame();
			Assert.Equal(0, Bars());
		}
	}

	[Fact]
	public void LaneTapsDeployAHeroAndItsPowerUpOrSayWhyNot()
	{
		using (var game = new Game())
		{
			var battle = StartBattle(Match(game));
			var feedback = new List<MessengerEventsEnum>();
			foreach (var e in new[] { MessengerEventsEnum.FEEDBACK_NO_UNIT_SELECTED, MessengerEventsEnum.FEEDBACK_POWERUP_DEPLOY_WRONG_LANE,
				MessengerEventsEnum.FEEDBACK_NO_MANA, MessengerEventsEnum.FEEDBACK_POWERUP_COOLDOWN })
			{
				// The foreach variable is fresh in each iteration, so each lambda records its own
				// event, in the order the feedback arrives.
				Messenger.AddListener(e, () => feedback.Add(e));
			}
			var lanes = Find<LaneSelectionController>("Lanes");

			// A lane tap with no hero selected gives only FEEDBACK_NO_UNIT_SELECTED.
			Tap("Lane0");
			Assert.Equal(new[] { MessengerEventsEnum.FEEDBACK_NO_UNIT_SELECTED }, feedback);
			// Waits up to 20 s of frames for 4 mana before deploying Unit1 in lane 0.
			RunUntil(() => battle.GetPlayerMana() >= 4, 20);
			TapLane(UnitType.Unit1, 0);
			EngineHost.Frame(Simulation.FrameTime);
			var knight = Hero(battle, UnitType.Unit1);
			Assert.Equal("knight", knight.unitId);
			Assert.Equal(0, knight.lane);

			// With the deployed knight still selected, a tap on another lane reports the wrong
			// lane for its power. The tap on its own lane casts the power without adding feedback,
			// leaving the count at 2.
			Tap("Lane1");
			Assert.Equal(MessengerEventsEnum.FEEDBACK_POWERUP_DEPLOY_WRONG_LANE, feedback.Last());
			Tap("Lane0");
			Assert.Equal(2, feedback.Count);
			// While the power is pending, the lane marks show with only the hero's lane
			// highlighted.
			Assert.True(lanes.marks.activeSelf);
			Assert.True(lanes.highlights[0].activeSelf);
			Assert.False(lanes.highlights[1].activeSelf);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.True(knight.PowerupComponent.Attacking);
			// Mana must equal 2 when both values are rounded to one decimal place, the precision
			// argument of Assert.Equal.
			Assert.Equal(2, battle.GetPlayerMana(), 1);
			Run(1);
			// After 1 s the power is over and the marks hide. Another tap in lane 0 now reports
			// the power's cooldown.
			Assert.False(knight.PowerupComponent.Attacking);
			Assert.False(lanes.marks.activeSelf);
			Tap("Lane0");
			Assert.Equal(MessengerEventsEnum.FEEDBACK_POWERUP_COOLDOWN, feedback.Last());

			// Unit2 is deployed in lane 1 and casts its power at once. A second cast with too
			// little mana gives FEEDBACK_NO_MANA, the fourth feedback in all.
			TapLane(UnitType.Unit2, 1);
			EngineHost.Frame(Simulation.FrameTime);
			Tap("Lane1");
			EngineHost.Frame(Simulation.FrameTime);
			Assert.True(Hero(battle, UnitType.Unit2).PowerupComponent.Attacking);
			Tap("Lane1");
			Assert.Equal(MessengerEventsEnum.FEEDBACK_NO_MANA, feedback.Last());
			Assert.Equal(4, feedback.Count);
		}
	}

	[Fact]
	public void AnAttackOnTheEnemyBaseShowsItsShotsScoreAndMatchEvents()
	{
		using (var game = new Game())
		{
			var battle = StartBattle(Match(game));
			var events = Find<Animator>("MatchEvents");
			// starCount is the label with the player's stars, compared as text.
			var score = Find<ScoreController>("PlayerScore").starCount;
			// Three heroes go to lane 0; after one second of walking, no star has been scored yet.
			TapLane(UnitType.Unit1, 0);
			TapLane(UnitType.Unit2, 0);
			TapLane(UnitType.Unit3, 0);
			Run(1);
			Assert.Equal("0", score.text);

			// A shot flies from its shooter's view to the hit anchor of its target's view.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<ProjectileController>() != null, 20);
			var shot = UnityEngine.Object.FindObjectOfType<ProjectileController>();
			var target = shot.data.target.GetComponent<CharacterEffects>().anchorTargetHit;
			// Distance from the shot to its target view's hit anchor. It must shrink or hold each
			// frame until the shot object is destroyed, which must happen within 2 s.
			float distance = (target.position - shot.transform.position).magnitude;
			Assert.True(distance > 1);
			Vector3 last = shot.transform.position;
			// The loop condition uses the Object's bool conversion, which turns false once the
			// shot is destroyed.
			for (float t = 0; shot; t += Simulation.FrameTime)
			{
				Assert.True(t < 2, "the shot did not land");
				Assert.True((target.position - shot.transform.position).magnitude <= distance);
				distance = (target.position - shot.transform.position).magnitude;
				last = shot.transform.position;
				EngineHost.Frame(Simulation.FrameTime);
			}
			// The last position seen before the shot vanished must lie within 0.75 of the anchor.
			Assert.True((target.position - last).magnitude < 0.75f);

			// Destroying Blue's lane 0 tower must give the player one star and set
			// OnEnemyTowerDestroyed, with no invoker damage flag yet.
			var tower = battle.GetSimulation().GetObjectsByType(GameObjectType.Tower, PlayerTeam.Blue).First(o => o.lane == 0);
			RunUntil(() => tower.health <= 0, 20);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.Equal("1", score.text);
			Assert.Equal("0", Find<ScoreController>("OpponentScore").starCount.text);
			Assert.True(events.GetBool("OnEnemyTowerDestroyed"));
			Assert.False(events.GetBool("OnEnemyInvokerDamaged"));
			// Enemy invoker health at or below 900 counts as damaged here. The match events
			// animator must then show OnEnemyInvokerDamaged and no ally flags.
			RunUntil(() => battle.GetEnemyInvoker().health <= 900, 20);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.True(events.GetBool("OnEnemyInvokerDamaged"));
			Assert.False(events.GetBool("OnAllyTowerDestroyed"));
			Assert.False(events.GetBool("OnAllyInvokerDamaged"));
		}
	}

	[Fact]
	public void APickupAndAControlZoneAreAnnouncedShownAndClaimed()
	{
		using (var game = new Game())
		{
			var battle = StartBattle(Match(game));
			var starts = new List<string>();
			var control = new List<float>();
			var boosts = new List<BoostData>();
			// Each listener records one PICKUP_CONTROL broadcast: the start's string, each control
			// value and each boost.
			Messenger<string>.AddListener(MessengerEventsEnum.PICKUP_CONTROL_START, starts.Add);
			Messenger<float>.AddListener(MessengerEventsEnum.PICKUP_CONTROL_UPDATE, control.Add);
			Messenger<BoostData>.AddListener(MessengerEventsEnum.PICKUP_CONTROL_ACTIVATE, boosts.Add);

			// The pickup is announced at 10 s with its countdown, and appears 5 s later.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<PickupAnticipation>() != null, 11);
			var anticipation = UnityEngine.Object.FindObjectOfType<PickupAnticipation>();
			var countdown = UnityEngine.Object.FindObjectOfType<PickupAnticipationUI>();
			Assert.Equal("bonus_pickup", countdown.icon.spriteName);
			Assert.Equal("bomb", anticipation.projector.material.name);
			Assert.Equal(new Vector3(15, 0, 0), anticipation.transform.position);
			// Halfway through the 5 s countdown, at 2.5 s, the bar reads about half, between 0.4
			// and 0.6.
			Run(2.5f);
			Assert.InRange(countdown.bar.value, 0.4f, 0.6f);
			RunUntil(() => UnityEngine.Object.FindObjectOfType<PickupView>() != null, 3);
			var pickup = UnityEngine.Object.FindObjectOfType<PickupView>();
			Assert.Equal(new Vector3(15, 0, 0), pickup.transform.position);
			EngineHost.Frame(Simulation.FrameTime);
			// A frame after the pickup appears, its announcement objects are destroyed and compare
			// false.
			Assert.False(anticipation);
			Assert.False(countdown);

			// A knight claims it; it flies to the knight and goes with its power.
			TapLane(UnitType.Unit1, 0);
			TapLane(UnitType.Unit2, 1);
			EngineHost.Frame(Simulation.FrameTime);
			var knight = Hero(battle, UnitType.Unit1);
			// The pickup's simulation object has unitId "bonus_pickup"; Single fails if there is
			// none or more than one.
			var model = battle.GetSimulation().GetObjects().Single(o => o.unitId == "bonus_pickup");
			RunUntil(() => model.BonusComponent.Claimed, 12);
			// Claiming moves the pickup to the claimer's team, Red.
			Assert.Equal(PlayerTeam.Red, model.team);
			var anchor = battle.views[knight.gameObjectId].GetComponent<CharacterEffects>().anchorTargetHit;
			Run(0.4f);
			// 0.4 s after the claim, the pickup view is within 1 unit of the knight's hit anchor.
			// It must hide within 2 s.
			Assert.True((anchor.position - pickup.transform.position).magnitude < 1);
			RunUntil(() => !pickup.gameObject.activeSelf, 2);

			// The control zone appears at 25 s in lane 1, where the archer walks through it.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<ControlBonusView>() != null, 6);
			var zone = UnityEngine.Object.FindObjectOfType<ControlBonusView>();
			Assert.Equal(new[] { "boost" }, starts);
			// The lane 1 zone sits LANE_DISTANCE along y, at the pickup's x of 15.
			Assert.Equal(new Vector3(15, CoreGame.GameUtils.LANE_DISTANCE, 0), zone.transform.position);
			Assert.Equal(zone.neutral, zone.projector.material.color);
			// Control starts at 0.5, shown in the neutral colour. Past 0.75 the zone takes the
			// player's colour and its texture offset moves below 0 on y.
			RunUntil(() => control.Count > 0 && control.Last() > 0.75f, 10);
			Assert.Equal(0.5f, control.First());
			Assert.Equal(zone.playerControlled, zone.projector.material.color);
			// The projector and the area material component must hold the very same material
			// object.
			Assert.Same(zone.projector.material, zone.areaMaterial.Material);
			Assert.True(zone.areaMaterial.Material.GetTextureOffset(zone.controlTexture).y < 0);
			RunUntil(() => boosts.Count > 0, 5);
			// Full control, 1 with float slack up to 1.01, activates a 5 s boost for Red. The
			// tracked battle_event then ends in ", )" because no event parameters were passed.
			Assert.InRange(control.Last(), 1f, 1.01f);
			Assert.Equal("boost", boosts.Single().icon);
			Assert.Equal(PlayerTeam.Red, boosts.Single().team);
			Assert.Equal(5f, boosts.Single().time);
			Assert.Equal("battle_event(mode_id=Ranked battle_id=local object_id=" + zone.name + ", )", TrackingClient.Events.Last());
		}
	}

	[Fact]
	public void TheBarsFollowHealthShieldAndPower()
	{
		using (var game = new Game())
		{
			var battle = StartBattle(Match(game));
			TapLane(UnitType.Unit3, 0);
			EngineHost.Frame(Simulation.FrameTime);
			var healer = Hero(battle, UnitType.Unit3);
			// A unit's bars live under an object named "Bars_" plus its view's name.
			var bars = UnityEngine.GameObject.Find("Bars_" + battle.views[healer.gameObjectId].name);
			var health = bars.GetComponentInChildren<HealthBar>(true);
			var shield = bars.GetComponentInChildren<ShieldBar>(true);
			var power = bars.GetComponentInChildren<PowerBar>(true);
			EngineHost.Frame(Simulation.FrameTime);
			// The bars of an unhurt unit with no power charging stay hidden.
			Assert.False(health.gameObject.activeSelf);
			Assert.False(power.gameObject.activeSelf);

			// The power bar fills while the power charges, for the selected hero.
			RunUntil(() => battle.GetPlayerMana() >= 2, 10);
			// The deployed healer is still selected, so tapping its lane casts its power. 0.2 s
			// in, the power bar shows partly filled; 0.2 s later it is hidden again.
			Tap("Lane0");
			Run(0.2f);
			Assert.True(healer.PowerupComponent.Attacking);
			Assert.True(power.gameObject.activeSelf);
			Assert.InRange(power.slider.value, 0.1f, 0.99f);
			Run(0.2f);
			Assert.False(power.gameObject.activeSelf);

			// The enemy tower's shots take the shield, then health.
			RunUntil(() => healer.ShieldComponent.shield < 60, 15);
			Run(0.1f);
			Assert.True(shield.gameObject.activeSelf);
			Assert.Equal(healer.ShieldComponent.shield / 60, shield.slider.value);
			Assert.True(health.gameObject.activeSelf);
			Assert.Equal(1f, health.slider.value);
			RunUntil(() => healer.health < 160, 5);
			Run(0.1f);
			Assert.False(shield.gameObject.activeSelf);
			Assert.Equal(healer.health / 160, health.slider.value);
			// sliderLost trails the health slider after a hit and must catch up within 2 s.
			Assert.True(health.sliderLost.value > health.slider.value);
			RunUntil(() => health.sliderLost.value == health.slider.value, 2);
		}
	}

	[Fact]
	public void AChainedPowersBarFillsThroughItsFirstDepthAndDrainsThroughTheRepeats()
	{
		using (var game = new Game())
		{
			var battle = StartBattle(Match(game));
			TapLane(UnitType.Unit2, 0);
			EngineHost.Frame(Simulation.FrameTime);
			var archer = Hero(battle, UnitType.Unit2);
			var power = UnityEngine.GameObject.Find("Bars_" + battle.views[archer.gameObjectId].name).GetComponentInChildren<PowerBar>(true);
			RunUntil(() => battle.GetPlayerMana() >= 2, 10);
			Tap("Lane0");
			var shown = new List<float>();
			int rainHits = 0;
			RunUntil(() => archer.PowerupComponent.Attacking, 1);
			// Samples every frame while the power runs. It counts frames with depth 1 in Deploying
			// (three expected) and records the bar's value whenever the bar shows.
			for (var chain = archer.PowerupComponent; chain.Attacking; EngineHost.Frame(Simulation.FrameTime))
			{
				rainHits += chain.Depth == 1 && chain.CurrentState == PowerupComponent.State.Deploying ? 1 : 0;
				if (power.gameObject.activeSelf)
				{
					shown.Add(power.slider.value);
				}
			}
			Assert.Equal(3, rainHits);
			// full is the index of the peak. Values up to it never drop and values from it never
			// rise. The bar starts under 0.1, peaks above 0.99 and ends under 0.2, with at least
			// 15 samples before the peak and 9 after.
			int full = shown.IndexOf(shown.Max());
			Assert.Equal(shown.Take(full + 1).OrderBy(v => v), shown.Take(full + 1));
			Assert.Equal(shown.Skip(full).OrderByDescending(v => v), shown.Skip(full));
			Assert.True(shown[0] < 0.1f && shown[full] > 0.99f && shown.Last() < 0.2f);
			Assert.InRange(full, 15, shown.Count - 10);
		}
	}

	[Fact]
	public void TappingAUnitSelectsIt()
	{
		using (var game = new Game())
		{
			var battle = StartBattle(Match(game));
			var clicked = new List<string>();
			var playerClicked = new List<string>();
			// UNIT_CLICKED carries the view object and its owner's profile id. PLAYER_UNIT_CLICKED
			// carries Parameters whose "name" is the slot name.
			Messenger<UnityEngine.GameObject, string>.AddListener(MessengerEventsEnum.UNIT_CLICKED, (go, owner) => clicked.Add(go.name + "/" + owner));
			Messenger<Parameters>.AddListener(MessengerEventsEnum.PLAYER_UNIT_CLICKED, p => playerClicked.Add(p["name"]));
			TapLane(UnitType.Unit1, 0);
			Tap("Hero0");
			Run(2);
			var knight = battle.views[Hero(battle, UnitType.Unit1).gameObjectId];
			var tower = battle.views[battle.GetSimulation().GetObjectsByType(GameObjectType.Tower, PlayerTeam.Blue).First(o => o.lane == 1).gameObjectId];

			// Clicks the world by placing the mouse at the knight's screen point and sending
			// OnClick to UICamera.fallThrough.
			Input.mousePosition = Camera.main.WorldToScreenPoint(knight.transform.position);
			UICamera.fallThrough.SendMessage("OnClick");
			// A click on a friendly unit selects its slot and fires both events.
			Assert.Equal(UnitType.Unit1, Hud_HeroDeploy.UnitSelected);
			Assert.Equal(new[] { "Unit1" }, playerClicked);
			Assert.Equal(knight.name + "/" + game.Profile.pub.id, clicked.Last());
			Assert.True(ControlsHelper.IsOverFriendlyUnit());

			Input.mousePosition = Camera.main.WorldToScreenPoint(tower.transform.position);
			UICamera.fallThrough.SendMessage("OnClick");
			// A click on an enemy tower fires only UNIT_CLICKED, with owner "opponent".
			Assert.Equal(tower.name + "/opponent", clicked.Last());
			Assert.Single(playerClicked);
			Assert.False(ControlsHelper.IsOverFriendlyUnit());

			var parameters = new Parameters();
			parameters.Add("value", "false");
			// After SET_UNITS_CLICKABLE with "false", a click on the knight records nothing, so
			// the tower's click is still the last.
			Messenger<Parameters>.Broadcast(MessengerEventsEnum.SET_UNITS_CLICKABLE, parameters);
			Input.mousePosition = Camera.main.WorldToScreenPoint(knight.transform.position);
			UICamera.fallThrough.SendMessage("OnClick");
			Assert.Equal(tower.name + "/opponent", clicked.Last());
		}
	}

	[Fact]
	public void SurrenderEndsTheMatchAsALossWithItsQuestProgress()
	{
		using (var game = new Game())
		{
			var battle = StartBattle();
			PlayerProfileData before = game.Profile.Copy();
			Run(0.1f);
			var versus = Find<DataProvider>("Versus");
			// The versus screen's strings must match the player's profile and the server's bot.
			Assert.Equal(game.Profile.pub.username, versus.PlayerName);
			Assert.Equal("50", versus.PlayerRank);
			Assert.Equal("51", versus.PlayerRankPlusOne);
			Assert.Equal("1200", versus.PlayerScore);
			Assert.Equal("Bot", versus.EnemyName);
			Assert.Equal("us", versus.EnemyFlag);
			TapLane(UnitType.Unit1, 0);
			Run(1);

			var popUps = UnityEngine.GameObject.Find("PopUps");
			// The first Surrender tap opens the confirmation popup, which is fully shown (alpha 1)
			// after 0.3 s. A second Surrender tap closes it.
			Tap("Surrender");
			var popup = popUps.GetComponentInChildren<Popup>();
			Assert.Equal("popup - surrender", popup.name);
			Assert.Equal("Surrender", popup.header.text);
			Run(0.3f);
			Assert.Equal(1f, popup.panel.alpha);
			Tap("Surrender");
			EngineHost.Frame();
			Assert.Null(popUps.GetComponentInChildren<Popup>());
			Tap("Surrender");
			// After the popup is reopened, its accept button confirms the surrender.
			popUps.GetComponentInChildren<Popup>().accept.gameObject.SendMessage("OnClick");
			int frame = battle.GetSimulation().GetFrame();
			Assert.True(EngineHost.RunUntil(() => battle.GameResult != null, 10f));
			// The simulation frame must not advance between the surrender and the result.
			Assert.Equal(frame, battle.GetSimulation().GetFrame());
			Assert.Equal(MessageType.EndMatchResult.Lose, battle.GameResult.result);
			// A loss takes elo to 1184 and adds no stars and no score.
			Assert.True(EngineHost.RunUntil(() => game.Profile.pub.elo == 1184, 10f));
			Assert.Equal(0, game.Profile.stars);
			Assert.Equal(before.accumulatedScore.score, game.Profile.accumulatedScore.score);

			// Of the result screen's quest lines, only the quest this match progressed stays.
			Assert.Equal(new[] { true, false, false }, game.Profile.quests.Select(q => q.stages[0].completed));
			EngineHost.Frame();
			// Quest0 is the one remaining result line; its check shows the match completed "Play a
			// match".
			var played = Find<ResultQuestProgress>("Quest0");
			Assert.Equal("Play a match", played.title.text);
			Assert.True(played.check.activeSelf);
			Assert.Null(UnityEngine.GameObject.Find("Quest1"));
			Assert.Null(UnityEngine.GameObject.Find("Quest2"));
			Assert.Equal(0, Bars());
		}
	}

	[Fact]
	public void ABossCinematicPlaysBeforeTheMatch()
	{
		using (var game = new Game())
		{
			// The cinematic id is BOSS_CODE followed by the boss name.
			var battle = StartBattle(Match(game, CinematicSequence.BOSS_CODE + "boss_golem_1"));
			var cinematics = Find<Animator>("Cinematics");
			Assert.True(cinematics.GetBool("boss_intro"));
			// The match waits while the cinematic's clip (2 s) plays.
			Assert.True(cinematics.enabled);
			Run(1.9f);
			Assert.Equal(0, battle.GetSimulation().GetFrame());
			Run(1.1f);
			Assert.False(cinematics.enabled);
			// By 3 s, 1 s past the clip's end, between 20 and 25 frames have run.
			Assert.InRange(battle.GetSimulation().GetFrame(), 20, 25);
		}
	}

	[Fact]
	public void ARankedMatchWonThenOneLostShowTheirRankChangeOnTheResultScreen()
	{
		using (var game = new Game())
		{
			// The debug panel is opened first. Rank 12 with 4 badges is then applied, and the
			// server profile must report 4 stars.
			SRDebug.Instance.ShowDebugPanel();
			var options = SROptions.Current;
			options.Rank = 12;
			options.Badges = 4;
			options.Apply();
			Assert.True(EngineHost.RunUntil(() => game.ServerProfile.stars == 4, 10f));
			foreach (bool won in new[] { true, false })
			{
				var battle = StartBattle();
				// WinMatch or LoseMatch ends the match at once through the debug options.
				if (won) options.WinMatch(); else options.LoseMatch();
				Assert.True(EngineHost.RunUntil(() => battle.GameResult != null, 10f));
				Run(1.5f);
				// The win takes rank 12 to 11 and the loss takes it back to 12. The strip centres
				// on that badge in the Diamond league, and the tag shows the old and new rank.
				Assert.Equal(won ? 11 : 12, game.Profile.pub.rank);
				var rank = Find<ResultRankProgress>("Rank");
				var centred = rank.strip.grid.GetComponent<UICenterOnChild>().centeredObject;
				Assert.Equal(won ? "Badge11" : "Badge12", centred.name);
				Assert.Equal("Diamond", centred.GetComponent<LeagueRankResultScreenLogic>().leagueName.text);
				Assert.Equal(won ? "12" : "11", rank.rankTag.prevRankLabel.text);
				Assert.Equal(won ? "11" : "12", rank.rankTag.nextRankLabel.text);
				Assert.True(rank.rankTag.nextRankLabel.gameObject.activeSelf);

				// The fifth star was won and flew to the tag; with none held, the first burnt.
				var star = rank.badges[won ? 4 : 0];
				Assert.Equal(won ? BadgeRanking.TypeEnum.New : BadgeRanking.TypeEnum.Lost, star.Type);
				Assert.True((won ? star.sparkleFx : star.burnFx).activeSelf);
				// Only a won star ends at the tag's badge flight hook.
				Assert.Equal(won, star.transform.position == rank.rankTag.badgeFlightHook.position);
			}
		}
	}

	[Fact]
	public void TheRankStripGoesNeitherAboveTheTopNorBelowTheLowestRank()
	{
		using (var game = new Game())
		{
			// Tries both ends: rank 0 with an upgrade and MAX_RANK with a downgrade must stay
			// centred on the same badge, drawn at scale 1.5.
			foreach (int end in new[] { 0, Model.Rank.MAX_RANK })
			{
				StartBattle();
				var strip = Find<ResultRankProgress>("Rank").strip;
				strip.Initialize(end);
				// Upgrade is started as a coroutine, while Downgrade is a plain call.
				if (end == 0) strip.StartCoroutine(strip.Upgrade()); else strip.Downgrade();
				Run(2);
				var centred = strip.grid.GetComponent<UICenterOnChild>().centeredObject;
				Assert.Equal("Badge" + end, centred.name);
				Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), centred.GetChildByName("rank_icon").transform.localScale);
			}
		}
	}
}
