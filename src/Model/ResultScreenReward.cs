/*
 * Adds a player's match score to the profile's running total. If the profile has no total yet, one
 * is created with zero score and the current UTC time as its start.
 */
using System;
using System.Linq;
using ServiceMessages;
using Common;
using InGame.Input;

namespace Model
{
public class ResultScreenReward
{
	
		public const string GET_REWARD = "getReward";
		public const string ANSWER = "resultReward";
		
		public static void Validate (PlayerProfileData profile)
		{
			if (profile.accumulatedScore == null) {
				profile.accumulatedScore = new AccumulatedScore ();
				profile.accumulatedScore.score = 0;
				profile.accumulatedScore.started = DateTime.UtcNow;
				profile.accumulatedScore.last_box = 0;
			}
		}
		public static void AddReward (Simulation simulation, LanePlayer player)
		{
			PlayerTeam team = player.GetTeam ();
			
			// Searches both live and pooled objects so the team's invoker is found even when it is
			// in the pool; the first match is used.
			GameObject invoker = simulation.GetObjects ().Union (simulation.GetPool ()).Where (u => u.type == GameObjectType.Invoker && u.team == team).FirstOrDefault ();

			int score = invoker.ScoreComponent.GetScore ();
	
			PlayerProfileData profile = player.GetProfile ();
	
			Validate (profile);

			profile.accumulatedScore.score += score;
		}

}

}
