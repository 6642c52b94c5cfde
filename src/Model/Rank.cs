/*
 * Implements ranked play on a player profile. It covers ELO updates after a match and a star
 * ladder: collecting enough stars lowers the rank number toward 0, and losing stars raises it.
 * Rewards are stored per rank in profile.ranking_rewards, indexed by rank number, while content
 * data is looked up in rankStars with the rank as a string key. For that reason the reward list
 * must have one entry per rankStars entry, which FillFirstTime and ValidateNumOfRankRewards keep
 * true. A reward is unlocked when its rank is reached, can be claimed up to the rank held at
 * season start, and is cleared again by RestartSeason.
 */
using System;
using System.Linq;

using ServiceMessages;
using Lanes;

namespace Model
{
public class Rank
{
	public const double DEFAULT_ELO = 1200.0;

	public const double ELO_TIER_1	= 2100.0;
	public const double ELO_TIER_2	= 2400.0;

	public const double ELO_K_TIER_0 = 32.0;
	public const double ELO_K_TIER_1 = 24.0;
	public const double ELO_K_TIER_2 = 16.0;

	public const double ELO_SLOPE = 400.0;
	public const double ELO_MINIMUM_DELTA = 1;

	public const int LEAGUES = 10;
	public const int RANKS = 5;
	public const int MAX_RANK = 50;  // LEAGUES * RANKS

	public const string CAN_CLAIM = "CanClaim";
	public const string CLAIM = "Claim";

	private const string sprite_name = "rank_league_icon_";
	private const string league_name = "TID_RANK_";


	public static void ComputeELO(double eloA, double eloB, double scoreA, double scoreB,
		out double newEloA, out double newEloB)
	{
		// The outcome for A is 1 for a win, 0 for a loss and 0.5 for a draw; B gets the
		// complement.
		double sA = (scoreA > scoreB) ? 1.0 : ((scoreA < scoreB) ? 0.0 : 0.5);
		double sB = 1.0 - sA;

		// The expected score comes from a logistic curve with slope 400, so equal ratings give 0.5
		// to each side.
		double eA =  1.0 / (1.0 + Math.Pow (10.0, ((eloB - eloA) / ELO_SLOPE)));
		double eB =  1.0 - eA;

		// The K factor shrinks as rating rises: 32 up to 2100, 24 above 2100 up to 2400, and 16
		// above 2400.
		double kA = (eloA > ELO_TIER_2) ? ELO_K_TIER_2 : ((eloA > ELO_TIER_1) ? ELO_K_TIER_1 : ELO_K_TIER_0);
		double kB = (eloB > ELO_TIER_2) ? ELO_K_TIER_2 : ((eloB > ELO_TIER_1) ? ELO_K_TIER_1 : ELO_K_TIER_0);

		double deltaA = kA * (sA - eA);
		double deltaB = kB * (sB - eB);

		// A change smaller than 1 point is pushed out to ±1, but an exact 0 stays 0 because
		// Math.Sign(0) is 0. Example: at 1200 against 1200, if A wins then eA is 0.5 and deltaA is
		// 32*0.5 = 16, so A becomes 1216 and B becomes 1184.
		newEloA = eloA + ((Math.Abs (deltaA) >= ELO_MINIMUM_DELTA) ? deltaA : Math.Sign (deltaA) * ELO_MINIMUM_DELTA);
		newEloB = eloB + ((Math.Abs (deltaB) >= ELO_MINIMUM_DELTA) ? deltaB : Math.Sign (deltaB) * ELO_MINIMUM_DELTA);
	}

	public static bool canClaimReward(PlayerProfileData profile, MetaContentParser content, int rank)
	{
		// A reward is claimable only when the rank has an instant reward, was unlocked, has not
		// been claimed yet, and is numerically no higher than the rank held at season start.
		if (content.rankStars [rank.ToString ()].instant_reward == null)
			return false;

		if (profile.ranking_rewards [rank].unlocked == false)
			return false;

		if (profile.ranking_rewards [rank].claimed == true)
			return false;

		if (rank > profile.initial_season_rank) 
			return false;

		return true;
	}

	public static void ClaimReward(PlayerProfileData profile, MetaContentParser content, int rank)
	{
		if (canClaimReward (profile, content, rank) == false)
			return;

		// The reward is marked claimed before it is granted, so a repeated call fails the
		// canClaimReward check.
		profile.ranking_rewards [rank].claimed = true;
		Profile.Reward (content.rankStars [rank.ToString ()].instant_reward, profile, content, "Earn_Rank_" + rank.ToString ());
	}

	public static void AddStar(PlayerProfileData profile, MetaContentParser metaContent)
	{
		if (profile.pub.rank > 0) {
			profile.stars++;

			// Reaching the star count of the current rank resets stars to 0 and moves the player
			// one rank better. It then tries to unlock the reward of the newly reached rank.
			if (profile.stars >= metaContent.rankStars [profile.pub.rank.ToString()].stars)
			{
				profile.stars = 0;

				profile.pub.rank--;

				UnlockReward (profile, metaContent, profile.pub.rank);
			}
		}
	}

	public static void LoseStar(PlayerProfileData profile, MetaContentParser metaContent)
	{
		int currentRank = profile.pub.rank;

		if (currentRank > 0) {
			profile.stars--;

			if (profile.stars < 0)
			{
				// The leagues differ exactly when currentRank is the last rank of its league (a
				// multiple of 5). In that case stars stop at 0 and the player never drops into the
				// next league. For example, rank 25 stays at 25 with 0 stars, while rank 24 moves
				// to 25.
				if (GetNumLeague (currentRank + 1) != GetNumLeague (currentRank)) {
					profile.stars = 0;
				} else {
					profile.pub.rank++;

					// If we have a player degraded at, let's say, rank (25) and instead winning a match
					// he loses it... profile.stars should be set to the number of stars needed to complete
					// rank (26) which is the one he is actually deprived of losing.
					profile.stars = metaContent.rankStars [profile.pub.rank.ToString()].stars - 1;
				}
			}
		}
	}

	public static void UnlockReward(PlayerProfileData profile, MetaContentParser content, int rank)
	{
		if (content.rankStars [rank.ToString ()].instant_reward == null)
			return;

		if (profile.pub.rank != rank)
			return;

		// A reward unlocks only for the rank the player currently holds, and only when that rank
		// is strictly better than the season-start rank. Reaching the starting rank again
		// therefore unlocks nothing.
		if (rank >= profile.initial_season_rank)
			return;

		if (profile.ranking_rewards [rank].unlocked == true)
			return;

		profile.ranking_rewards [rank].unlocked = true;
	}

	public static int GetNumLeague(int rank) {
		// Ranks 1 to 5 form league 1, ranks 6 to 10 form league 2, and so on; rank 0 is league 0.
		return ((rank == 0) ? 0 : (((rank - 1) / RANKS) + 1));
	}

	public static int GetRankInLeague(int rank) {
		int leagueA = GetNumLeague (rank); 
		// Returns the position within the league. Example: rank 23 is in league 5, giving 5 - (25
		// - 23) = 3, which ConvertRankToRomanNumbers shows as III.
		return RANKS - ((leagueA * RANKS) - rank);
	}

	public static string ConvertRankToRomanNumbers(int rank)
	{
		string rankNumber = string.Empty;

		switch (GetRankInLeague (rank)) {
		case 1: rankNumber = "I"; break;
		case 2: rankNumber = "II"; break;
		case 3: rankNumber = "III"; break;
		case 4: rankNumber = "IV"; break;
		case 5: rankNumber = "V"; break;
		}

		return rankNumber;
	}
		
	public static void FillFirstTime(PlayerProfileData profile, MetaContentParser content)
	{
		// An initial_season_rank of 0 is treated as unset and is filled from the current rank.
		if (profile.initial_season_rank == 0)
			profile.initial_season_rank = profile.pub.rank;
		
		int rankingRewards = content.rankStars.Count;

		while (profile.ranking_rewards.Count < rankingRewards) {
			RankingRewards rwd = new RankingRewards ();
			rwd.claimed = false;
			rwd.unlocked = false;
			profile.ranking_rewards.Add(rwd);
		}

		ValidateNumOfRankRewards (profile, content);
	}
		
	public static void ValidateNumOfRankRewards(PlayerProfileData profile, MetaContentParser content)
	{
		int rankingRewards = content.rankStars.Count;

		// Surplus entries are trimmed when content has fewer ranks, and the list is padded through
		// FillFirstTime when content has more. After padding the counts match, so the two methods
		// stop calling each other.
		if (profile.ranking_rewards.Count > rankingRewards)
			profile.ranking_rewards.RemoveRange (rankingRewards, profile.ranking_rewards.Count - rankingRewards);

		if (profile.ranking_rewards.Count < rankingRewards) 
			FillFirstTime (profile, content);
	}

	public static void Validate(PlayerProfileData profile, MetaContentParser content)
	{
		// Clamps every stored rank to MAX_RANK, the numerically highest rank, before the reward
		// list is synced.
		if (profile.last_season_rank > MAX_RANK)
			profile.last_season_rank = MAX_RANK;

		if (profile.pub.rank > MAX_RANK)
			profile.pub.rank = MAX_RANK;

		if (profile.initial_season_rank > MAX_RANK)
			profile.initial_season_rank = MAX_RANK;
	
		ValidateNumOfRankRewards (profile, content);
	}

	public static void RestartSeason(PlayerProfileData profile, MetaContentParser content, int initial_rank)
	{
		profile.initial_season_rank = initial_rank;

		// Clears the unlocked and claimed flags of every entry and leaves the list length
		// unchanged.
		for (int i = 0; i < profile.ranking_rewards.Count; i++) {
			profile.ranking_rewards [i].unlocked = false;
			profile.ranking_rewards [i].claimed = false;
		}
	}

	public static string GetSprite(int rank)
	{
		return sprite_name + GetNumLeague (rank).ToString ();
	}

	public static string GetName(int rank)
	{
		return league_name + GetNumLeague (rank).ToString();
	}
}

}
