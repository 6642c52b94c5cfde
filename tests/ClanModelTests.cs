/*
 * Tests for the static Clans rules on clan membership, clan boss quests and their rewards, run
 * against the content that ContentFiles.Load reads. The helpers build a clan whose first id is the
 * admin with room for three, a player in clan c1 with the given credentials and an elo of 1300.4,
 * and reward events dated relative to now. Quest tests pass a quest through ValidateClanQuest to
 * start it or roll it over, through CommitQuestStatus to apply a fight, and through
 * CheckQuestReward to collect what a member earned. Times come from DateTime.UtcNow, so every
 * window is measured from the moment the test runs.
 */
using System;
using System.Linq;
using Lanes;
using Model;
using ServiceMessages;
using Xunit;

public class ClanModelTests
{
	static PlayerProfileData Player(string id, Clans.Credentials credentials)
	{
		var player = new PlayerProfileData { pub = { id = id, elo = 1300.4 } };
		player.pub.clan = new PlayerClan { id = "c1", credentials = credentials };
		return player;
	}

	static Clan ClanOf(params string[] ids)
	{
		var clan = new Clan { admin = ids[0], info = { maxCapacity = 3 } };
		foreach (string id in ids)
		{
			clan.members.Add(new PublicProfile { id = id, elo = 1300.4 });
		}
		return clan;
	}

	[Fact]
	public void RolesPermissionsAndLabels()
	{
		Clan clan = ClanOf("a", "b");
		// b is still an ordinary entry in the member list; adding b to co_admins is what makes
		// getUserCredentials report CO_ADMIN for clan.members[1].
		clan.co_admins.Add("b");
		PlayerProfileData admin = Player("a", Clans.Credentials.ADMIN), member = Player("m", Clans.Credentials.MEMBER);
		Assert.True(Clans.CanManage(admin));
		// A profile with no clan at all cannot manage either.
		Assert.False(Clans.CanManage(member) || Clans.CanManage(new PlayerProfileData()));
		// Invite rights depend on access: a member may invite to a public clan but not to a
		// private one, while an elder may invite even to a hidden one.
		Assert.True(Clans.CanSendInvites(member, Clans.Access.PUBLIC));
		Assert.False(Clans.CanSendInvites(member, Clans.Access.PRIVATE));
		Assert.True(Clans.CanSendInvites(Player("e", Clans.Credentials.ELDER), Clans.Access.HIDDEN));
		Assert.True(Clans.isAdmin("a", clan.admin) && Clans.hasClan(admin.pub) && !Clans.hasClan(new PublicProfile()));
		Assert.True(Clans.isClanMate(clan, admin.pub) && Clans.isClanMate(clan, "b") && !Clans.isClanMate(clan, "m"));
		Assert.True(Clans.isMyClan("c1", member.pub) && !Clans.isMyClan("c2", member.pub));
		Assert.True(Clans.hasCapacity(clan));
		Assert.Equal(Clans.Credentials.CO_ADMIN, Clans.getUserCredentials(clan, clan.members[1]));
		// A Clan answers NOT_MEMBER for an id outside its member list, while an ExtendedClanInfo
		// given only its admin answers MEMBER for the same id.
		Assert.Equal(Clans.Credentials.NOT_MEMBER, Clans.CredentialsOf(clan, "m"));
		Assert.Equal(Clans.Credentials.MEMBER, Clans.CredentialsOf(new ExtendedClanInfo { admin = "a" }, "m"));
		Assert.Equal("TID_GEN_COLEADER", Clans.Role(Clans.Credentials.CO_ADMIN));
		Assert.Equal("TID_GEN_MEMBER", Clans.Role(Clans.Credentials.MEMBER));
		Assert.Equal("TID_GEN_PRIVATE", Clans.Visibility(Clans.Access.PRIVATE));
		Assert.Equal("TID_GEN_HIDEN", Clans.Visibility(Clans.Access.HIDDEN));
		Assert.Equal("TID_GEN_PUBLIC", Clans.Visibility(Clans.Access.PUBLIC));
		// updatePlayerClanInfo copies the name and banner from the ClanInfo into the player's
		// pub.clan.
		Clans.updatePlayerClanInfo(member, new ClanInfo { name = "Wolves", banner = "1-2-3" });
		Assert.Equal("Wolves", member.pub.clan.name);
		Assert.Equal("1-2-3", member.pub.clan.banner);
	}

	[Fact]
	public void PromoteAndDemoteOneStepAtEveryRank()
	{
		Clan clan = ClanOf("a", "m");
		PublicProfile admin = clan.members[0], m = clan.members[1];
		// Each call moves m one rank, from MEMBER to ELDER to CO_ADMIN; a third promote is refused
		// with false, and the admin can be neither promoted nor demoted.
		Assert.True(Clans.promote(clan, m));
		Assert.Equal(Clans.Credentials.ELDER, Clans.CredentialsOf(clan, "m"));
		Assert.True(Clans.promote(clan, m));
		Assert.Equal(Clans.Credentials.CO_ADMIN, Clans.CredentialsOf(clan, "m"));
		Assert.False(Clans.promote(clan, m));
		Assert.False(Clans.promote(clan, admin) || Clans.demote(clan, admin));
		Assert.True(Clans.demote(clan, m));
		Assert.Equal(Clans.Credentials.ELDER, Clans.CredentialsOf(clan, "m"));
		Assert.True(Clans.demote(clan, m));
		Assert.Equal(Clans.Credentials.MEMBER, Clans.CredentialsOf(clan, "m"));
		Assert.False(Clans.demote(clan, m));
		// Demoting back to MEMBER leaves m in neither the co-admin list nor the elder list.
		Assert.Empty(clan.co_admins.Concat(clan.elders));
	}

	[Fact]
	public void ClanScoreAddsTheMembersScores()
	{
		// Each member's elo of 1300.4 counts as 1300, so three members give 3900.
		Assert.Equal(3 * 1300, Clans.getClanScore(ClanOf("a", "b", "c"), ContentFiles.Load()));
	}

	[Fact]
	public void InboxCodesAndSpamFilter()
	{
		// InboxToDBMsg maps a request to JOIN_REQUEST and a visibility update to INFO, and returns
		// an unknown code unchanged.
		Assert.Equal("JOIN_REQUEST", Clans.InboxToDBMsg(Clans.INBOX_REQUEST));
		Assert.Equal("INFO", Clans.InboxToDBMsg(Clans.INBOX_CLAN_VISIBILITY_UPDATE));
		Assert.Equal("Other", Clans.InboxToDBMsg("Other"));
		Func<double, string, string, ClanInboxMessage> msg = (t, type, user) =>
			new ClanInboxMessage { timestamp = t, msg = type, sender = new PublicProfile { id = user } };
		var inbox = new[] {
			msg(950, Clans.INBOX_CLAN_BANNER_UPDATE, "a"), msg(1000, Clans.INBOX_CLAN_BANNER_UPDATE, "b"),
			msg(940, Clans.INBOX_CLAN_BANNER_UPDATE, "a"), msg(980, Clans.INBOX_CLAN_BANNER_UPDATE, "c"),
			msg(1000, Clans.INBOX_MEMBER_JOINED, "a"), msg(990, Clans.INBOX_MEMBER_JOINED, "b"),
			msg(1000, Clans.INBOX_GEMS, "a"), msg(999, Clans.INBOX_GEMS, "a"),
		};
		// The banner update at 1000 is not returned, those at 980 and 950 lie within 60 of it and
		// are returned newest first, and the one at 940 lies exactly 60 back and is not returned;
		// neither the member-joined pair nor the gems pair is returned.
		Assert.Equal(new double[] { 980, 950 }, Clans.FindSpammed(inbox, 60).Select(m => m.timestamp));
	}

	[Fact]
	public void BossQuestStartsEachRoundAtItsLowestLevel()
	{
		MetaContentParser content = ContentFiles.Load();
		int round;
		// Two dates a week apart give different bosses, each with the _1 id, and round is 1 for
		// the second date.
		Assert.Equal("boss_golem_1", Clans.GetCurrentBossFight(new DateTime(2026, 1, 6), content, out round).id);
		Assert.Equal("boss_dragon_1", Clans.GetCurrentBossFight(new DateTime(2026, 1, 13), content, out round).id);
		Assert.Equal(1, round);

		Clan clan = ClanOf("a");
		// A clan with no quest gets a new one, and the call returns true: the fight is level 1,
		// the boss has its base health, and the quest runs seven days from now. A second call
		// finds nothing to change and returns false.
		Assert.True(Clans.ValidateClanQuest(content, clan));
		MetaContentParser.BossFight fight = content.bossFights[clan.clanQuest.id];
		Assert.Equal(1, fight.level);
		Assert.Equal(fight.bossBaseHp, clan.clanQuest.bossHealth);
		Assert.True(clan.clanQuest.started <= DateTime.UtcNow && DateTime.UtcNow < clan.clanQuest.finished);
		Assert.Equal(TimeSpan.FromDays(7), clan.clanQuest.finished - clan.clanQuest.started);
		Assert.False(Clans.ValidateClanQuest(content, clan));

		// Once the quest is over it becomes the previous one, without the members who left.
		clan.clanQuest.finished = DateTime.UtcNow.AddMinutes(-1);
		clan.clanQuest.contribution.Add(new ClanQuestContribution { userId = "gone", contribution = 5 });
		clan.clanQuest.contribution.Add(new ClanQuestContribution { userId = "a", contribution = 7 });
		// ValidateClanQuest returns true for the rollover, and the new quest starts with an empty
		// contribution list.
		Assert.True(Clans.ValidateClanQuest(content, clan));
		Assert.Equal("a", clan.prevClanQuest.contribution.Single().userId);
		Assert.Empty(clan.clanQuest.contribution);

		clan.clanQuestLock = DateTime.UtcNow;
		clan.clanQuestCurrentUser = "a";
		// RemoveLock resets both the lock time, to DateTime.MinValue, and the user holding the
		// lock, to an empty string.
		Clans.RemoveLock(clan);
		Assert.Equal(DateTime.MinValue, clan.clanQuestLock);
		Assert.Equal(string.Empty, clan.clanQuestCurrentUser);
	}

	/// <summary>
	/// Sets the player's own progress to the health they left the boss at and commits it. The
	/// contribution is the clan quest's current health minus that value.
	/// </summary>
	static ClanQuestUpdate Hit(ClanQuestProgress quest, PlayerProfileData user, int healthLeft, MetaContentParser content)
	{
		user.clanQuest = new ClanQuestProgress { bossHealth = healthLeft };
		return Clans.CommitQuestStatus(quest, user, content);
	}

	[Fact]
	public void FightsCrossMilestonesThenTheNextLevelOrARepeat()
	{
		MetaContentParser content = ContentFiles.Load();
		var quest = new ClanQuestProgress { id = "boss_golem_1", bossHealth = 1000 };
		PlayerProfileData user = Player("a", Clans.Credentials.ADMIN);
		var mirror = new ClanQuestProgress();

		// Health going from 1000 down to 600 gives 400 of contribution and crosses no milestone.
		ClanQuestUpdate update = Hit(quest, user, 600, content);
		Assert.Null(update.rewardEvent);
		Assert.Equal(400, update.contribution.contribution);
		Clans.UpdateQuestStatus(mirror, update);

		// Health going from 600 down to 500 adds 100, for 500 in total, and reaches milestone 0.
		// UpdateQuestStatus then carries the health, the contribution and the reward event over to
		// mirror.
		update = Hit(quest, user, 500, content);
		Assert.Equal(0, update.rewardEvent.milestone);
		Assert.Equal(500, quest.contribution.Single().contribution);
		Clans.UpdateQuestStatus(mirror, update);
		Assert.Equal(500, mirror.bossHealth);
		Assert.Equal(500, mirror.contribution.Single().contribution);
		Assert.Single(mirror.rewardEvents);

		// The kill crosses 250 and 0 and starts the next level at full health.
		update = Hit(quest, user, 0, content);
		// All three milestones are now recorded on the quest, while the update carries only the
		// last one, 2.
		Assert.Equal(new[] { 0, 1, 2 }, quest.rewardEvents.Select(e => e.milestone));
		Assert.Equal(2, update.rewardEvent.milestone);
		Assert.Equal("boss_golem_2", quest.id);
		Assert.Equal(2000, update.bossHealth);
		Assert.Equal(0, quest.repeat);
		Assert.True(DateTime.UtcNow - quest.levelStarted < TimeSpan.FromMinutes(1));

		// Past the highest level the same boss comes back and repeat goes up.
		Hit(quest, user, 0, content);
		Assert.Equal("boss_golem_2", quest.id);
		Assert.Equal(2000, quest.bossHealth);
		Assert.Equal(1, quest.repeat);
		// Contribution keeps adding up across levels: 1000 from the first level and 2000 from this
		// one.
		Assert.Equal(1000 + 2000, quest.contribution.Single().contribution);
		// A profile whose progress was never set commits nothing and gets null.
		Assert.Null(Clans.CommitQuestStatus(quest, new PlayerProfileData(), content));
	}

	static ClanQuestRewardEvent Reached(string id, int milestone, double hoursAgo)
	{
		return new ClanQuestRewardEvent { id = id, milestone = milestone, timestamp = DateTime.UtcNow.AddHours(-hoursAgo) };
	}

	[Fact]
	public void BossRewardsPayMilestonesAndTheContributionBonus()
	{
		MetaContentParser content = ContentFiles.Load();
		DateTime now = DateTime.UtcNow;
		Clan clan = ClanOf("a", "b", "c");
		// The previous quest started three hours ago; a contributed 900 and b 100, and milestones
		// 1 and 0 were reached 2 and 2.5 hours ago. The current quest started an hour ago and
		// reached milestone 0 half an hour ago.
		clan.prevClanQuest = new ClanQuestProgress { id = "boss_golem_1", lastUpdated = now, levelStarted = now.AddHours(-3) };
		clan.prevClanQuest.contribution.Add(new ClanQuestContribution { userId = "a", contribution = 900 });
		clan.prevClanQuest.contribution.Add(new ClanQuestContribution { userId = "b", contribution = 100 });
		clan.prevClanQuest.rewardEvents.Add(Reached("boss_golem_1", 1, 2));
		clan.prevClanQuest.rewardEvents.Add(Reached("boss_golem_1", 0, 2.5));
		clan.clanQuest = new ClanQuestProgress { id = "boss_golem_2", lastUpdated = now, levelStarted = now.AddHours(-1) };
		clan.clanQuest.rewardEvents.Add(Reached("boss_golem_2", 0, 0.5));

		// a, with the largest contribution, gets the top-0 bundle; rank 1 maps to the default
		// bundle, and c, who contributed nothing, gets null.
		Assert.Same(content.bundles["bossContributorTop0"], Clans.GetContributionBonus("a", clan.prevClanQuest, content));
		Assert.Same(content.bundles["bossContributorDefault"], Clans.RewardForTopContributor(1, content));
		Assert.Null(Clans.GetContributionBonus("c", clan.prevClanQuest, content));

		var reward = new Bundle();
		PlayerProfileData b = Player("b", Clans.Credentials.MEMBER);
		b.clanJoinDate = now.AddDays(-1);
		// b joined a day ago and has never checked, so the reward holds coins of 30, 10, 5 and 60
		// plus 10 gems.
		Assert.True(Clans.CheckQuestReward(b, clan, content, ref reward));
		Assert.Equal(new[] { 30, 10, 5, 60 }, reward.clanCoins.Select(c => c.value));
		Assert.Equal(10, reward.gems);

		// Only events after the last check pay.
		reward = new Bundle();
		// The check time falls between the events from 2.5 and 2 hours ago, so the older event no
		// longer pays and the 30 drops from the front.
		b.clanQuestLastCheck = now.AddHours(-2.2);
		Assert.True(Clans.CheckQuestReward(b, clan, content, ref reward));
		Assert.Equal(new[] { 10, 5, 60 }, reward.clanCoins.Select(c => c.value));
	}

	[Fact]
	public void LateJoinersAndExpiredEventsGetNothing()
	{
		MetaContentParser content = ContentFiles.Load();
		DateTime now = DateTime.UtcNow;
		Clan clan = ClanOf("a", "b");
		clan.prevClanQuest = new ClanQuestProgress { id = "boss_golem_1", lastUpdated = now, levelStarted = now.AddHours(-3) };
		clan.prevClanQuest.rewardEvents.Add(Reached("boss_golem_1", 0, 2));
		// The current quest has milestone 0 from half an hour ago and milestone 1 from 25 hours
		// ago, before its level started an hour ago.
		clan.clanQuest = new ClanQuestProgress { id = "boss_golem_2", lastUpdated = now, levelStarted = now.AddHours(-1),
			finished = now.AddDays(1) };
		clan.clanQuest.rewardEvents.Add(Reached("boss_golem_2", 0, 0.5));
		clan.clanQuest.rewardEvents.Add(Reached("boss_golem_2", 1, 25));

		var reward = new Bundle();
		PlayerProfileData b = Player("b", Clans.Credentials.MEMBER);
		b.clanJoinDate = now.AddMinutes(-30);
		// Joining 30 minutes ago earns nothing: the call returns false and no coins are added.
		Assert.False(Clans.CheckQuestReward(b, clan, content, ref reward));
		Assert.Empty(reward.clanCoins);

		b.clanJoinDate = now.AddHours(-2);
		// Joining two hours ago earns a reward again, but only the 60.
		Assert.True(Clans.CheckQuestReward(b, clan, content, ref reward));
		Assert.Equal(new[] { 60 }, reward.clanCoins.Select(c => c.value));

		// Validation drops the event from 25 hours ago and leaves one; a second call has nothing
		// to change and returns false.
		Assert.True(Clans.ValidateClanQuest(content, clan));
		Assert.Single(clan.clanQuest.rewardEvents);
		Assert.False(Clans.ValidateClanQuest(content, clan));
	}

	[Fact]
	public void RetryCostsGemsOnlyWhileTheWaitRuns()
	{
		MetaContentParser content = ContentFiles.Load();
		DateTime now = DateTime.UtcNow;
		PlayerProfileData player = Player("a", Clans.Credentials.MEMBER);
		player.clanQuestLastTaken = now.AddHours(-1);
		// One hour after the last attempt, a retry costs 180 gems.
		Assert.Equal(180, Clans.CostToRetryQuest(content, player, now));

		player.gems = 100;
		// With 100 gems, less than the cost, nothing is taken.
		Clans.PayToRetryQuest(content, player, now);
		Assert.Equal(100, player.gems);
		player.gems = 200;
		// With 200 gems the 180 is taken, leaving 20. The last-taken time resets to MinValue,
		// after which a retry costs nothing.
		Clans.PayToRetryQuest(content, player, now);
		Assert.Equal(20, player.gems);
		Assert.Equal(DateTime.MinValue, player.clanQuestLastTaken);
		Assert.Equal(0, Clans.CostToRetryQuest(content, player, now));
	}
}
