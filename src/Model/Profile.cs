using System;
using System.Linq;
using Lanes;
using ServiceMessages;

namespace Model
{
	/// <summary>
	/// Changes to the player's profile. The methods are extension methods, so they are called both
	/// as Profile.X(profile, ...) and as profile.X(...). A reason is the analytics tag of the change.
	/// </summary>
	public static class Profile
	{
		public static void SubstractGems(this PlayerProfileData profile, int amount, string reason)
		{
			profile.gems -= amount;
		}

		// A player's score (trophies) is their Elo rating as a whole number; the callers' flag (true only on the versus screen) changes nothing visible, so it is not read.
		public static int getPlayerScore(this PublicProfile profile, MetaContentParser content, bool versus = false)
		{
			return (int)Math.Round(profile.elo);
		}

		/// <summary>
		/// The player's level: the highest level of the content's xp table whose xp the player has.
		/// </summary>
		public static int GetLevel(PlayerProfileData profile, MetaContentParser content)
		{
			return content.xp.Where(level => profile.pub.xp >= level.Value.xp).Select(level => int.Parse(level.Key)).DefaultIfEmpty(1).Max();
		}

		/// <summary>
		/// Grants every part of the bundle: gems, hero tokens, clan coins, unlocked heroes, boxes,
		/// materials, xp and avatars. The bundle's bundleUnlocks only mark that it unlocks the hero
		/// of an offer (Model.ShopOffers turns them into heroUnlocks), so they grant nothing.
		/// </summary>
		public static void Reward(Bundle reward, PlayerProfileData profile, MetaContentParser content, string reason)
		{
			profile.gems += reward.gems;
			foreach (ServiceMessages.Token token in reward.tokens)
			{
				Add(token, profile, reason);
			}
			foreach (ClanCoins coins in reward.clanCoins)
			{
				Add(coins, profile, reason);
			}
			foreach (string hero in reward.heroUnlocks)
			{
				Unit.UnlockUnit(hero, profile, content);
			}
			foreach (string box in reward.gachas)
			{
				profile.gachas.Add(new ServiceMessages.Gacha { type = box });
			}
			profile.materials += reward.materials;
			profile.pub.xp += reward.xp;
			foreach (string avatar in reward.avatars)
			{
				if (!profile.avatars.Contains(avatar))
				{
					profile.avatars.Add(avatar);
				}
			}
		}

		/// <summary>
		/// Adds the tokens to the player's tokens of that hero.
		/// </summary>
		public static void Add(ServiceMessages.Token token, PlayerProfileData profile, string reason)
		{
			ServiceMessages.Token owned = profile.tokens.Find(t => t.id == token.id);
			if (owned == null)
			{
				profile.tokens.Add(new ServiceMessages.Token { id = token.id, quantity = token.quantity });
			}
			else
			{
				owned.quantity += token.quantity;
			}
		}

		/// <summary>
		/// Adds the coins to the player's coins of that kind.
		/// </summary>
		public static void Add(ClanCoins coins, PlayerProfileData profile, string reason)
		{
			ClanCoins owned = profile.clanCoins.Find(c => c.type == coins.type);
			if (owned == null)
			{
				profile.clanCoins.Add(new ClanCoins { type = coins.type, value = coins.value });
			}
			else
			{
				owned.value += coins.value;
			}
		}
	}
}
