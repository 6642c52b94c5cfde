// Stand-in for the game's server: the messages of the debug options panel (SROptions): the whole
// profile saved (ProfileSave), reset (ProfileReset) and flushed (ProfileFlush), the server's time
// (QuestsNow), boxes opened (GachaThrow) and the gift request's cooldown ended
// (GiftsSpeedupRequest).
using System;
using System.Linq;
using System.Reflection;
using Common;
using Lanes;
using ServiceMessages;

namespace GameServer
{
	public partial class Server
	{
		void RegisterDebug()
		{
			handlers["ProfileSave"] = ProfileSave;
			handlers["ProfileReset"] = ProfileReset;
			// The stand-in keeps its profiles in memory only: there is nothing to write them to.
			handlers["ProfileFlush"] = (client, m) => { };
			handlers["QuestsNow"] = (client, m) => client.Send("QuestsNow", StringDate.String(DateTime.UtcNow));
			handlers["GachaThrow"] = GachaThrow;
			handlers["GiftsSpeedupRequest"] = (client, m) =>
				client.Profile.gift_status.last_gift_request = DateTime.UtcNow.AddSeconds(-Content.Globals.GetInt("GIFT_REQUEST_TIME"));
		}

		/// <summary>
		/// ProfileSave(profile): the player's whole profile, as the device has it, replaces the
		/// server's. A profile of another id is another player's: a new one (a clone the debug panel
		/// makes, with its own device and user code) is kept, an existing one is refused. The clan
		/// the player is in stays the server's, as the clans hold their members. What the player
		/// bought stays as the server has it: the purchases, the delivery and the subscription's gems,
		/// and its end, which may come sooner but not later.
		/// </summary>
		void ProfileSave(Client client, Message message)
		{
			var saved = new PlayerProfileData();
			saved.ParseFromMessage(message);
			PlayerProfileData stored;
			if (!Players.TryGetValue(saved.pub.id, out stored))
			{
				stored = new PlayerProfileData();
				Players[saved.pub.id] = stored;
				devices[saved.device_id] = saved.pub.id;
				saved.pub.usercode = saved.pub.usercode.Length > 0 ? saved.pub.usercode : NewUserCode();
			}
			else if (stored != client.Profile)
			{
				Logger.LogError("Game server: " + client.Profile.pub.id + " may not save the profile of " + saved.pub.id);
				return;
			}
			saved.pub.clan = stored.pub.clan;
			saved.has_purchased = stored.has_purchased;
			saved.last_purchase = stored.last_purchase;
			saved.shop_delivery = stored.shop_delivery;
			saved.gems_subscription.gems = stored.gems_subscription.gems;
			if (saved.gems_subscription.expiration > stored.gems_subscription.expiration)
			{
				saved.gems_subscription.expiration = stored.gems_subscription.expiration;
			}
			CopyProfile(saved, stored);
		}

		/// <summary>
		/// ProfileReset: the player's profile is a new player's, but for who the player is: id,
		/// device, name, user code and clan.
		/// </summary>
		void ProfileReset(Client client, Message message)
		{
			PlayerProfileData profile = client.Profile;
			PlayerProfileData fresh = NewProfile(profile.device_id);
			fresh.pub.id = profile.pub.id;
			fresh.pub.username = profile.pub.username;
			fresh.pub.usercode = profile.pub.usercode;
			fresh.pub.clan = profile.pub.clan;
			CopyProfile(fresh, profile);
		}

		/// <summary>
		/// Every field of the profile from one to the other, so that who holds the other sees it.
		/// </summary>
		static void CopyProfile(PlayerProfileData from, PlayerProfileData to)
		{
			foreach (FieldInfo field in typeof(PlayerProfileData).GetFields())
			{
				field.SetValue(to, field.GetValue(from));
			}
		}

		/// <summary>
		/// GachaThrow(count): the player's first count boxes are opened, by the content's rules of each
		/// box (Box.slots), and their rewards granted; each box's reward is answered (GachaThrow, a
		/// Bundle), then the profile.
		/// </summary>
		void GachaThrow(Client client, Message message)
		{
			PlayerProfileData profile = client.Profile;
			int count = Math.Min(message.GetInt(0), profile.gachas.Count);
			for (int i = 0; i < count; i++)
			{
				ServiceMessages.Gacha gacha = profile.gachas[0];
				profile.gachas.RemoveAt(0);
				Bundle reward = OpenBox(gacha, profile);
				Model.Profile.Reward(reward, profile, Content, "gacha_" + gacha.type);
				Reply(client, "GachaThrow", reward);
			}
			SendProfile(client);
		}

		/// <summary>
		/// Each slot of the box gives, each by its odds (gems_p, tokens_p, materials_p), gems,
		/// materials and hero tokens, each value give or take its radius (gems_r...). The tokens are
		/// of the hero of the box's guaranteed box, else of one of the player's heroes of the rarity
		/// drawn by the slot's token odds (commonTok_p, rareTok_p, epicTok_p), when the player has one.
		/// </summary>
		Bundle OpenBox(ServiceMessages.Gacha gacha, PlayerProfileData profile)
		{
			var reward = new Bundle { id = gacha.type };
			Box box;
			if (!Content.boxes.TryGetValue(gacha.type, out box))
			{
				Logger.LogError("Game server: no box " + gacha.type);
				return reward;
			}
			foreach (Box.Slot slot in box.slots)
			{
				if (random.NextDouble() < slot.gems_p) reward.gems += Roll(slot.gems, slot.gems_r);
				if (random.NextDouble() < slot.materials_p) reward.materials += Roll(slot.materials, slot.materials_r);
				double pick = random.NextDouble() * (slot.commonTok_p + slot.rareTok_p + slot.epicTok_p);
				Rarity rarity = pick < slot.commonTok_p ? Rarity.Normal : pick < slot.commonTok_p + slot.rareTok_p ? Rarity.Rare : Rarity.Epic;
				var heroes = profile.units.Where(u => u.level > 0 && Content.unitsData.ContainsKey(u.name) && Content.unitsData[u.name].rarity == rarity).ToList();
				string hero = gacha.guaranteed_id > 0 ? Content.guaranteedBoxes[gacha.guaranteed_id.ToString()].token
					: heroes.Count > 0 ? heroes[random.Next(heroes.Count)].name : null;
				if (hero != null && random.NextDouble() < slot.tokens_p)
				{
					reward.tokens.Add(new ServiceMessages.Token { id = hero, quantity = Roll(slot.tokens, slot.tokens_r) });
				}
			}
			return reward;
		}

		int Roll(int value, int radius)
		{
			return value + random.Next(-radius, radius + 1);
		}
	}
}
