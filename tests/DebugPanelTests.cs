/*
 * Drives the SRDebugger options panel against a running Game, pressing options through
 * SROptions.Current and checking the effects on the client profile (game.Profile), the server's
 * profile (game.ServerProfile) and scene objects. Most effects cross the client session
 * asynchronously, so the tests poll with Until instead of asserting right after a call. Each test
 * makes its own Game in a using block and disposes it at the end. The resolution and notification
 * tests use no Game and act only on the engine and the static clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Lanes;
using ServiceMessages;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>
/// The debug options panel on a logged-in player: its options set and pressed as SRDebugger does,
/// through the properties and methods of SROptions.Current, with the panel open.
/// </summary>
public class DebugPanelTests
{
	static SROptions Open()
	{
		SRDebug.Instance.ShowDebugPanel();
		return SROptions.Current;
	}

	/// <summary>
	/// The quest slots filled, as the server fills them when a match is asked for.
	/// </summary>
	static void DealQuests(Game game)
	{
		// The ranked match request is what makes the server fill the quests, and the wait for
		// three slots matters because the quest test indexes slots 0 to 2.
		ClientSession.instance.Send("MatchRequest", "Ranked");
		Until(() => game.Profile.quests.Count == 3);
	}

	[Fact]
	public void GameFlowLoadedAgainKeepsOneSessionAndProfileAndAClanJoinReachesTheServerOnce()
	{
		using (var game = new Game())
		using (var b = new RemotePlayer(game.Server, "device-b"))
		{
			ClientSession session = ClientSession.instance;
			PlayerProfile profile = PlayerProfile.Instance;
			var error = UnityEngine.Object.FindObjectOfType<ConnectionError>();
			// After one frame a new ConnectionError exists, so the scene was loaded again. The
			// asserts below still expect the same session and profile singletons.
			Open().GameFlow();
			EngineHost.Frame();
			Assert.NotSame(error, UnityEngine.Object.FindObjectOfType<ConnectionError>());

			int answers = 0;
			// Counts the JOIN_ANSWER messages. A join sent twice after the second load would make
			// this 2, not 1.
			session.OnMessage += m => answers += m.Type == Model.Clans.JOIN_ANSWER ? 1 : 0;
			// b creates a public clan, and its result is broadcast as CLAN_JOIN, as the clan
			// screen would do.
			Messenger<string>.Broadcast(MessengerEventsEnum.CLAN_JOIN, ClanTests.CreateClan(b, "Dragons", "us", Model.Clans.Access.PUBLIC));
			Until(() => ClanManager.Instance.clan != null);
			Assert.Equal(1, answers);
			Assert.Same(session, ClientSession.instance);
			Assert.Same(profile, PlayerProfile.Instance);
			Assert.True(ClientSession.IsConnected);
		}
	}

	[Fact]
	public void TheCampaignOptionsSetTheBattlesBeforeTheChosenOneDone()
	{
		using (var game = new Game())
		{
			var options = Open();
			Assert.Equal(0, options.CampaignCurrentBattle);
			// Choosing battle 1 of three marks battle 0 Completed, battle 1 Fight and battle 2
			// Locked.
			options.CampaignCurrentBattle = 1;
			Assert.Equal(new[] { Campaign.Status.Completed, Campaign.Status.Fight, Campaign.Status.Locked }, game.Profile.campaignBattles.Select(b => b.status));
			Assert.Equal(1, options.CampaignCurrentBattle);
			options.CampaignAllClaimable();
			Assert.True(game.Profile.campaignBattles.All(b => b.status == Campaign.Status.Claim));
			// With every battle at Claim, the getter reports 2, the index of the last battle.
			Assert.Equal(2, options.CampaignCurrentBattle);
		}
	}

	[Fact]
	public void ApplySavesTheEditedGemsRankAndHeroLevelsSoThatTheyComeBackAfterAReload()
	{
		using (var game = new Game())
		{
			var options = Open();
			options.Gems = 1234;
			options.Rank = 10;
			options.Elo = 1300.5;
			options.UnitSelect = SROptions.Unit.ElementalMage;
			options.UnitLevel = 5;
			options.UnitPowerLevel = 2;
			options.TotemUnitSelect = SROptions.TotemUnit.FireDragonMinion;
			options.TotemUnitLevel = 3;
			// The setter updates the panel's shown value at once, before Apply sends anything.
			Assert.Equal(5, SRDebug.Instance.Values["UnitLevel"]);
			// Apply sends the edits and closes the panel. The server's copy changes later, hence
			// the wait on gems.
			options.Apply();
			Assert.False(SRDebug.Instance.IsDebugPanelVisible);
			Until(() => game.ServerProfile.gems == 1234);

			// Edits not applied are lost at the reload; the applied ones come back from the server.
			options.Gems = 1;
			// Reload reconnects. The wait for gems to read 1234, not 1, shows that the unapplied
			// edit was dropped.
			options.Reload();
			Until(() => ClientSession.IsConnected && game.Profile.gems == 1234);
			Assert.Equal(10, game.Profile.pub.rank);
			Assert.Equal(1300.5, game.Profile.pub.elo);
			// With rank 10, each ranking reward is expected unlocked exactly when its index is 10
			// or more.
			Assert.Equal(Enumerable.Range(0, game.Profile.ranking_rewards.Count).Select(i => i >= 10), game.Profile.ranking_rewards.Select(r => r.unlocked));
			Assert.Equal(5, options.UnitLevel);
			Assert.Equal(2, options.UnitPowerLevel);
			Assert.Equal(3, options.TotemUnitLevel);
			// The server stores the unit under the same name as the SROptions.Unit member.
			Assert.Equal(5, game.ServerProfile.units.Find(u => u.name == "ElementalMage").level);
		}
	}

	[Fact]
	public void ClonesAreNewPlayersAndAnUnpaidSubscriptionStaysEnded()
	{
		using (var game = new Game())
		{
			var options = Open();
			// A copy is taken before cloning, so the comparisons below use the profile as it was.
			PlayerProfileData before = game.Profile.Copy();
			// Two clones plus the original player make the three server players awaited next.
			options.CloneProfileTimes = 2;
			options.CloneProfile();
			Until(() => game.Server.Players.Count == 3);
			PlayerProfileData clone;
			// Players is read under the server's lock, as every server-side read and change in
			// these tests is.
			lock (game.Server)
			{
				// The first clone is keyed by the original id plus "-#1". Its device and name
				// carry the same suffix, its elo is 10 higher and it has a fresh six-character
				// usercode, while the original stays unchanged.
				clone = game.Server.Players[before.pub.id + "-#1"];
			}
			Assert.Equal(before.device_id + "-#1", clone.device_id);
			Assert.Equal(before.pub.username + "-#1", clone.pub.username);
			Assert.Equal(before.pub.elo + 10, clone.pub.elo);
			Assert.Equal(6, clone.pub.usercode.Length);
			Assert.Equal(before.pub.username, game.ServerProfile.pub.username);
			Assert.Equal(before.pub.elo, game.ServerProfile.pub.elo);

			// The subscription's end may not be moved later than what was bought.
			options.ExpireInMinute();
			options.DeliveryNow();
			Until(() => game.ServerProfile.gems_subscription.next_delivery != before.gems_subscription.next_delivery);
			// Expiring and then forcing a delivery leaves no expiration and no delivery ready: the
			// delivery moves next_delivery but does not extend the subscription.
			Assert.Equal(DateTime.MinValue, game.ServerProfile.gems_subscription.expiration);
			Assert.False(Model.GemsSubscribe.isDeliveryReady(game.ServerProfile, DateTime.UtcNow));
		}
	}

	[Fact]
	public void ResetProfileGivesAFreshProfileWithAFullArmy()
	{
		using (var game = new Game())
		{
			var options = Open();
			string id = game.Profile.pub.id;
			// These edits are made before the reset, and the asserts after it show that neither
			// survives.
			options.FirstBattle = true;
			options.Gems = 7;
			bool reloaded = false;
			// AddTrainingBox makes the server send a fresh profile, and waiting for ProfileLoaded
			// ensures the box is on the server before the reset.
			Action<Message> loaded = m => reloaded |= m.Type == "ProfileLoaded";
			ClientSession.instance.OnMessage += loaded;
			options.AddTrainingBox();
			Until(() => reloaded);
			ClientSession.instance.OnMessage -= loaded;
			Assert.Single(game.ServerProfile.gachas);

			// The reset waits for the next profile to come.
			options.ResetPlayerProfile();
			Assert.False(SRDebug.Instance.IsDebugPanelVisible);
			// Both conditions are awaited because the reset profile arrives in steps: the gems
			// first, and the guaranteed box id only once it is assigned.
			Until(() => game.Profile.gems == 500 && game.Profile.guaranteed_box.id != 0);
			Assert.Equal(id, game.Profile.pub.id);
			Assert.Empty(game.Profile.gachas);
			Assert.False(options.FirstBattle);
			Assert.Equal(new[] { "invoker", "knight", "archer", "healer", "golem" }, game.Profile.armies.Single().heroes);
			// Of the seven units in the fresh profile, only the first four start at level 1.
			Assert.Equal(new[] { 1, 1, 1, 1, 0, 0, 0 }, game.Profile.units.Select(u => u.level));
			Assert.Equal(500, game.ServerProfile.gems);
		}
	}

	[Fact]
	public void TheQuestOptionsChangeTheQuestsAsTheCodeSays()
	{
		using (var game = new Game())
		{
			var options = Open();
			DealQuests(game);

			// Slot 2 is left with exactly one stage, and that stage is completed.
			options.SetQuest3complete();
			Until(() => game.ServerProfile.quests[2].stages.Count == 1 && game.ServerProfile.quests[2].stages[0].completed);
			options.SetDebugQuestsClaimable();
			Until(() => game.ServerProfile.quests[0].stages.All(s => s.completed));

			options.QuestSetId = "quest_win";
			options.QuestSetSlot = 0;
			// DebugSetApply puts QuestSetId into slot QuestSetSlot. The new quest has one stage,
			// not yet completed.
			options.DebugSetApply();
			Until(() => game.ServerProfile.quests[0].id == "quest_win");
			Assert.False(game.ServerProfile.quests[0].stages.Single().completed);
			options.QuestSetId = "no_such_quest";
			options.DebugSetApply();

			// The next quests are ready 5 s after the server's time, once the quest's hours have passed.
			DateTime pressed = DateTime.UtcNow;
			options.SetDebugQuestsNextReady();
			Until(() => game.ServerProfile.quests.All(q => q.locked));
			DateTime saved = DateTime.UtcNow;
			foreach (PlayerQuest quest in game.ServerProfile.quests)
			{
				Assert.True(quest.stages.All(s => s.completed));
				DateTime ready = StringDate.DateTime(quest.timestamp).AddHours(Content.Quests[quest.id].timeNext);
				Assert.InRange(ready, pressed.AddSeconds(5), saved.AddSeconds(5));
			}
			Assert.Equal("quest_win", game.ServerProfile.quests[0].id);
			pressed = DateTime.UtcNow;
			options.SetDebugQuestsSkippable();
			options.SetDebugQuestsClaimableSkippable();
			// The two options are pressed back to back without waiting between them. The wait
			// covers both, until every quest is unlocked.
			Until(() => game.ServerProfile.quests.All(q => !q.locked));

			// The sponsored time ends 30 s after the server's time, which may be the answer to the
			// second of the two options above: both took the first answer.
			options.sponsoredTimer();
			// Waiting for a start later than pressed rules out a sponsored value left from before.
			Until(() => game.ServerProfile.sponsored.started > pressed);
			Assert.InRange(game.ServerProfile.sponsored.started.AddSeconds(24), pressed.AddSeconds(30), DateTime.UtcNow.AddSeconds(30));
		}
	}

	[Fact]
	public void TheAchievementOptionsSetTheirProgressAsTheCodeSays()
	{
		using (var game = new Game())
		{
			var options = Open();
			options.SetDebugAchievements();
			Until(() => game.ServerProfile.achievements.Last().claimed);
			var achievements = game.ServerProfile.achievements;
			// The first achievement is not completed, the second is completed but not claimed, and
			// the third is claimed.
			Assert.Equal(new[] { 0, 25, 50 }, achievements.Select(a => a.value));
			Assert.Equal(new[] { false, true, true }, achievements.Select(a => a.completed));
			Assert.Equal(new[] { false, false, true }, achievements.Select(a => a.claimed));

			// Raises the first value from 0 to 10, marks all completed and clears claimed, which
			// is why the wait is on the last one losing its flag.
			options.SetAchievementsClaimable();
			Until(() => !game.ServerProfile.achievements.Last().claimed);
			achievements = game.ServerProfile.achievements;
			Assert.Equal(new[] { 10, 25, 50 }, achievements.Select(a => a.value));
			Assert.True(achievements.All(a => a.completed));
		}
	}

	[Fact]
	public void BoxesAddedAreOpenedByTheContentsRules()
	{
		using (var game = new Game())
		{
			var options = Open();
			options.AddTrainingBox();
			options.AddGacha10();
			// One training box plus ten gachas gives 11 boxes on the server.
			Until(() => game.ServerProfile.gachas.Count == 11);
			Assert.Equal("BoxTraining", game.Profile.gachas[0].type);
			Assert.True(game.Profile.gachas.Skip(1).All(g => Content.Boxes.ContainsKey(g.type)));

			var rewards = new List<Bundle>();
			// Each GachaThrow is parsed into a Bundle, so the rewards can later be summed against
			// the profile.
			Action<Message> opened = m => {
				if (m.Type == "GachaThrow") { var reward = new Bundle(); reward.ParseFromMessage(m); rewards.Add(reward); }
			};
			ClientSession.instance.OnMessage += opened;
			options.OpenAll();
			// OpenAll keeps a DEBUG-OpenAll object while it works. Its removal and an empty gacha
			// list together mark the end.
			Until(() => UnityEngine.GameObject.Find("DEBUG-OpenAll") == null && game.Profile.gachas.Count == 0);
			ClientSession.instance.OnMessage -= opened;

			// The training box holds 10 tokens of the hero of guaranteed box 2. Each box's gems are
			// those of its sure slots less their radius at least, and of all its slots plus theirs at most.
			Assert.Equal(11, rewards.Count);
			Assert.Equal("BoxTraining", rewards[0].id);
			Assert.Equal(new[] { "archer:10" }, rewards[0].tokens.Select(t => t.id + ":" + t.quantity));
			foreach (Bundle reward in rewards)
			{
				var slots = Content.Boxes[reward.id].slots;
				// For example, a sure slot (gems_p 1) with gems 10 and gems_r 2 allows 8 to 12.
				// Slots that are not sure add only to the upper bound.
				Assert.InRange(reward.gems, slots.Where(s => s.gems_p == 1).Sum(s => s.gems - s.gems_r), slots.Sum(s => s.gems + s.gems_r));
			}
			// The fresh profile starts with 500 gems, so the balance is 500 plus every box's gems.
			Assert.Equal(500 + rewards.Sum(r => r.gems), game.Profile.gems);
			Assert.Equal(rewards.SelectMany(r => r.tokens).Where(t => t.id == "archer").Sum(t => t.quantity), game.Profile.tokens.Find(t => t.id == "archer").quantity);
		}
	}

	[Fact]
	public void KillOptionsAndForceWinDuringABattleEndIt()
	{
		using (var game = new Game())
		{
			var options = Open();
			var battle = BattleTests.StartBattle();
			var simulation = battle.GetSimulation();
			// Runs the battle until the player has at least 4 mana, bounded by 40.
			BattleTests.RunUntil(() => battle.GetPlayerMana() >= 4, 40);
			battle.DeployUnit(UnitType.Unit1, 0);
			EngineHost.Frame(Simulation.FrameTime);
			// One simulation frame spawns the deployed hero, on the Red team, which is the
			// player's team.
			Assert.Single(simulation.GetObjectsByType(GameObjectType.Unit, PlayerTeam.Red));

			// The no-units mode kills the hero at its first sweep, and goes on until stopped.
			options.StartNoUnitsMode();
			// A single frame is enough for the first sweep to remove it.
			EngineHost.Frame(Simulation.FrameTime);
			Assert.Empty(simulation.GetObjectsByType(GameObjectType.Unit, PlayerTeam.Red));
			options.StopNoUnitsMode();

			options.DestroyHisTowers();
			EngineHost.Frame(Simulation.FrameTime);
			// Only the Blue towers go. The Red ones, which are the player's own, stay.
			Assert.Empty(simulation.GetObjectsByType(GameObjectType.Tower, PlayerTeam.Blue));
			Assert.NotEmpty(simulation.GetObjectsByType(GameObjectType.Tower, PlayerTeam.Red));

			// The server plays the match again with the kills and finds the same end.
			options.WinMatch();
			Until(() => battle.GameResult != null);
			Assert.Equal(MessageType.EndMatchResult.Win, battle.GameResult.result);

			// A second battle is started before DrawMatch. Draft is the result value for a draw.
			battle = BattleTests.StartBattle();
			options.DrawMatch();
			Until(() => battle.GameResult != null);
			Assert.Equal(MessageType.EndMatchResult.Draft, battle.GameResult.result);
		}
	}

	[Fact]
	public void TheTutorialSwitchesReadBackWhatTheySet()
	{
		using (var game = new Game())
		{
			var options = Open();
			// The tutorial is on by default.
			Assert.True(options.TutorialEnabled);
			options.TutorialEnabled = false;
			Assert.False(options.TutorialEnabled);
			options.ShowAltar = true;
			options.ThirdBattle = true;
			// Setting ShowAltar back to false leaves ThirdBattle set, so only ThirdBattle reaches
			// the server's tutorial list.
			options.ShowAltar = false;
			Assert.False(options.ShowAltar);
			Assert.True(options.ThirdBattle);
			Until(() => game.ServerProfile.tutorials.SequenceEqual(new[] { "ThirdBattle" }));

			// Turning the tutorial on opens the panel again on what it reads now.
			options.ResetPlayerProfileForTutorial();
			// The panel reopened after the reset shows the tutorial on and ThirdBattle off.
			Assert.Equal(true, SRDebug.Instance.Values["TutorialEnabled"]);
			Assert.Equal(false, SRDebug.Instance.Values["ThirdBattle"]);
			Until(() => game.ServerProfile.tutorials.Count == 0);
		}
	}

	[Fact]
	public void AContentReDownloadReloadsTheContent()
	{
		using (var game = new Game())
		{
			var options = Open();
			// The old parser and units are kept so they can be compared after the reload.
			MetaContentParser meta = Content.Parser;
			var units = CoreContent.Units;
			options.DownloadMetaContent();
			options.DownloadContent();
			// Downloaded is cleared at once and set again when the reload ends. The new objects
			// hold the same unit keys.
			Assert.False(Content.Downloaded);
			Until(() => Content.Downloaded);
			Assert.NotSame(meta, Content.Parser);
			Assert.NotSame(units, CoreContent.Units);
			Assert.Equal(meta.unitsData.Keys, Content.UnitsData.Keys);
		}
	}

	[Fact]
	public void TheAdNetworkTogglesExcludeEachOther()
	{
		using (var game = new Game())
		{
			var options = Open();
			options.UnityAds = true;
			// Choosing UnityAds selects it as the source and shows Vungle off.
			Assert.Equal(AdsController.AdSources.UNITY_ADS, AdsController.AdSource);
			Assert.Equal(false, SRDebug.Instance.Values["Vungle"]);
			options.Vungle = true;
			Assert.False(options.UnityAds);
			Assert.Equal(false, SRDebug.Instance.Values["UnityAds"]);
			// Turning off the selected network has no effect: Vungle still reads true.
			options.Vungle = false;
			Assert.True(options.Vungle);
		}
	}

	[Fact]
	public void ADebugToggleHidesAndShowsItsObjectAndTheResolutionChangesOnApply()
	{
		// No Game here; the engine is reset, so the new Scenery object is the one the option
		// finds.
		EngineHost.Reset();
		var options = SROptions.Current;
		var scenery = new UnityEngine.GameObject("Scenery");
		// Each call flips the object's active state.
		options.Scenery();
		Assert.False(scenery.activeSelf);
		options.Scenery();
		Assert.True(scenery.activeSelf);
		// The size setters hold pending values: Width still reads 1280 until
		// ScreenResolutionApply.
		options.Width = 800;
		options.Height = 600;
		Assert.Equal(1280, options.Width);
		options.ScreenResolutionApply();
		Assert.Equal(new[] { 800, 600 }, new[] { options.Width, options.Height });
	}

	[Fact]
	public void TheGiftSpeedUpPutsTheLastRequestTheWaitBack()
	{
		using (var game = new Game())
		{
			DateTime pressed = DateTime.UtcNow;
			Open().SpeedupRequest();
			Until(() => game.ServerProfile.gift_status.last_gift_request != DateTime.MinValue);
			int wait = Content.Globals.GetInt("GIFT_REQUEST_TIME");
			// The last request is moved back by GIFT_REQUEST_TIME seconds, so it falls inside the
			// press window shifted back by that wait.
			Assert.InRange(game.ServerProfile.gift_status.last_gift_request, pressed.AddSeconds(-wait), DateTime.UtcNow.AddSeconds(-wait));
		}
	}

	[Fact]
	public void TheTestNotificationIsScheduledInFifteenSecondsAndCancelled()
	{
		DateTime pressed = DateTime.UtcNow;
		SROptions.Current.ScheduleNotification();
		// The test notification is stored under the Inactive7d id, 15 seconds after the press.
		Assert.InRange(NotificationClient.Scheduled[NotificationClient.NotificationID.Inactive7d], pressed.AddSeconds(15), DateTime.UtcNow.AddSeconds(15));
		SROptions.Current.CancelNotification();
		Assert.False(NotificationClient.Scheduled.ContainsKey(NotificationClient.NotificationID.Inactive7d));
	}

	[Fact]
	public void TriggerTimeoutInAMatchShowsTheConnectionErrorAndItsRetryLogsInAgain()
	{
		using (var game = new Game())
		{
			BattleTests.StartBattle();
			var error = UnityEngine.Object.FindObjectOfType<ConnectionError>();
			// TriggerTimeout shows the popup synchronously, with its text and lastError set before
			// returning.
			Open().TriggerTimeout();
			Assert.True(error.popup.activeSelf);
			Assert.Equal("Ping was too high", error.message.text);
			Assert.Equal("game_ping_timeout", ConnectionError.lastError);

			bool restarted = false;
			ClientSession.instance.OnSessionRestart += () => restarted = true;
			// Retry is pressed the way NGUI delivers a click. It restarts the session and hides
			// the popup.
			UnityEngine.GameObject.Find("Retry").SendMessage("OnClick");
			Until(() => restarted);
			Assert.False(error.popup.activeSelf);
		}
	}

	[Fact]
	public void RequestPermissionsAsksThePlayerThenTheDevice()
	{
		using (new Game())
		{
			var request = UnityEngine.Object.FindObjectOfType<PermissionRequest>();
			Open().RequestPermissions();
			Assert.True(request.popup.activeSelf);
			// ConsoleLog collects the log lines written while Accept is pressed.
			Assert.Contains("Storage permissions granted!", ConsoleLog(log => UnityEngine.GameObject.Find("Accept").SendMessage("OnClick")));
			Assert.False(request.popup.activeSelf);
		}
	}
}
