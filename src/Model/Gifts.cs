using System;
using System.Collections.Generic;
using System.Linq;
using Lanes;
using ServiceMessages;

namespace Model
{
	/// <summary>
	/// Gifts between friends: a player asks for tokens of one of their heroes, their friends send
	/// some of their own. The content's globals give the cooldown between two requests
	/// (GIFT_REQUEST_TIME, seconds), how many tokens a request asks for by the hero's rarity
	/// (GIFT_REQUEST_TOTAL_&lt;RARITY&gt;; a rarity without one can't be asked for) and how many a
	/// friend sends at most (GIFT_SEND_AMOUNT).
	/// </summary>
	public static class Gifts
	{
		/// <summary>
		/// A new request may be made when there is none, or once the cooldown of the last one has
		/// passed; not while the status is unknown (null).
		/// </summary>
		public static bool CanRequestGift(MetaContentParser content, GiftStatus status, DateTime now)
		{
			return status != null && (string.IsNullOrEmpty(status.gift_request)
				|| now >= status.last_gift_request.AddSeconds(content.Globals.GetInt("GIFT_REQUEST_TIME")));
		}

		/// <summary>
		/// Starts a request for the tokens of that hero, in the profile and in the status (when given).
		/// </summary>
		public static void SetRequestGift(MetaContentParser content, PlayerProfileData profile, GiftStatus status, string tokenId, DateTime now)
		{
			int total = TokensAllowedToRequest(content, profile).First(t => t.id == tokenId).quantity;
			foreach (GiftStatus request in new[] { profile.gift_status, status })
			{
				if (request != null)
				{
					request.gift_request = tokenId;
					request.last_gift_request = now;
					request.gift_request_received = 0;
					request.gift_request_total = total;
				}
			}
		}

		/// <summary>
		/// The sender gives away the tokens sent.
		/// </summary>
		public static void SendGift(PlayerProfileData profile, MetaContentParser content, string tokenId, int amount)
		{
			Profile.Add(new ServiceMessages.Token { id = tokenId, quantity = -amount }, profile, "gift_sent");
		}

		/// <summary>
		/// The tokens the player may ask for: those of each unlocked hero whose rarity can be asked
		/// for, with the quantity a request asks for.
		/// </summary>
		public static IEnumerable<ServiceMessages.Token> TokensAllowedToRequest(MetaContentParser content, PlayerProfileData profile)
		{
			return from unit in profile.units
				where unit.level > 0 && content.unitsData.ContainsKey(unit.name)
				let quantity = content.Globals.GetInt("GIFT_REQUEST_TOTAL_" + content.unitsData[unit.name].rarity.ToString().ToUpper(), 0)
				where quantity > 0
				select new ServiceMessages.Token { id = unit.name, quantity = quantity };
		}
	}
}
