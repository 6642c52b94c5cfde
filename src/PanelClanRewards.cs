/*
 * The claim request is sent on every enable. The handler unsubscribes itself after the first
 * "ClanClaimQuestReward" reply, so each enable credits at most one reply.
 */
using System;
using InGame.Utils;
using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// Claims the clan quest reward on enable and credits it to the profile when the reply arrives
/// while the panel is enabled.
/// </summary>
public class PanelClanRewards : MonoBehaviour {

	private void OnEnable()
	{
		ClientSession.instance.Send("ClanClaimQuestReward");
		ClientSession.instance.OnMessage += OnMessage;
		// The claim time is recorded at once, before the reply arrives.
		PlayerProfile.Instance.data.clanQuestLastCheck = CurrentServerTime.Instance.now();
	}

	private void OnDisable()
	{
		ClientSession.instance.OnMessage -= OnMessage;
	}

	private void OnMessage(Message m)
	{
		switch (m.Type)
		{
			case "ClanClaimQuestReward":
				ClientSession.instance.OnMessage -= OnMessage;
				
				var clan = ClanManager.Instance.clan;
				var data = PlayerProfile.Instance.data;
				var reward = new Bundle();
				reward.ParseFromMessage(m);
				
				string lastQuests = string.Empty;


				// The reward's source tag lists quest ids that started after the player joined,
				// joined by "+". For example, a previous quest q1 and a current quest q2 give
				// "Earn_ClanBoss_q1+q2".
				if(clan.prevClanQuest != null && data.clanJoinDate < clan.prevClanQuest.started)
					lastQuests += clan.prevClanQuest.id + "+";
				
				if (data.clanJoinDate < clan.clanQuest.started)
					lastQuests += clan.clanQuest.id;
				
				Model.Profile.Reward(reward, data, Content.Parser, "Earn_ClanBoss_" + lastQuests);

				DisplayRewardBundle(reward);
				break;
		}
	}

	private void DisplayRewardBundle(Bundle reward)
	{
		Debug.LogFormat("[BOSS REWARD] Got clan coins: {0}", 
		                TextUtils.FormatConvert(reward.clanCoins, c => string.Format("{1}x{0}", c.type, c.value.ToString()), "{", "}", ", "));
	}
}
