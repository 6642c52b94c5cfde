/*
 * Maps wall-clock time to a season index using the content globals SEASON_FIRST_DATE, parsed with
 * DATE_FORMAT, and SEASON_LENGTH_DAYS. That index is used to detect when a profile has entered a
 * new season. CheckSeason compares the profile's stored season with the current one. On rollover
 * it saves the old rank, demotes the player to the last rank of the current league, resets ELO,
 * stars and recent wins, and restarts rank rewards. ClaimReward later uses the saved
 * last_season_rank to pick the end-of-season reward.
 */
using Common;
using Lanes;
using ServiceMessages;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Model
{
    public class Season
    {
        public const string REMAINING_SECONDS = "SesonRemainingSeconds";
        public const string RANKING = "SeasonRanking";
        public const string RANK_POSITION = "SeasonRankPosition";
        public const string RESET_NEW_SEASON_FLAG = "SeasonResetNewSeasonFlag";
        public const string DATE_FORMAT = "HH':'mm':'ss dd'/'MM'/'yyyy";

        public static int Current(MetaContentParser metacontent, DateTime now)
        {
            string start_str = metacontent.Globals.GetString("SEASON_FIRST_DATE");
            DateTime start = DateTime.ParseExact(start_str, DATE_FORMAT, CultureInfo.InvariantCulture);
            TimeSpan length = TimeSpan.FromDays(metacontent.Globals.GetFloat("SEASON_LENGTH_DAYS"));
            TimeSpan delta = now - start;
            // The season index is elapsed time divided by season length, rounded down. Example:
            // with 30-day seasons, 45 days after the start gives 1.5, which is season 1.
            double float_season = (double)delta.Ticks / (double)length.Ticks;
            if (float_season < 0.0)
            {
                // Before the first season, the result is -1 within SEASON_MIGRATION_DAYS of the
                // start and -2 earlier. Example: with 7 migration days, 3 days before the start
                // gives -1 and 10 days before gives -2.
                TimeSpan migration = TimeSpan.FromDays(-metacontent.Globals.GetFloat("SEASON_MIGRATION_DAYS"));
                return (delta < migration) ? -2 : -1;
            }
            else
            {
                return (int)Math.Floor(float_season);
            }
        }

        public static int Current(MetaContentParser metacontent)
        {
            return Current(metacontent, DateTime.UtcNow);
        }

        public static int RemainingSeconds(DateTime now, MetaContentParser metacontent)
        {
            string start_str = metacontent.Globals.GetString("SEASON_FIRST_DATE");
            DateTime start = DateTime.ParseExact(start_str, DATE_FORMAT, CultureInfo.InvariantCulture);
            TimeSpan length = TimeSpan.FromDays(metacontent.Globals.GetFloat("SEASON_LENGTH_DAYS"));
            TimeSpan delta = now - start;
            double float_season = (double)delta.Ticks / (double)length.Ticks;

            // Before the start, delta is negative, so the result is the positive number of seconds
            // until the first season begins.
            if (float_season < 0)
            {
                // In case of pre-season
                return -(int)delta.TotalSeconds;
            }
            else
            {
                double fraction = float_season - Math.Truncate(float_season);
                // Otherwise the result is the unfinished part of the current season in seconds.
                // Example: at 1.5 with 30-day seasons, that is 15 days, or 1296000 seconds.
                return (int)(length.TotalSeconds * (1.0 - fraction));
            }
        }
        private static void LowerRank(PlayerProfileData profile, MetaContentParser content)
        {
            int currentLeague = Rank.GetNumLeague(profile.pub.rank);
            if (currentLeague == 0)
                currentLeague++;

            // Sets the rank to the last rank of the player's league. Example: rank 23 in league 5
            // becomes 25, and rank 0 counts as league 1 and becomes 5.
            profile.pub.rank = currentLeague * Rank.RANKS;
        }
        private static void LowerElo(PlayerProfileData profile, MetaContentParser content)
        {
            profile.pub.elo = Rank.DEFAULT_ELO;
        }
        public static void CheckSeason(PlayerProfileData profile, MetaContentParser content)
        {
            // A stored season of 0 is treated as unset and is seeded from the season of the last
            // successful login.
            if (profile.pub.season == 0)
            {
                profile.pub.season = Current(content, profile.last_sucessful_login);
            }
            int prevSeason = Current(content, profile.last_sucessful_login);
            if (prevSeason < 0)
            {
                // If the last login was before the first season, the stored season is pulled down
                // to that negative value, so the first real season is detected as new.
                profile.pub.season = Math.Min(profile.pub.season, prevSeason);
            }
            int season = Current(content);
            Logger.Log(string.Format("Check season profile: {0} and current season: {1}, prevSeason: {2}", profile.pub.season, season, prevSeason), Logger.Level.Medium);
            if (profile.pub.season < season)
            {
                profile.pub.season = season;
                profile.new_season = true;
                // The old rank is saved before LowerRank changes it. RestartSeason runs
                // afterwards, so the new season's start rank is the demoted one.
                profile.last_season_rank = profile.pub.rank;
                LowerRank(profile, content);
                LowerElo(profile, content);
                profile.stars = 0;
                profile.pub.last_wins.Clear();
                Rank.RestartSeason(profile, content, profile.pub.rank);
            }
            else if (profile.pub.season > season)
            {
                // A stored season ahead of the clock is logged and set back to the current season
                // without resetting anything else.
                Logger.LogError(string.Format("User {0} came from the future season {1} while the current is {2}", profile.pub.id, profile.pub.season, season));
                profile.pub.season = season;
            }
        }
        public static void ClaimReward(PlayerProfileData profile, MetaContentParser content)
        {
            string rank = profile.last_season_rank.ToString();
            // Grants the season reward of the rank held at the end of the last season, but only if
            // content defines that rank.
            if (content.rankStars.ContainsKey(rank))
            {
                Profile.Reward(content.rankStars[rank].season_reward, profile, content, string.Format("Earn_EndOfSeason_Rank_{0}", rank));
            }
        }

    }
}
