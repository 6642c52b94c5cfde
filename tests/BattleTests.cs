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
	static GameManager StartBattle(GameStartInfo info = null)
	{
		SceneManager.LoadScene("Battle");
		EngineHost.Frame();
		if (info != null)
		{
			GameManager.Instance.StartMatch(info);
		}
		Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetSimulation() != null, 10f));
		return GameManager.Instance;
	}

	/// <summary>
	/// The local player (Red) against an opponent that does nothing (Blue).
	/// </summary>
	static GameStartInfo Match(Game game, string cinematic = "")
	{
		var info = new GameStartInfo { battleId = "local", cinematic = cinematic };
		foreach (var team in new[] { PlayerTeam.Red, PlayerTeam.Blue })
		{
			var config = new PlayerConfig { profile = team == PlayerTeam.Red ? game.Profile.pub : new PublicProfile { id = "opponent" } };
			config.connection.playerId = (int)team;
			config.connection.team = team;
			config.army.heroes.AddRange(new[] { "invoker", "knight", "archer", "healer", "golem" });
			info.playersConfig.Add(config);
		}
		return info;
	}

	static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Simulation.FrameTime); i++)
		{
			EngineHost.Frame(Simulation.FrameTime);
		}
	}

	static void RunUntil(Func<bool> done, float maxSeconds)
	{
		for (float t = 0; !done(); t += Simulation.FrameTime)
		{
			Assert.True(t < maxSeconds, "not within " + maxSeconds + " s");
			EngineHost.Frame(Simulation.FrameTime);
		}
	}

	static void Tap(string name)
	{
		UnityEngine.GameObject.Find(name).SendMessage("OnClick");
	}

	/// <summary>
	/// Selects the hero on the HUD (unless it is) and taps the lane.
	/// </summary>
	static void TapLane(UnitType slot, int lane)
	{
		if (Hud_HeroDeploy.UnitSelected != slot)
		{
			Tap("Hero" + (int)slot);
		}
		Tap("Lane" + lane);
	}

	static Common.GameObject Hero(GameManager battle, UnitType slot)
	{
		return battle.GetSimulation().GetObjectsOfTeam(battle.GetPlayerTeam()).FirstOrDefault(o => o.unitType == slot);
	}

	static T Find<T>(string name) where T : UnityEngine.Component
	{
		return UnityEngine.GameObject.Find(name).GetComponent<T>();
	}

	static int Bars()
	{
		return UnityEngine.GameObject.Find("UI_Root").GetComponentsInChildren<GenericBar>(true).Length;
	}

	[Fact]
	public void AMatchAgainstTheBotRunsToItsEndAndItsResultReachesTheProfile()
	{
		using (var game = new Game())
		{
			var battle = StartBattle();
			PlayerProfileData before = game.Profile.Copy();
			Assert.Equal(3, before.quests.Count);
			Assert.True(Bars() > 0);
			var slots = new[] { UnitType.Unit1, UnitType.Unit2, UnitType.Unit3, UnitType.Unit4 };
			for (int frame = 0; battle.GameResult == null; frame++)
			{
				Assert.True(frame < 25 * 900, "the match did not end");
				if (frame % 50 == 0)
				{
					foreach (var slot in slots)
					{
						TapLane(slot, (int)slot % 2);
					}
				}
				EngineHost.Frame(Simulation.FrameTime);
				if (battle.GetSimulation().GetPool().Any(o => o.type == GameObjectType.Invoker))
				{
					Assert.True(EngineHost.RunUntil(() => battle.GameResult != null, 10f));
				}
			}

			// The server played the match again from its commands and found the same end.
			bool won = battle.GetEnemyInvoker().health <= 0;
			Assert.NotEqual(won, battle.GetPlayerInvoker().health <= 0);
			Assert.Equal(won ? MessageType.EndMatchResult.Win : MessageType.EndMatchResult.Lose, battle.GameResult.result);
			Assert.True(EngineHost.RunUntil(() => game.Profile.pub.elo != before.pub.elo, 10f));
			Assert.Equal(won ? 1216 : 1184, game.Profile.pub.elo);
			Assert.Equal(won ? 1 : 0, game.Profile.stars);
			Assert.Equal(Model.Rank.MAX_RANK, game.Profile.pub.rank);
			int stars = battle.GetPlayerInvoker().ScoreComponent.GetScore();
			Assert.Equal(before.accumulatedScore.score + stars, game.Profile.accumulatedScore.score);
			Assert.Equal(game.Profile.accumulatedScore.score, battle.GameResult.profile.accumulatedScore.score);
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
				Messenger.AddListener(e, () => feedback.Add(e));
			}
			var lanes = Find<LaneSelectionController>("Lanes");

			Tap("Lane0");
			Assert.Equal(new[] { MessengerEventsEnum.FEEDBACK_NO_UNIT_SELECTED }, feedback);
			RunUntil(() => battle.GetPlayerMana() >= 4, 20);
			TapLane(UnitType.Unit1, 0);
			EngineHost.Frame(Simulation.FrameTime);
			var knight = Hero(battle, UnitType.Unit1);
			Assert.Equal("knight", knight.unitId);
			Assert.Equal(0, knight.lane);

			Tap("Lane1");
			Assert.Equal(MessengerEventsEnum.FEEDBACK_POWERUP_DEPLOY_WRONG_LANE, feedback.Last());
			Tap("Lane0");
			Assert.Equal(2, feedback.Count);
			Assert.True(lanes.marks.activeSelf);
			Assert.True(lanes.highlights[0].activeSelf);
			Assert.False(lanes.highlights[1].activeSelf);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.True(knight.PowerupComponent.Attacking);
			Assert.Equal(2, battle.GetPlayerMana(), 1);
			Run(1);
			Assert.False(knight.PowerupComponent.Attacking);
			Assert.False(lanes.marks.activeSelf);
			Tap("Lane0");
			Assert.Equal(MessengerEventsEnum.FEEDBACK_POWERUP_COOLDOWN, feedback.Last());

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
			var score = Find<ScoreController>("PlayerScore").starCount;
			TapLane(UnitType.Unit1, 0);
			TapLane(UnitType.Unit2, 0);
			TapLane(UnitType.Unit3, 0);
			Run(1);
			Assert.Equal("0", score.text);

			// A shot flies from its shooter's view to the hit anchor of its target's view.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<ProjectileController>() != null, 20);
			var shot = UnityEngine.Object.FindObjectOfType<ProjectileController>();
			var target = shot.data.target.GetComponent<CharacterEffects>().anchorTargetHit;
			float distance = (target.position - shot.transform.position).magnitude;
			Assert.True(distance > 1);
			Vector3 last = shot.transform.position;
			for (float t = 0; shot; t += Simulation.FrameTime)
			{
				Assert.True(t < 2, "the shot did not land");
				Assert.True((target.position - shot.transform.position).magnitude <= distance);
				distance = (target.position - shot.transform.position).magnitude;
				last = shot.transform.position;
				EngineHost.Frame(Simulation.FrameTime);
			}
			Assert.True((target.position - last).magnitude < 0.75f);

			var tower = battle.GetSimulation().GetObjectsByType(GameObjectType.Tower, PlayerTeam.Blue).First(o => o.lane == 0);
			RunUntil(() => tower.health <= 0, 20);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.Equal("1", score.text);
			Assert.Equal("0", Find<ScoreController>("OpponentScore").starCount.text);
			Assert.True(events.GetBool("OnEnemyTowerDestroyed"));
			Assert.False(events.GetBool("OnEnemyInvokerDamaged"));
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
			Run(2.5f);
			Assert.InRange(countdown.bar.value, 0.4f, 0.6f);
			RunUntil(() => UnityEngine.Object.FindObjectOfType<PickupView>() != null, 3);
			var pickup = UnityEngine.Object.FindObjectOfType<PickupView>();
			Assert.Equal(new Vector3(15, 0, 0), pickup.transform.position);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.False(anticipation);
			Assert.False(countdown);

			// A knight claims it; it flies to the knight and goes with its power.
			TapLane(UnitType.Unit1, 0);
			TapLane(UnitType.Unit2, 1);
			EngineHost.Frame(Simulation.FrameTime);
			var knight = Hero(battle, UnitType.Unit1);
			var model = battle.GetSimulation().GetObjects().Single(o => o.unitId == "bonus_pickup");
			RunUntil(() => model.BonusComponent.Claimed, 12);
			Assert.Equal(PlayerTeam.Red, model.team);
			var anchor = battle.views[knight.gameObjectId].GetComponent<CharacterEffects>().anchorTargetHit;
			Run(0.4f);
			Assert.True((anchor.position - pickup.transform.position).magnitude < 1);
			RunUntil(() => !pickup.gameObject.activeSelf, 2);

			// The control zone appears at 25 s in lane 1, where the archer walks through it.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<ControlBonusView>() != null, 6);
			var zone = UnityEngine.Object.FindObjectOfType<ControlBonusView>();
			Assert.Equal(new[] { "boost" }, starts);
			Assert.Equal(new Vector3(15, CoreGame.GameUtils.LANE_DISTANCE, 0), zone.transform.position);
			Assert.Equal(zone.neutral, zone.projector.material.color);
			RunUntil(() => control.Count > 0 && control.Last() > 0.75f, 10);
			Assert.Equal(0.5f, control.First());
			Assert.Equal(zone.playerControlled, zone.projector.material.color);
			Assert.Same(zone.projector.material, zone.areaMaterial.Material);
			Assert.True(zone.areaMaterial.Material.GetTextureOffset(zone.controlTexture).y < 0);
			RunUntil(() => boosts.Count > 0, 5);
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
			var bars = UnityEngine.GameObject.Find("Bars_" + battle.views[healer.gameObjectId].name);
			var health = bars.GetComponentInChildren<HealthBar>(true);
			var shield = bars.GetComponentInChildren<ShieldBar>(true);
			var power = bars.GetComponentInChildren<PowerBar>(true);
			EngineHost.Frame(Simulation.FrameTime);
			Assert.False(health.gameObject.activeSelf);
			Assert.False(power.gameObject.activeSelf);

			// The power bar fills while the power charges, for the selected hero.
			RunUntil(() => battle.GetPlayerMana() >= 2, 10);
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
			Assert.True(health.sliderLost.value > health.slider.value);
			RunUntil(() => health.sliderLost.value == health.slider.value, 2);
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
			Messenger<UnityEngine.GameObject, string>.AddListener(MessengerEventsEnum.UNIT_CLICKED, (go, owner) => clicked.Add(go.name + "/" + owner));
			Messenger<Parameters>.AddListener(MessengerEventsEnum.PLAYER_UNIT_CLICKED, p => playerClicked.Add(p["name"]));
			TapLane(UnitType.Unit1, 0);
			Tap("Hero0");
			Run(2);
			var knight = battle.views[Hero(battle, UnitType.Unit1).gameObjectId];
			var tower = battle.views[battle.GetSimulation().GetObjectsByType(GameObjectType.Tower, PlayerTeam.Blue).First(o => o.lane == 1).gameObjectId];

			Input.mousePosition = Camera.main.WorldToScreenPoint(knight.transform.position);
			UICamera.fallThrough.SendMessage("OnClick");
			Assert.Same(knight, VisualManager.Instance.SelectedUnit);
			Assert.Equal(UnitType.Unit1, Hud_HeroDeploy.UnitSelected);
			Assert.Equal(new[] { "Unit1" }, playerClicked);
			Assert.Equal(knight.name + "/" + game.Profile.pub.id, clicked.Last());
			Assert.True(ControlsHelper.IsOverFriendlyUnit());

			Input.mousePosition = Camera.main.WorldToScreenPoint(tower.transform.position);
			UICamera.fallThrough.SendMessage("OnClick");
			Assert.Same(tower, VisualManager.Instance.SelectedUnit);
			Assert.Equal(tower.name + "/opponent", clicked.Last());
			Assert.Single(playerClicked);
			Assert.False(ControlsHelper.IsOverFriendlyUnit());

			var parameters = new Parameters();
			parameters.Add("value", "false");
			Messenger<Parameters>.Broadcast(MessengerEventsEnum.SET_UNITS_CLICKABLE, parameters);
			Input.mousePosition = Camera.main.WorldToScreenPoint(knight.transform.position);
			UICamera.fallThrough.SendMessage("OnClick");
			Assert.Same(tower, VisualManager.Instance.SelectedUnit);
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
			Assert.Equal(game.Profile.pub.username, versus.PlayerName);
			Assert.Equal("50", versus.PlayerRank);
			Assert.Equal("51", versus.PlayerRankPlusOne);
			Assert.Equal("1200", versus.PlayerScore);
			Assert.Equal("Bot", versus.EnemyName);
			Assert.Equal("us", versus.EnemyFlag);
			TapLane(UnitType.Unit1, 0);
			Run(1);

			var popUps = UnityEngine.GameObject.Find("PopUps");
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
			popUps.GetComponentInChildren<Popup>().accept.gameObject.SendMessage("OnClick");
			int frame = battle.GetSimulation().GetFrame();
			Assert.True(EngineHost.RunUntil(() => battle.GameResult != null, 10f));
			Assert.Equal(frame, battle.GetSimulation().GetFrame());
			Assert.Equal(MessageType.EndMatchResult.Lose, battle.GameResult.result);
			Assert.True(EngineHost.RunUntil(() => game.Profile.pub.elo == 1184, 10f));
			Assert.Equal(0, game.Profile.stars);
			Assert.Equal(before.accumulatedScore.score, game.Profile.accumulatedScore.score);

			// Of the result screen's quest lines, only the quest this match progressed stays.
			Assert.Equal(new[] { true, false, false }, game.Profile.quests.Select(q => q.stages[0].completed));
			EngineHost.Frame();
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
			var battle = StartBattle(Match(game, CinematicSequence.BOSS_CODE + "boss_golem_1"));
			var cinematics = Find<Animator>("Cinematics");
			Assert.True(cinematics.GetBool("boss_intro"));
			Assert.False(cinematics.enabled);
			Run(1);
			Assert.Equal(25, battle.GetSimulation().GetFrame());
		}
	}

	/// <summary>
	/// The result screen's rank strip for the rank, from the badge prefab its scene holds: a rank
	/// icon that grows (TweenScale) and fades (TweenAlpha), in a centring grid.
	/// </summary>
	static RankFlagsCtrl RankStrip(int rank)
	{
		var badge = Ui.Prefab<LeagueRankResultScreenLogic>("Badge");
		badge.icon = Ui.Make<UISprite>("rank_icon", badge.gameObject);
		var grow = badge.icon.gameObject.AddComponent<TweenScale>();
		grow.to = new Vector3(1.5f, 1.5f, 1.5f);
		grow.enabled = false;
		var fade = badge.icon.gameObject.AddComponent<TweenAlpha>();
		fade.to = 0.3f;
		fade.enabled = false;
		var strip = Ui.Make<RankFlagsCtrl>("Strip");
		strip.badge_prefab = badge.gameObject;
		strip.grid = Ui.Make<UICenterOnChild>("Grid", strip.gameObject).gameObject;
		strip.gameObject.SetActive(true);
		strip.Initialize(rank);
		EngineHost.Frame();
		return strip;
	}

	static string Centered(RankFlagsCtrl strip)
	{
		return strip.grid.GetComponent<UICenterOnChild>().centeredObject.name;
	}

	static UISprite Icon(RankFlagsCtrl strip, int rank)
	{
		return strip.grid.transform.Find("Badge" + rank).gameObject.GetChildByName("rank_icon").GetComponent<UISprite>();
	}

	[Fact]
	public void TheResultScreensRankStripMovesAtBothEndsAndItsTagAndBadgesFollow()
	{
		using (var game = new Game())
		{
			int lowest = game.Profile.ranking_rewards.Count - 1;
			var top = RankStrip(0);
			Assert.Equal("Badge0", Centered(top));
			Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), Icon(top, 0).transform.localScale);
			Assert.Equal("rank_league_icon_0", Icon(top, 0).spriteName);
			Assert.Equal(1f, Icon(top, 1).color.a);
			Assert.Equal(0.3f, Icon(top, 2).color.a);

			// The top rank cannot go up; down and up again, the top badge grows back.
			top.StartCoroutine(top.Upgrade());
			Run(1.1f);
			Assert.Equal("Badge0", Centered(top));
			top.Downgrade();
			Assert.Equal("Badge1", Centered(top));
			Assert.True(Icon(top, 1).GetComponent<TweenScale>().enabled);
			Run(1.1f);
			top.StartCoroutine(top.Upgrade());
			Run(1.1f);
			Assert.Equal("Badge0", Centered(top));
			Run(1.1f);
			Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), Icon(top, 0).transform.localScale);

			// The lowest rank cannot go down; far from it, the top badge is faded too.
			var bottom = RankStrip(lowest);
			Assert.Equal(0.3f, Icon(bottom, 0).color.a);
			bottom.Downgrade();
			Assert.Equal("Badge" + lowest, Centered(bottom));
			bottom.StartCoroutine(bottom.Upgrade());
			Run(1.1f);
			Assert.Equal("Badge" + (lowest - 1), Centered(bottom));

			// The rank tag shows the rank it moves from, then to.
			var tag = Ui.Make<RankTag>("RankTag");
			tag.prevRankLabel = Ui.Make<UILabel>("Prev", tag.gameObject);
			tag.sameRankLabel = Ui.Make<UILabel>("Same", tag.gameObject);
			tag.nextRankLabel = Ui.Make<UILabel>("Next", tag.gameObject);
			tag.fxRankUp = Ui.Make<Transform>("FxUp", tag.gameObject).gameObject;
			tag.badgeFlightHook = Ui.Make<Transform>("Hook", tag.gameObject);
			tag.badgeFlightHook.position = new Vector3(4, 2, 0);
			tag.gameObject.SetActive(true);
			tag.Initialize(12, 11);
			Assert.Equal("12", tag.prevRankLabel.text);
			Assert.False(tag.sameRankLabel.gameObject.activeSelf);
			Assert.False(tag.nextRankLabel.gameObject.activeSelf);
			Assert.False(tag.fxRankUp.activeSelf);
			tag.Upgrade();
			Assert.Equal("11", tag.nextRankLabel.text);
			Assert.True(tag.nextRankLabel.gameObject.activeSelf);
			Assert.True(tag.fxRankUp.activeSelf);

			// A won badge flies to the tag and lands as a new one, sparkling.
			var badge = Ui.Make<BadgeRanking>("Badge");
			foreach (var look in new[] { "black", "white", "red", "green", "new" })
			{
				Ui.Make<Transform>(look, badge.gameObject);
			}
			badge.sparkleFx = Ui.Make<Transform>("Sparkle", badge.gameObject).gameObject;
			badge.Reset();
			badge.gameObject.SetActive(true);
			badge.Type = BadgeRanking.TypeEnum.Won;
			Assert.Equal(new[] { "green" }, badge.All.Where(o => o.activeSelf).Select(o => o.name));
			var flying = Ui.Make<BadgeRankingFlying>("Flying");
			var flight = Ui.Make<TweenPosition>("Flight", flying.gameObject);
			flight.duration = 0.5f;
			flight.enabled = false;
			flying.tweenersOnFlight = flying.gameObject.AddComponent<UIPlayTween>();
			flying.tweenersOnFlight.includeChildren = true;
			flying.gameObject.SetActive(true);
			flying.SetBadge(badge);
			flying.SetFlightPosition(tag.badgeFlightHook);
			flying.Fly();
			Run(0.6f);
			Assert.Equal(tag.badgeFlightHook.position, flight.transform.position);
			Assert.Equal(BadgeRanking.TypeEnum.New, badge.Type);
			Assert.Equal(new[] { "new" }, badge.All.Where(o => o.activeSelf).Select(o => o.name));
			Assert.True(badge.sparkleFx.activeSelf);
		}
	}
}
