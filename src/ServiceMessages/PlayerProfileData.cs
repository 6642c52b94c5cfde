using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceMessages
{
	/// <summary>
	/// The player's whole profile, as the server keeps it.
	/// </summary>
	public class PlayerProfileData : MessageData
	{
		public PublicProfile pub = new PublicProfile();
		public int gems;
		public List<Unit> units = new List<Unit>();
		public int stars;
		public int initial_season_rank;
		public int last_season_rank;
		public bool new_season;
		public List<RankingRewards> ranking_rewards = new List<RankingRewards>();
		public AccumulatedScore accumulatedScore = new AccumulatedScore();
		public DateTime last_sucessful_login;
		public DateTime last_feed;
		public DateTime clanJoinDate;
		public DateTime clanQuestLastCheck;
		public DateTime clanQuestLastTaken;
		public ClanQuestProgress clanQuest;
		public ShopBundle starter_pack;
		public ShopBundle current_bundle;
		public Bundle shop_delivery;
		public ShopOffersList shopOffers = new ShopOffersList();
		public List<Token> tokens = new List<Token>();
		// One entry per kind of clan coin, in the order of Model.ClanShop.type_of_clan_coins.
		public List<ClanCoins> clanCoins = Model.ClanShop.type_of_clan_coins.Select(type => new ClanCoins { type = type }).ToList();
		public List<Gacha> gachas = new List<Gacha>();
		public int materials;
		public List<string> avatars = new List<string>();
		public string device_id = string.Empty;
		public GiftStatus gift_status = new GiftStatus();
		// One quest per quest slot.
		public List<PlayerQuest> quests = new List<PlayerQuest>();
		public bool has_purchased;
		public DateTime last_purchase;
		public GemsSubscription gems_subscription = new GemsSubscription();
		public PlayerGuaranteedBox guaranteed_box = new PlayerGuaranteedBox();
		public DateTime last_chat_check;
		public int numBattles;
		// One entry per battle of the content's campaign, in its order.
		public List<CampaignBattle> campaignBattles = new List<CampaignBattle>();
		public List<Unit> totem_units = new List<Unit>();
		public List<Unit> disabled_units = new List<Unit>();
		public DateTime last_free_gacha;
		// Which token of each row of the content's unlockOrder the player's heroes unlock in.
		public int unlock_preset;
		public List<Army> armies = new List<Army>();
		public List<Achievement> achievements = new List<Achievement>();
		public Sponsored sponsored = new Sponsored();
		// The ids of the tutorials completed.
		public List<string> tutorials = new List<string>();

		public PlayerProfileData Copy()
		{
			return CopyAs<PlayerProfileData>();
		}
	}
}
