/*
 * Exercises the game model on in-memory profiles and the loaded content: quest templates
 * instantiated with parameters, the ELO update, the ranked ladder of stars, ranks and per-rank
 * rewards, the league display helpers, and season rollover. Most tests start from Ranked, which
 * sets a rank and lets Rank.FillFirstTime prepare the profile. They then call Rank or Season
 * methods in the order a player's games would trigger them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanes;
using Model;
using ServiceMessages;
using Xunit;

public class PlayerModelTests
{
	[Fact]
	public void QuestTemplateIsInstantiatedWithTheParameters()
	{
		MetaContentParser content = ContentFiles.Load();
		// The placeholders {0} and {1} index the parameter list. eval_last_str has none and must
		// still be parsed to a number.
		var condition = new Condition { id = "c1", trigger = "win", target = "{1}", repeat_str = "{0}", eval_last_str = "5",
			modes = EGameModeUtils.Flags.Ranked };
		var template = new Quest { id = "q1", name = "TID_Q1" };
		template.stages.Add(new Quest.Stage { conditions = { condition }, reward = "gems={0}", text = "TID_WIN", textArgs = { "{0}", "{1}" } });
		var parameters = new List<QuestParameter> { new QuestParameter { value = "3" }, new QuestParameter { value = "knight" } };

		Quest quest = template.Instantiate(content, new PlayerProfileData(), parameters);
		Assert.Equal("TID_Q1", quest.name);
		Assert.Null(quest.icon);
		Assert.Equal("gems=3", quest.stages[0].reward);
		Assert.Equal(new[] { "3", "knight" }, quest.stages[0].textArgs);
		// Instantiation works on copies: the template's stage arguments, parameter list and
		// condition keep their placeholders.
		Assert.Equal(new[] { "{0}", "{1}" }, template.stages[0].textArgs);
		Assert.NotSame(template.parameters, quest.parameters);
		Assert.Equal("q1(3,knight)", quest.ParametrizedId(parameters));
		Assert.Equal("q1", quest.ParametrizedId(new List<QuestParameter>()));

		Condition instance = quest.stages[0].conditions[0];
		Assert.Equal(3, instance.repeat);
		Assert.Equal(5, instance.eval_last);
		Assert.Equal("knight", instance.target);
		Assert.Equal(EGameModeUtils.Flags.Ranked, instance.modes);
		Assert.Equal("{1}", condition.target);
	}

	[Fact]
	public void EloMovesByTheTierFactorAndAtLeastOnePoint()
	{
		double a, b;
		// The expected pairs fix the swing. Equal ratings move 16 points each at 1200 and 12 at
		// 2200, and stay put at 2500 with these arguments. A 1000-point gap still moves each side
		// by one point.
		Rank.ComputeELO(1200, 1200, 3, 1, out a, out b);
		Assert.Equal(new[] { 1216.0, 1184.0 }, new[] { a, b });
		Rank.ComputeELO(2200, 2200, 0, 1, out a, out b);
		Assert.Equal(new[] { 2188.0, 2212.0 }, new[] { a, b });
		Rank.ComputeELO(2500, 2500, 1, 1, out a, out b);
		Assert.Equal(new[] { 2500.0, 2500.0 }, new[] { a, b });
		Rank.ComputeELO(2000, 1000, 1, 0, out a, out b);
		Assert.Equal(new[] { 2001.0, 999.0 }, new[] { a, b });
	}

	/// <summary>
	/// Sets the starting rank before FillFirstTime, so the initial season rank and the reward list
	/// start from it.
	/// </summary>
	static PlayerProfileData Ranked(int rank, MetaContentParser content)
	{
		var profile = new PlayerProfileData { pub = { rank = rank } };
		Rank.FillFirstTime(profile, content);
		return profile;
	}

	[Fact]
	public void StarsMoveRanksAndUnlockRewardsToClaimOnce()
	{
		MetaContentParser content = ContentFiles.Load();
		PlayerProfileData profile = Ranked(12, content);
		Assert.Equal(12, profile.initial_season_rank);
		// There is one reward entry per rank, indexed by rank, for ranks 0 to 50.
		Assert.Equal(51, profile.ranking_rewards.Count);
		// Five stars make a rank. Four stars leave rank 12 with 4, and the fifth moves to 11 with
		// 0 and unlocks reward 11, while reward 12, the starting rank, cannot be claimed.
		for (int i = 0; i < 4; i++) Rank.AddStar(profile, content);
		Assert.Equal(new[] { 12, 4 }, new[] { profile.pub.rank, profile.stars });
		Rank.AddStar(profile, content);
		Assert.Equal(new[] { 11, 0 }, new[] { profile.pub.rank, profile.stars });
		Assert.True(profile.ranking_rewards[11].unlocked);
		Assert.False(Rank.canClaimReward(profile, content, 12));

		// The second claim of the same reward pays nothing, so the totals are those of one claim.
		Rank.ClaimReward(profile, content, 11);
		Rank.ClaimReward(profile, content, 11);
		Assert.Equal(20, profile.gems);
		Assert.Equal(10, profile.materials);
		Assert.True(profile.ranking_rewards[11].claimed);

		// Losing a star at 0 stars drops a rank and refills to 4, undoing the last step.
		Rank.LoseStar(profile, content);
		Assert.Equal(new[] { 12, 4 }, new[] { profile.pub.rank, profile.stars });

		Rank.RestartSeason(profile, content, 12);
		Assert.False(profile.ranking_rewards[11].unlocked || profile.ranking_rewards[11].claimed);
		profile.pub.rank = 60;
		profile.last_season_rank = 70;
		profile.ranking_rewards.AddRange(new[] { new RankingRewards(), new RankingRewards() });
		// Validate clamps both ranks to 50 and trims the reward list back to one entry per rank.
		Rank.Validate(profile, content);
		Assert.Equal(new[] { 50, 50, 51 }, new[] { profile.pub.rank, profile.last_season_rank, profile.ranking_rewards.Count });
	}

	[Fact]
	public void RewardsUnlockOnlyAboveTheSeasonStart()
	{
		MetaContentParser content = ContentFiles.Load();
		PlayerProfileData profile = Ranked(12, content);
		// Neither the starting rank 12 nor rank 10, better than the current 11, unlocks anything;
		// only the rank actually reached does.
		Rank.UnlockReward(profile, content, 12);
		profile.pub.rank = 11;
		Rank.UnlockReward(profile, content, 10);
		Assert.DoesNotContain(profile.ranking_rewards, r => r.unlocked);
		Rank.UnlockReward(profile, content, 11);
		Assert.True(Rank.canClaimReward(profile, content, 11));
	}

	[Fact]
	public void LosingStarsStopsAtTheLeagueFloor()
	{
		MetaContentParser content = ContentFiles.Load();
		PlayerProfileData floor = Ranked(25, content);
		// Rank 25 is the floor: losing there keeps 25 and 0 stars, while from 24 the drop lands on
		// 25 with 3 stars.
		Rank.LoseStar(floor, content);
		Assert.Equal(new[] { 25, 0 }, new[] { floor.pub.rank, floor.stars });
		// Rank 0 neither drops on a loss nor gains stars on a win.
		PlayerProfileData top = Ranked(0, content);
		Rank.LoseStar(top, content);
		Rank.AddStar(top, content);
		Assert.Equal(new[] { 0, 0 }, new[] { top.pub.rank, top.stars });
		PlayerProfileData inLeague = Ranked(24, content);
		Rank.LoseStar(inLeague, content);
		Assert.Equal(new[] { 25, 3 }, new[] { inLeague.pub.rank, inLeague.stars });
	}

	[Fact]
	public void LeagueDisplay()
	{
		// After rank 0, each league spans five ranks: 1 to 5 is league 1, 6 is league 2 and 50 is
		// league 10. Rank 7 is second in league 2 and is shown as II.
		Assert.Equal(new[] { 0, 1, 1, 2, 10 }, new[] { 0, 1, 5, 6, 50 }.Select(Rank.GetNumLeague));
		Assert.Equal(2, Rank.GetRankInLeague(7));
		Assert.Equal(new[] { "V", "I", "II", "V" }, new[] { 0, 1, 7, 50 }.Select(Rank.ConvertRankToRomanNumbers));
		Assert.Equal("rank_league_icon_2", Rank.GetSprite(7));
		Assert.Equal("TID_RANK_10", Rank.GetName(50));
	}

	[Fact]
	public void SeasonNumbersAndRemainingTime()
	{
		MetaContentParser content = ContentFiles.Load();
		// Seasons are counted from the first season start, with negative numbers before it.
		// RemainingSeconds counts to the end of the season that holds the given time.
		Assert.Equal(0, Season.Current(content, new DateTime(2026, 1, 1)));
		Assert.Equal(1, Season.Current(content, new DateTime(2026, 1, 30)));
		Assert.Equal(-1, Season.Current(content, new DateTime(2025, 12, 30)));
		Assert.Equal(-2, Season.Current(content, new DateTime(2025, 12, 20)));
		Assert.Equal(2 * 86400, Season.RemainingSeconds(new DateTime(2025, 12, 30), content));
		Assert.Equal(14 * 86400, Season.RemainingSeconds(new DateTime(2026, 1, 15), content));
	}

	[Fact]
	public void SeasonRolloverLowersTheRankAndPaysTheOldRank()
	{
		MetaContentParser content = ContentFiles.Load();
		int season = Season.Current(content);
		PlayerProfileData profile = Ranked(7, content);
		profile.pub.season = season - 1;
		profile.pub.elo = 1500;
		profile.pub.last_wins.Add("x");
		profile.stars = 3;
		profile.last_sucessful_login = DateTime.UtcNow.AddDays(-28);
		profile.ranking_rewards[3].unlocked = true;
		// Rollover keeps the old rank 7 for the payout and resets the rank to 10 with no stars. It
		// also restores the default ELO and clears recent wins and unlocked rewards.
		Season.CheckSeason(profile, content);
		Assert.Equal(season, profile.pub.season);
		Assert.True(profile.new_season);
		Assert.Equal(new[] { 7, 10, 0, 10 }, new[] { profile.last_season_rank, profile.pub.rank, profile.stars, profile.initial_season_rank });
		Assert.Equal(Rank.DEFAULT_ELO, profile.pub.elo);
		Assert.Empty(profile.pub.last_wins);
		Assert.False(profile.ranking_rewards[3].unlocked);
		// The old rank's payout is 100 gems and one rare box.
		Season.ClaimReward(profile, content);
		Assert.Equal(100, profile.gems);
		Assert.Equal("box_rare", profile.gachas.Single().type);

		// Once the season is current, a second check sets no flag. A season number ahead of the
		// current one is pulled back without setting it either.
		profile.new_season = false;
		Season.CheckSeason(profile, content);
		Assert.False(profile.new_season);
		profile.pub.season = season + 1;
		Season.CheckSeason(profile, content);
		Assert.Equal(season, profile.pub.season);
		Assert.False(profile.new_season);
	}

	[Fact]
	public void APreSeasonLoginRollsOverIntoTheCurrentSeason()
	{
		MetaContentParser content = ContentFiles.Load();
		// A profile whose only data is a login before the first season start is rolled into the
		// current season at rank 5.
		var profile = new PlayerProfileData { last_sucessful_login = new DateTime(2025, 12, 30) };
		Season.CheckSeason(profile, content);
		Assert.Equal(Season.Current(content), profile.pub.season);
		Assert.True(profile.new_season);
		Assert.Equal(5, profile.pub.rank);
	}
}
