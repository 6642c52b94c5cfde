/*
 * Decides, at randomized frame intervals, whether a bot player issues a command and which one.
 * Evaluate checks the frame counter and refreshes a summary of the teams and invokers. It then
 * adds a threat score, built from enemy stats near the allied invoker, to a desire score for the
 * best candidate move. Only when that sum exceeds a threshold, which decays with time since the
 * last action, does it build a PlayerCommand. Every weight comes from the shared parameters
 * dictionary, which PopulatePrimalDNA fills with defaults before any lookup. moveScores is rebuilt
 * by DesireLevel and read back by ActionCommand, so within one Evaluate they must run in that
 * order.
 */
using Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using InGame;
using Lanes;

namespace Common {
	internal class BotSmartAI : IBotAI {

		/// <summary>
		/// Global tuning keys; each is stored in parameters under its member name as a string, e.g.
		/// "THRESHOLD_DECAY", and defaults to 1.0.
		/// </summary>
		public enum AI {
			// global
			THRESHOLD_DECAY,

			// threat
			//   global
			THREAT_BY_DPS_FACTOR,
			THREAT_BY_DPS_DECAY,
			THREAT_BY_HP_FACTOR,
			THREAT_BY_HP_DECAY,
			THREAT_BY_RANGE_FACTOR,
			THREAT_BY_RANGE_DECAY,
			THREAT_BY_SPEED_FACTOR,
			THREAT_BY_SPEED_DECAY,
			THREAT_BY_SHIELD_FACTOR,
			THREAT_BY_SHIELD_DECAY,
		}

		// skill from 0 to 9
		private const float MIN_DECISION_TIME = 1.0f;
		/// <summary>
		/// With MIN_DECISION_TIME, bounds in seconds the random gap between decisions;
		/// isDecisionFrame divides both by Simulation.FrameTime to get frames.
		/// </summary>
		private const float MAX_DECISION_TIME = 2.0f;

		/// <summary>
		/// Extra reaction delay in seconds, added in full at skill 0 and not at all at skill 9; the
		/// constructor replaces this default with the WORST_BOT_DELAY global, falling back to 30.
		/// </summary>
		private float WORST_BOT_DELAY = 10.0f; //seconds

		/// <summary>
		/// frame counts frames since the last decision and is compared against this target.
		/// </summary>
		private int nextDecisionFrame = 0;
		private int frame = 0;
		private float threat = 0;
		private float desire = 0;
		/// <summary>
		/// Simulation time in seconds of the last command built; starting at 0, the first threshold
		/// decays from the start of the game.
		/// </summary>
		private float threshold_time = 0;
		private Random random;
		private LanePlayer bot;
		private int skill;
		/// <summary>
		/// Shared with the caller: PopulatePrimalDNA adds missing keys to this same dictionary, and
		/// all later reads use the indexer, which needs every key present.
		/// </summary>
		private Dictionary<string, float> parameters;

		/// <summary>
		/// Refreshed by UpdateGameSummary on each decision frame; the two invokers are looked up
		/// only until found, then kept.
		/// </summary>
		private class GameSummary {
			public IEnumerable<GameObject> allies;
			public IEnumerable<GameObject> enemies;
			public IEnumerable<GameObject> bonuses;
			public GameObject allyInvoker;
			public GameObject enemyInvoker;
		}

		private GameSummary summary = new GameSummary();

		public BotSmartAI(
				Random random,
				LanePlayer bot,
				int skill,
				Dictionary<string, float> parameters,
				MetaContentParser metacontent) {
			this.random = random;
			this.bot = bot;
			// The 0 and 9 bounds match the (9 - skill) / 9 scaling in isDecisionFrame.
			this.skill = InGame.Utils.Utils.Clamp(skill, 0, 9);
			this.parameters = parameters;
			// The first decision comes after 25 to 124 frames, since Random.Next excludes its
			// upper bound.
			nextDecisionFrame = random.Next(25, 125);
			PopulatePrimalDNA(metacontent, parameters);

			WORST_BOT_DELAY = metacontent.Globals.GetFloat("WORST_BOT_DELAY", 30.0f);
		}

		// Gene pool initialization
		//
		public static void PopulatePrimalDNA(
				MetaContentParser metacontent,
				Dictionary<string, float> parameters) {
			// Populating AI genes
			foreach (var e in Enum.GetValues(typeof(AI)).Cast<AI>()) {
				// Values already in the dictionary are kept; only missing keys get the default.
				if(!parameters.ContainsKey("" + e)) {
					parameters[ "" + e] = 1.0f;
				}
			}
		
			// Populating unit genes
			foreach (var section in metacontent.unitsData.Keys) {
				var unitName = metacontent.unitsData[section].id;
				string[] actions = new string[] { "DEPLOY", "POWERUP" };
				string[] metrics = new string[] { "DPS", "HP", "UNITS" };
				string[] functions = new string[] { "MULT", "DECAY" };
				string[] targets = new string[] { "ENEMY", "ALLY" };
				foreach (var a in actions) {
					foreach (var m in metrics) {
						foreach (var f in functions) {
							foreach (var t in targets) {
								// Key example: a unit id u gives u + "DEPLOY_DPS_MULT_ENEMY", with
								// no underscore between id and action, which matches getMetric's
								// unit + prefix + "_DPS_MULT" + targetMetric; each unit gets
								// 2*3*2*2 = 24 keys.
								var key = unitName + a + "_" + m + "_" + f + "_" + t;
								if (!parameters.ContainsKey(key)) {
									// HP keys start at 0.05 for both their MULT and DECAY entries;
									// DPS and UNITS keys start at 1.0.
									if (m != "HP") {
										parameters.Add(key, 1.0f);
									} else { // different values for different metrics
										parameters.Add(key, 0.05f);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null on non-decision frames, when threat plus desire does not exceed the
		/// threshold, or when no move scores above zero.
		/// </summary>
		public PlayerCommand Evaluate(Simulation simulation) {

			if (!isDecisionFrame()) return null;

			UpdateGameSummary(simulation);

			// calculate threat level of the current game situation
			threat = ThreatLevel();
			// calculate desire level of the available commands best option
			desire = DesireLevel(simulation);
			// think dammit!
			var threshold = ThresholdLevel(simulation);
			// Threshold is exp(-elapsed * THRESHOLD_DECAY): it is 1 right after an action and
			// falls toward 0. With decay 1.0 and 2 seconds elapsed it is about 0.135, so a
			// combined score of 0.2 acts.
			if (threat + desire > threshold) {
				return ActionCommand(simulation);
			} else {
				// hold back
				return null;
			}
		}

		private Messages.PlayerCommand ActionCommand(Simulation simulation) {
			var bestMove = BestMove();
			// Reads the list DesireLevel just filled. A best score of 0 or below means every
			// deploy was blocked (-1) and every powerup unavailable (0), so no command goes out
			// even if threat alone passed the threshold.
			if (bestMove.score <= 0) {
				return null;
			}
			var cmd = new Messages.PlayerCommand();
			cmd.frame = simulation.GetFrame();
			cmd.playerId = bot.GetId();
			cmd.laneId = bestMove.lane;
			cmd.buttonId = bestMove.button;
			cmd.key = (int)bestMove.unitType;
			// deploy the command
			threshold_time = CurrentTime(simulation);
			return cmd;
		}

		private float ThresholdLevel(Simulation simulation) {
			float time = CurrentTime(simulation);
			// time counter calculated from last action
			float elapsed = time - threshold_time;
			return Decay(elapsed, parameters["" + AI.THRESHOLD_DECAY]);
		}

		private float CurrentTime(Simulation simulation) {
			return simulation.GetFrame() * Simulation.FrameTime;
		}

		/// <summary>
		/// lane is set only for SpawnUnit moves; powerup moves leave it 0.
		/// </summary>
		private struct MoveScore {
			public UnitType unitType;
			public int lane;
			public float score;
			public GameButton button;
		}

		/// <summary>
		/// Builds twelve candidates: for each of the four unit types, deploy in lane 0, deploy in
		/// lane 1, and one powerup.
		/// </summary>
		private float DesireLevel(Simulation simulation) { 
			// choose the best command to do right now
			moveScores.Clear();
			// calculate scores
			AddMovesScore(simulation, UnitType.Unit1);
			AddMovesScore(simulation, UnitType.Unit2);
			AddMovesScore(simulation, UnitType.Unit3);
			AddMovesScore(simulation, UnitType.Unit4);
			return BestMove().score;
		}

		private List<MoveScore> moveScores = new List<MoveScore>();

		private MoveScore BestMove() {
			// OrderBy is stable, so among equal top scores Last returns the one added last; the
			// list is never empty once DesireLevel has run.
			return moveScores.OrderBy(m => m.score).Last();
		}

		private void AddMovesScore(Simulation simulation, UnitType unitType) {
			AddMoveScoreToDeployInLane(simulation, unitType, 0);
			AddMoveScoreToDeployInLane(simulation, unitType, 1);
			// default zeroes lane, since a powerup move has no lane of its own.
			MoveScore m = default(MoveScore);
			m.button = GameButton.Powerup;
			m.unitType = unitType;
			m.score = DesireToDeployPowerup(simulation, unitType);
			moveScores.Add(m);
		}

		private void AddMoveScoreToDeployInLane(Simulation simulation, UnitType unitType, int lane) {
			MoveScore m;
			m.button = GameButton.SpawnUnit;
			m.unitType = unitType;
			m.lane = lane;
			m.score = DesireToDeployHeroInLane(simulation, unitType, lane);
			moveScores.Add(m);
		}

		/// <summary>
		/// Returns -1 if the unit type is already anywhere on the allied team, if the invoker's
		/// tier cannot summon it, or if it is on cooldown. Otherwise it scores the lane from the
		/// invoker's position.
		/// </summary>
		private float DesireToDeployHeroInLane(Simulation simulation, UnitType unitType, int lane) {

			var unitAlreadyThere =  summary.allies.Where(a => a.unitType == unitType).Any();
			if (unitAlreadyThere) {
				return -1;
			}

			if (!SummonerComponent.CanSummon(summary.allyInvoker.TierComponent.GetCurrentTier(), unitType)) {
				return -1;
			}

			if (summary.allyInvoker.SummonerComponent.HasCooldown(unitType)) {
				return -1;
			}

			return GetMaxScoreForAction(simulation, unitType, lane, "DEPLOY", summary.allyInvoker.posx);
        }

		/// <summary>
		/// Unavailable powerups score 0 rather than -1. Availability needs an existing allied unit
		/// of the type, an active powerup ready and at least 1 mana; scoring uses that unit's lane
		/// and position.
		/// </summary>
		private float DesireToDeployPowerup(Simulation simulation, UnitType unitType) {
			var u = summary.allies.Where(a => a.unitType == unitType).FirstOrDefault();
			if ( u == null) return 0.0f;
			if (!u.PowerupComponent.CanDeployActive()) {
				return 0.0f;
			}
			if (summary.allyInvoker.ManaComponent.Mana < 1) {
				return 0.0f;
			}
			return GetMaxScoreForAction(simulation, unitType, u.lane, "POWERUP", u.posx);
		}

		/// <summary>
		/// The army's heroes entry at 1 + (int)unitType gives the id that prefixes the parameter
		/// keys. The result is the largest of six metrics, floored at 0 because score starts there;
		/// e.g. enemy DPS 3.2 with everything else lower gives 3.2.
		/// </summary>
		private float GetMaxScoreForAction(Simulation simulation, UnitType unitType, int lane, string action, float fromPosition) {
			var unit = bot.GetArmy().heroes[(1+(int)unitType)];
			var enemyMetric = getMetric(simulation, unit, lane, false, action, fromPosition);
			var allyMetric = getMetric(simulation, unit, lane, true, action, fromPosition);
			var score = 0.0f;
			score = Math.Max(score, enemyMetric.DPSScore);
			score = Math.Max(score, enemyMetric.HPScore);
			score = Math.Max(score, enemyMetric.unitsScore);
			score = Math.Max(score, allyMetric.DPSScore);
			score = Math.Max(score, allyMetric.HPScore);
			score = Math.Max(score, allyMetric.unitsScore);
			return score;
		}

		public struct ScoreMetrics {
			public float DPSScore;
			public float HPScore;
			public float unitsScore;
		}

		/// <summary>
		/// Sums over the units and minions of one team in the given lane, each weighted by MULT *
		/// exp(-distance * DECAY). For example, an enemy with hp 100 at distance 5 under the HP
		/// defaults of 0.05 adds 100 * 0.05 * e^-0.25, about 3.9. unitsScore counts bodies only,
		/// with no stat.
		/// </summary>
		private ScoreMetrics getMetric(Simulation simulation, string unit, int lane, bool ally, String prefix, float fromPosition) {
			ScoreMetrics metrics;
			metrics.DPSScore = 0;
			metrics.HPScore = 0;
			metrics.unitsScore = 0;
			var objects = 
				simulation.GetObjectsOfTeam(!ally ? OpponentTeam() : bot.GetTeam())
				.Where(u => 
						u.lane == lane
					)
				.Where(
						u => u.type == GameObjectType.Unit || u.type == GameObjectType.Minion
					)
				;

			String targetMetric = ally ? "_ALLY" : "_ENEMY";

			foreach (var o in objects) {
				var distance = Math.Abs(o.posx - fromPosition);
				metrics.DPSScore += (o.Stats.dps + o.Stats.magic_dps) * 
					parameters[unit + prefix + "_DPS_MULT" + targetMetric] * 
					Decay(distance, parameters[unit + prefix + "_DPS_DECAY" + targetMetric]);
				metrics.HPScore += o.Stats.hp * 
					parameters[unit + prefix + "_HP_MULT" + targetMetric] * 
					Decay(distance, parameters[unit + prefix + "_HP_DECAY" + targetMetric]);
				metrics.unitsScore += parameters[unit + prefix + "_UNITS_MULT" + targetMetric] * 
					Decay(distance, parameters[unit + prefix + "_UNITS_DECAY" + targetMetric]);
			}
			return metrics;
		}

		private PlayerTeam OpponentTeam() {
			// Only Red maps to Blue; any other team maps to Red.
			return bot.GetTeam() == PlayerTeam.Red ? PlayerTeam.Blue : PlayerTeam.Red;
		}

		/// <summary>
		/// bonuses is a deferred LINQ query, re-run each time it is enumerated.
		/// </summary>
		private void UpdateGameSummary(Simulation simulation) {
			if (summary.allyInvoker == null) {
				summary.allyInvoker = simulation.GetObjectsByType(GameObjectType.Invoker, bot.GetTeam()).Where(
						o => o.SummonerComponent.playerId == bot.GetId()
					).FirstOrDefault();
			}
			if (summary.enemyInvoker == null) {
				// The enemy invoker is filtered to exclude the bot's own player id.
				summary.enemyInvoker = simulation.GetObjectsByType(GameObjectType.Invoker, OpponentTeam()).Where(
						o => o.SummonerComponent.playerId != bot.GetId()
					).FirstOrDefault();
			}
			summary.allies = simulation.GetObjectsOfTeam(bot.GetTeam());
			summary.enemies = simulation.GetObjectsOfTeam(OpponentTeam());
			summary.bonuses = simulation.GetObjects().Where(o => o.team == PlayerTeam.None && o.BonusComponent != null);
		}

		/// <summary>
		/// Counts calls and returns true once the count reaches the target, then draws a new gap.
		/// Example: skill 6 gives scale 1/3, so with a 30 second WORST_BOT_DELAY, 10 seconds' worth
		/// of frames are added to the 1 to 2 second random gap.
		/// </summary>
		private bool isDecisionFrame() {
			frame++;
			if (frame < nextDecisionFrame) return false;

			frame = 0;
			int nextMIN = (int)(MIN_DECISION_TIME / Simulation.FrameTime);
			int nextMAX = (int)(MAX_DECISION_TIME / Simulation.FrameTime);
			nextDecisionFrame = random.Next(nextMIN, nextMAX);
			// Scaled from 0-1, 0 is more skillful
			float scale = (9 - skill) / 9.0f;
			int reactionDelay = (int) (scale * (WORST_BOT_DELAY / Simulation.FrameTime));
			nextDecisionFrame += reactionDelay;
			return true;
		}

		/// <summary>
		/// Sums five stat terms for every enemy-team object, each weighted by its factor and by
		/// decay over its distance from the allied invoker; an enemy with dps 10 at distance 0 and
		/// factor 1 adds 10 from dps alone.
		/// </summary>
		private float ThreatLevel() {

			float score = 0;
			foreach (var enemy in summary.enemies) {
				// basic threat metrics: distance is one of them
				var distance = Math.Abs(summary.allyInvoker.posx - enemy.posx);
				// bigger risk the faster, the nearer it gets
				// bigger risk the more damage is dealt per second 
				// bigger risk the higher the HP
				// bigger risk the higher the range
				score += enemy.Stats.dps * Decay(distance, parameters["" + AI.THREAT_BY_DPS_DECAY]) * parameters["" + AI.THREAT_BY_DPS_FACTOR]; // dps is a function of damage per hit and hit per second
				score += enemy.Stats.hp * Decay(distance, parameters["" + AI.THREAT_BY_HP_DECAY]) * parameters["" + AI.THREAT_BY_HP_FACTOR];
				score += enemy.Stats.range * Decay(distance, parameters["" + AI.THREAT_BY_RANGE_DECAY]) * parameters["" + AI.THREAT_BY_RANGE_FACTOR];
				score += enemy.Stats.speed * Decay(distance, parameters["" + AI.THREAT_BY_SPEED_DECAY]) * parameters["" + AI.THREAT_BY_SPEED_FACTOR];
				score += enemy.Stats.shield * Decay(distance, parameters["" + AI.THREAT_BY_SHIELD_DECAY]) * parameters["" + AI.THREAT_BY_SHIELD_FACTOR];
			}

			return score;
		}

		/// <summary>
		/// Returns e^(-x * decay): 1 at x = 0, halving every ln 2 / decay units of x (about 0.693
		/// at decay 1).
		/// </summary>
		private float Decay(float x, float decay) {
			return (float)Math.Pow(Math.E, -x * decay);
		}
	}
}
