using System.Collections.Generic;
using System.Linq;
using Common;
using InGame.Input;
using Lanes;
using Messages;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// The battle, on the battle scene's main camera. A match starts from a GameStartInfo: the one the
/// server answers (GameStart) when the scene asks for a match of NextGameMode (MatchRequest), or
/// one handed to StartMatch. Its simulation holds each player's invoker, towers and army; after
/// the match's cinematic, if it names one, it is stepped every 0.04 s of the frames. Each step
/// applies the commands of that frame: the bonuses the battle content announces at that second,
/// the bot's (IBotAI), and the local player's (DeployUnit, DeployPowerup). Each new object gets a
/// view (its prefab from Resources, through a pool the armies' views are put in first). The match
/// ends when an invoker dies or on Surrender: the commands go to the server (EndMatch), which
/// plays the match again, and its answer, the result and the player's profile after it
/// (GameResult), ends the game (GAME_ON_FINISHED).
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance { get; private set; }

	/// <summary>
	/// The mode of the match the battle scene asks for, then of the match being played.
	/// </summary>
	public static EGameMode NextGameMode = EGameMode.Ranked;

	/// <summary>
	/// Shown where a bonus is announced (PickupAnticipation).
	/// </summary>
	public UnityEngine.GameObject pickupAnticipationPrefab;

	public GameStartInfo gameInfo;
	public Messages.GameResult GameResult;

	internal readonly Dictionary<int, UnityEngine.GameObject> views = new Dictionary<int, UnityEngine.GameObject>();

	private readonly CharacterPool pool = new CharacterPool();
	private readonly List<PlayerCommand> commands = new List<PlayerCommand>();
	private readonly List<PlayerCommand> applied = new List<PlayerCommand>();
	private Simulation simulation;
	private PlayerConfig playerConfig;
	private Common.GameObject playerInvoker;
	private Common.GameObject enemyInvoker;
	private IBotAI bot;
	private bool waitingForCinematic;
	private bool ended;
	private float time;

	public Common.Globals Globals
	{
		get { return CoreContent.Globals; }
	}

	public string BattleId
	{
		get { return gameInfo != null ? gameInfo.battleId : string.Empty; }
	}

	private void Awake()
	{
		Instance = this;
		Messenger.AddListener(MessengerEventsEnum.CINEMATIC_SEQUENCE_END, OnCinematicEnd);
	}

	private void Start()
	{
		ClientSession.instance.OnMessage += OnMessage;
		if (simulation == null)
		{
			ClientSession.instance.Send("MatchRequest", NextGameMode.ToString());
		}
	}

	private void OnDestroy()
	{
		Messenger.RemoveListener(MessengerEventsEnum.CINEMATIC_SEQUENCE_END, OnCinematicEnd);
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnMessage(Message message)
	{
		if (message.Type == "GameStart" && simulation == null)
		{
			var info = new GameStartInfo();
			info.ParseFromMessage(message);
			StartMatch(info);
		}
		else if (message.Type == "GameResult" && ended && GameResult == null)
		{
			GameResult = new Messages.GameResult();
			GameResult.ParseFromMessage(message);
			// The next match is a ranked one, unless a launcher sets another mode (a clan boss fight).
			NextGameMode = EGameMode.Ranked;
			Messenger.Broadcast(MessengerEventsEnum.GAME_ON_FINISHED);
		}
	}

	/// <summary>
	/// Starts the match: the players are put in the simulation in their order (the local player is
	/// the one with the local profile's id; a bot opponent is played here), then the match's
	/// cinematic, if any, is played before the first step.
	/// </summary>
	public void StartMatch(GameStartInfo info)
	{
		gameInfo = info;
		NextGameMode = info.mode;
		Hud_HeroDeploy.UnitSelected = UnitType.None;
		simulation = new Simulation(Globals);
		foreach (var config in info.playersConfig)
		{
			foreach (var unitId in config.army.heroes)
			{
				pool.Add(PrefabPath(unitId));
			}
			var player = new LanePlayer(config.connection.playerId, config.connection.team, config.army, new PlayerProfileData { pub = config.profile });
			var invoker = simulation.AddPlayer(player, config.health);
			if (config.profile.id == PlayerProfile.Instance.data.pub.id)
			{
				playerConfig = config;
				playerInvoker = invoker;
			}
			else
			{
				enemyInvoker = invoker;
				if (config.connection.bot)
				{
					bot = new BotSmartAI(new System.Random(info.seed), player, config.connection.skill, new Dictionary<string, float>(), Content.Parser);
				}
			}
		}
		CreateViews();
		if (info.cinematic.Length > 0)
		{
			waitingForCinematic = true;
			Messenger<string>.Broadcast(MessengerEventsEnum.CINEMATIC_SEQUENCE_START, info.cinematic);
		}
	}

	private void OnCinematicEnd()
	{
		waitingForCinematic = false;
	}

	private void Update()
	{
		if (simulation == null || waitingForCinematic)
		{
			return;
		}
		for (time += Time.deltaTime; time >= Simulation.FrameTime && !ended; time -= Simulation.FrameTime)
		{
			Step();
		}
	}

	private void Step()
	{
		int frame = simulation.GetFrame();
		foreach (var bonus in CoreContent.Bonuses.Where(b => (int)System.Math.Round(b.Value.time / Simulation.FrameTime) == frame))
		{
			commands.Add(new PlayerCommand { buttonId = GameButton.SpawnBonus, key = int.Parse(bonus.Key), laneId = bonus.Value.lane, posx = bonus.Value.posx });
		}
		var botCommand = bot != null ? bot.Evaluate(simulation) : null;
		if (botCommand != null)
		{
			commands.Add(botCommand);
		}
		foreach (var command in commands)
		{
			command.frame = frame;
			CommandHandler.Apply(simulation, command);
			applied.Add(command);
			if (command.buttonId == GameButton.SpawnBonus && pickupAnticipationPrefab)
			{
				((UnityEngine.GameObject)Instantiate(pickupAnticipationPrefab)).GetComponent<PickupAnticipation>().Init(command, Globals);
			}
		}
		commands.Clear();
		simulation.Step();
		CreateViews();
		if (simulation.GetPool().Any(o => o.type == GameObjectType.Invoker))
		{
			End(false);
		}
	}

	private void CreateViews()
	{
		foreach (var o in simulation.GetObjects().Where(o => !views.ContainsKey(o.gameObjectId)).ToList())
		{
			var view = pool.GetResource(PrefabPath(o.unitId));
			views[o.gameObjectId] = view;
			o.view = view ? view.GetComponent<ViewInterface>() : null;
			o.DispatchEvent("OnViewStart", o);
		}
	}

	/// <summary>
	/// A unit's view: the content's prefab of the unit, else "Prefabs/Lanes/" and its id.
	/// </summary>
	public static string PrefabPath(string unitId)
	{
		UnitData data;
		return Content.UnitsData.TryGetValue(unitId, out data) ? data.prefab : "Prefabs/Lanes/" + unitId;
	}

	/// <summary>
	/// The match is over here: the server gets what was played.
	/// </summary>
	private void End(bool surrender)
	{
		ended = true;
		var end = new MatchEnd { battleId = BattleId, frame = simulation.GetFrame(), surrender = surrender, commands = applied };
		var message = Message.Create("EndMatch");
		end.Serialize(message);
		ClientSession.instance.Send(message);
	}

	public void Surrender()
	{
		if (simulation != null && !ended)
		{
			End(true);
		}
	}

	/// <summary>
	/// Null outside a match.
	/// </summary>
	public Simulation GetSimulation()
	{
		return simulation;
	}

	public PlayerConfig GetPlayerConfig()
	{
		return playerConfig;
	}

	public PlayerTeam GetPlayerTeam()
	{
		return playerConfig != null ? playerConfig.connection.team : PlayerTeam.None;
	}

	public Common.GameObject GetPlayerInvoker()
	{
		return playerInvoker;
	}

	public Common.GameObject GetEnemyInvoker()
	{
		return enemyInvoker;
	}

	/// <summary>
	/// Summons the local player's hero of that slot into the lane, at the next step.
	/// </summary>
	public void DeployUnit(UnitType unitType, int lane)
	{
		Command(GameButton.SpawnUnit, unitType, lane);
	}

	/// <summary>
	/// Fires the power-up of the local player's hero of that slot (or of the invoker), at the next
	/// step.
	/// </summary>
	public void DeployPowerup(UnitType unitType)
	{
		Command(GameButton.Powerup, unitType, 0);
	}

	private void Command(GameButton button, UnitType unitType, int lane)
	{
		if (simulation != null && !ended)
		{
			commands.Add(new PlayerCommand { playerId = playerConfig.connection.playerId, buttonId = button, key = (int)unitType, laneId = lane });
		}
	}

	/// <summary>
	/// The debug panel's kill: the object dies at the next step, by a command that the server
	/// plays again with the match.
	/// </summary>
	public void DevelopmentKill(Common.GameObject target)
	{
		if (simulation != null && !ended)
		{
			commands.Add(new PlayerCommand { playerId = playerConfig.connection.playerId, buttonId = GameButton.DevelopmentKill, key = target.gameObjectId });
		}
	}

	/// <summary>
	/// The debug panel's end of the match with that result: a win kills the opponent's invoker, a
	/// loss surrenders, and a draw ends the match now, with both invokers standing.
	/// </summary>
	public void DevelopmentEndMatch(MessageType.EndMatchResult result)
	{
		if (result == MessageType.EndMatchResult.Win)
		{
			DevelopmentKill(enemyInvoker);
		}
		else if (result == MessageType.EndMatchResult.Lose)
		{
			Surrender();
		}
		else if (simulation != null && !ended)
		{
			End(false);
		}
	}

	/// <summary>
	/// The debug panel's rejoin test: the battle is saved and restored, as a device that joins
	/// again gets it, and the views are made again for the restored objects.
	/// </summary>
	public void DevelopmentRestore()
	{
		simulation.SetState(simulation.GetState());
		playerInvoker = simulation.GetObjectById(playerInvoker.gameObjectId);
		enemyInvoker = simulation.GetObjectById(enemyInvoker.gameObjectId);
		foreach (var view in views.Values.Where(view => view))
		{
			view.SetActive(false);
		}
		views.Clear();
		CreateViews();
	}

	public float GetPlayerMana()
	{
		return playerInvoker != null ? playerInvoker.ManaComponent.Mana : 0f;
	}

	/// <summary>
	/// What the power-up of the local player's hero of that slot costs.
	/// </summary>
	public float GetPowerupMana(UnitType unitType)
	{
		var heroes = playerConfig.army.heroes;
		var power = CoreContent.Units[unitType == UnitType.Invoker ? heroes[0] : heroes[1 + (int)unitType]].active;
		return power != null ? power.cost : 0f;
	}

	/// <summary>
	/// The seconds before the power-up of the local player's hero of that slot can be fired again;
	/// 0 when the hero is not fighting.
	/// </summary>
	public float GetPowerupCooldown(UnitType unitType)
	{
		var unit = playerInvoker.SummonerComponent.GetHero(unitType);
		return unit != null ? unit.PowerupComponent.Cooldown : 0f;
	}
}
