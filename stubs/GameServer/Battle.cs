// Stand-in for the game's server: its battles. A player asks for a match (MatchRequest) and gets
// one against a bot (GameStart), in a clan boss fight against the clan's boss; when the device
// reports the end (EndMatch, with every command applied), the server plays the match again to find
// the result, applies the shared model (rank stars and Elo with Model.Rank in a ranked match, the
// boss's health to the clan's quest with Model.Clans in a boss fight, the match score with
// Model.ResultScreenReward) and the quests, and answers the result with the profile (GameResult),
// then the profile (ProfileLoaded).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using InGame.Input;
using Lanes;
using Messages;
using ServiceMessages;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// The skill of the bots players meet (0 to 9).
		/// </summary>
		const int BotSkill = 5;

		readonly Dictionary<string, GameStartInfo> battles = new Dictionary<string, GameStartInfo>();
		int battleCount;

		void RegisterBattle()
		{
			CoreContent.Load(File.ReadAllText(Path.Combine(ContentFolder, "content.tsv")));
			handlers["MatchRequest"] = MatchRequest;
			handlers["EndMatch"] = EndMatch;
		}

		/// <summary>
		/// MatchRequest(mode): fills the player's empty quest slots (and sends the profile when it
		/// did), then answers GameStart: the player (Red, player id 1) against a bot of their rank and
		/// Elo (Blue, player id 2). In a clan boss fight (taken with ClanQuestStart) the bot is the
		/// boss: the fight's boss is its titan, its invoker's life is the boss's health, and the
		/// boss's cinematic comes first.
		/// </summary>
		void MatchRequest(Client client, Message message)
		{
			PlayerProfileData profile = client.Profile;
			if (DealQuests(profile))
			{
				SendProfile(client);
			}
			var info = new GameStartInfo { battleId = "battle" + ++battleCount, mode = (EGameMode)Enum.Parse(typeof(EGameMode), message.GetString(0)), seed = random.Next() };
			info.playersConfig.Add(new PlayerConfig { profile = profile.pub, connection = { playerId = 1, team = PlayerTeam.Red }, army = ArmyOf(profile) });
			var bot = new PublicProfile { id = info.battleId + "-bot", username = "Bot", flag = profile.pub.flag, rank = profile.pub.rank, elo = profile.pub.elo };
			var botConfig = new PlayerConfig { profile = bot, connection = { playerId = 2, team = PlayerTeam.Blue, bot = true, skill = BotSkill }, army = ArmyOf(null) };
			if (info.mode == EGameMode.ClanBoss && profile.clanQuest != null)
			{
				MetaContentParser.BossFight fight = Content.bossFights[profile.clanQuest.id];
				botConfig.army.heroes[4] = fight.boss;
				botConfig.health = profile.clanQuest.bossHealth >= 0 ? profile.clanQuest.bossHealth
					: fight.bossBaseHp > 0 ? fight.bossBaseHp : CoreContent.Units[fight.boss].stats.hp;
				info.cinematic = CinematicSequence.BOSS_CODE + fight.id;
			}
			info.playersConfig.Add(botConfig);
			battles[info.battleId] = info;
			Reply(client, "GameStart", info);
		}

		/// <summary>
		/// The invoker, the first three heroes the player has (any, for a bot) and the first titan, in
		/// the content's order.
		/// </summary>
		Army ArmyOf(PlayerProfileData profile)
		{
			List<UnitData> units = Content.unitsData.Values.OrderBy(u => u.order).ToList();
			var army = new Army();
			army.heroes.Add(units.First(u => u.category == Category.Invoker).id);
			army.heroes.AddRange(units.Where(u => u.category.IsRegularHero() && (profile == null || profile.units.Any(o => o.name == u.id && o.level > 0)))
				.Take(3).Select(u => u.id));
			army.heroes.Add(units.First(u => u.category.IsTitan()).id);
			return army;
		}

		/// <summary>
		/// EndMatch(MatchEnd): plays the match again from its commands up to its end frame. A player
		/// that surrendered loses; else the one whose invoker is destroyed loses, and when neither or
		/// both are, it is a draw.
		/// </summary>
		void EndMatch(Client client, Message message)
		{
			var end = new MatchEnd();
			end.ParseFromMessage(message);
			GameStartInfo info;
			if (!battles.TryGetValue(end.battleId, out info))
			{
				Logger.LogError("Game server: no battle " + end.battleId);
				return;
			}
			battles.Remove(end.battleId);
			PlayerProfileData profile = client.Profile;
			var simulation = new Simulation(CoreContent.Globals);
			LanePlayer player = null;
			PublicProfile opponent = null;
			Common.GameObject playerInvoker = null, enemyInvoker = null;
			foreach (PlayerConfig config in info.playersConfig)
			{
				bool mine = config.profile.id == profile.pub.id;
				var lanePlayer = new LanePlayer(config.connection.playerId, config.connection.team, config.army, mine ? profile : new PlayerProfileData { pub = config.profile });
				Common.GameObject invoker = simulation.AddPlayer(lanePlayer, config.health);
				if (mine)
				{
					player = lanePlayer;
					playerInvoker = invoker;
				}
				else
				{
					opponent = config.profile;
					enemyInvoker = invoker;
				}
			}
			int next = 0;
			while (simulation.GetFrame() < end.frame)
			{
				for (; next < end.commands.Count && end.commands[next].frame == simulation.GetFrame(); next++)
				{
					CommandHandler.Apply(simulation, end.commands[next]);
				}
				simulation.Step();
			}
			List<PlayerTeam> destroyed = simulation.GetPool().Where(o => o.type == GameObjectType.Invoker).Select(o => o.team).ToList();
			MessageType.EndMatchResult result = end.surrender || destroyed.SequenceEqual(new[] { player.GetTeam() }) ? MessageType.EndMatchResult.Lose
				: destroyed.Count == 1 ? MessageType.EndMatchResult.Win : MessageType.EndMatchResult.Draft;

			if (info.mode == EGameMode.Ranked)
			{
				if (result == MessageType.EndMatchResult.Win) Model.Rank.AddStar(profile, Content);
				if (result == MessageType.EndMatchResult.Lose) Model.Rank.LoseStar(profile, Content);
				double score = result == MessageType.EndMatchResult.Win ? 1 : result == MessageType.EndMatchResult.Lose ? 0 : 0.5, elo, opponentElo;
				Model.Rank.ComputeELO(profile.pub.elo, opponent.elo, score, 1 - score, out elo, out opponentElo);
				profile.pub.elo = elo;
			}
			if (info.mode == EGameMode.ClanBoss)
			{
				CommitClanQuestFight(profile, (int)Math.Ceiling(enemyInvoker.health));
			}
			Model.ResultScreenReward.AddReward(simulation, player);
			int stars = playerInvoker.ScoreComponent.GetScore();
			ProgressQuests(profile, info.mode, result, stars);

			Reply(client, "GameResult", new GameResult { result = result, profile = profile });
			SendProfile(client);
		}

		/// <summary>
		/// Gives the player, for each empty quest slot up to NUM_QUESTS, the content's first quest of
		/// that slot; true when it gave one.
		/// </summary>
		bool DealQuests(PlayerProfileData profile)
		{
			bool dealt = false;
			for (int slot = profile.quests.Count; slot < Content.Globals.GetInt("NUM_QUESTS"); slot++)
			{
				Model.Quest quest = Content.quests.Values.FirstOrDefault(q => q.slot == slot);
				if (quest == null)
				{
					break;
				}
				profile.quests.Add(Model.Quests.CreateQuest(Content, quest.id, profile, random));
				dealt = true;
			}
			return dealt;
		}

		/// <summary>
		/// A match completes the first open stage of a quest when it meets all the stage's
		/// conditions: played in one of the condition's modes, with at least repeat of its trigger
		/// ("play": the match, "win": a won match, "stars": the stars earned).
		/// </summary>
		void ProgressQuests(PlayerProfileData profile, EGameMode mode, MessageType.EndMatchResult result, int stars)
		{
			EGameModeUtils.Flags flag = mode == EGameMode.Ranked ? EGameModeUtils.Flags.Ranked : 0;
			var counts = new Dictionary<string, int> { { "play", 1 }, { "win", result == MessageType.EndMatchResult.Win ? 1 : 0 }, { "stars", stars } };
			foreach (PlayerQuest quest in profile.quests)
			{
				QuestStage stage = quest.stages.FirstOrDefault(s => !s.completed);
				if (stage != null)
				{
					stage.completed = Content.quests[quest.id].stages[quest.stages.IndexOf(stage)].conditions
						.All(c => (c.modes & flag) != 0 && counts.ContainsKey(c.trigger) && counts[c.trigger] >= c.repeat);
				}
			}
		}
	}
}
