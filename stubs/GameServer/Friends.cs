// Stand-in for the game's server: friendships and gifts between friends. A friend request waits for
// the other player to accept it; a gift request is seen by the player's friends; a sent gift takes
// the tokens from the sender and waits for the receiver to claim it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServiceMessages;

namespace GameServer
{
	public partial class Server
	{
		// By player id: their friends, the players whose friend request waits for them, and the
		// players they blocked.
		readonly Dictionary<string, List<string>> friends = new Dictionary<string, List<string>>();
		readonly Dictionary<string, List<string>> requests = new Dictionary<string, List<string>>();
		readonly Dictionary<string, List<string>> blocked = new Dictionary<string, List<string>>();
		// By player id: the gifts sent to them and not claimed yet.
		readonly Dictionary<string, List<GiftReceivedItem>> gifts = new Dictionary<string, List<GiftReceivedItem>>();

		void RegisterFriends()
		{
			handlers["FriendsList"] = (client, m) => client.Send(FriendsListOf(client.Profile.pub.id));
			handlers["FriendsListProfiles"] = FriendsListProfiles;
			handlers["FriendsRequest"] = FriendsRequest;
			handlers["FriendsAcceptRequest"] = (client, m) => {
				bool requested = Of(requests, client.Profile.pub.id).Contains(m.GetString(0));
				if (requested) Link(client.Profile.pub.id, m.GetString(0), true);
				client.Send("FriendsAcceptRequestAnswer", requested);
			};
			handlers["FriendsDeclineRequest"] = (client, m) => client.Send("FriendsDeclineRequestAnswer", Of(requests, client.Profile.pub.id).Remove(m.GetString(0)));
			handlers["FriendsUnfriend"] = (client, m) => {
				Link(client.Profile.pub.id, m.GetString(0), false);
				client.Send("FriendsUnfriendAnswer", true);
			};
			handlers["FriendsBlock"] = FriendsBlock;
			handlers["GiftsStatus"] = (client, m) => Reply(client, "GiftsStatusAnswer", StatusOf(client.Profile.pub.id));
			handlers["GiftsUserStatus"] = (client, m) => {
				if (Of(friends, client.Profile.pub.id).Contains(m.GetString(0))) Reply(client, "GiftsUserStatusAnswer", StatusOf(m.GetString(0)));
			};
			handlers["GiftsFriendsStatus"] = (client, m) => Reply(client, "GiftsFriendsStatusAnswer",
				new GiftStatusList { giftStatus = Of(friends, client.Profile.pub.id).Select(StatusOf).ToList() });
			handlers["GiftsList"] = (client, m) => Reply(client, "GiftsListAnswer", new GiftReceivedList { gifts = Of(gifts, client.Profile.pub.id) });
			handlers["GiftsClaim"] = (client, m) => {
				foreach (GiftReceivedItem gift in Of(gifts, client.Profile.pub.id))
				{
					Model.Profile.Add(new Token { id = gift.token, quantity = gift.quantity }, client.Profile, "gift");
				}
				gifts.Remove(client.Profile.pub.id);
			};
			handlers["GiftsRequest"] = GiftsRequest;
			handlers["GiftsSend"] = GiftsSend;
		}

		static Message MessageOf(string type, MessageData data)
		{
			Message message = Message.Create(type);
			data.Serialize(message);
			return message;
		}

		static void Reply(Client client, string type, MessageData data)
		{
			client.Send(MessageOf(type, data));
		}

		/// <summary>
		/// Sends to each of the players that is online.
		/// </summary>
		void Push(IEnumerable<string> ids, Message message)
		{
			foreach (string id in ids)
			{
				Push(id, message);
			}
		}

		/// <summary>
		/// Sends to the player when online; a player whose connection is closing misses it.
		/// </summary>
		void Push(string id, Message message)
		{
			Client client;
			if (online.TryGetValue(id, out client))
			{
				try
				{
					client.Send(message);
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException)
				{
				}
			}
		}

		Message FriendsListOf(string id)
		{
			Func<string, FriendProfile> friend = other => new FriendProfile { id = other, is_online = online.ContainsKey(other) };
			var lists = new FriendsList {
				requests = Of(requests, id).Select(friend).ToList(),
				friends = Of(friends, id).Select(friend).ToList(),
				blocked = Of(blocked, id).Select(friend).ToList()
			};
			return MessageOf("FriendsListAnswer", lists);
		}

		/// <summary>
		/// Tells the player's online friends that the player came online or left (FriendsOnline).
		/// </summary>
		void FriendOnline(string id, bool isOnline)
		{
			Push(Of(friends, id), Message.Create("FriendsOnline", id, isOnline));
		}

		/// <summary>
		/// FriendsListProfiles(PublicIdList): the public profiles of the players named.
		/// </summary>
		void FriendsListProfiles(Client client, Message message)
		{
			var ids = new PublicIdList();
			ids.ParseFromMessage(message);
			Reply(client, "FriendsListProfiles", new PublicProfileList {
				profiles = ids.ids.Where(Players.ContainsKey).Select(id => Players[id].pub).ToList()
			});
		}

		/// <summary>
		/// FriendsRequest(user code): the request waits for the player with that code, who gets the
		/// new lists. FriendsRequestAnswer(ok, error).
		/// </summary>
		void FriendsRequest(Client client, Message message)
		{
			string me = client.Profile.pub.id;
			PlayerProfileData other = Players.Values.FirstOrDefault(p => p.pub.usercode == message.GetString(0));
			string error = other == null ? "No player has the user code " + message.GetString(0)
				: other == client.Profile ? "This is your own user code"
				: Of(friends, me).Contains(other.pub.id) ? "You are already friends"
				: Of(blocked, me).Contains(other.pub.id) || Of(blocked, other.pub.id).Contains(me) ? "This player is blocked"
				: string.Empty;
			if (error.Length == 0 && !Of(requests, other.pub.id).Contains(me))
			{
				Of(requests, other.pub.id).Add(me);
				Push(other.pub.id, FriendsListOf(other.pub.id));
			}
			client.Send("FriendsRequestAnswer", error.Length == 0, error);
		}

		/// <summary>
		/// Ends what lies between two players (friendship, requests either way), then makes them
		/// friends when asked; the other player gets the new lists.
		/// </summary>
		void Link(string id, string other, bool befriend)
		{
			Of(friends, id).Remove(other);
			Of(friends, other).Remove(id);
			Of(requests, id).Remove(other);
			Of(requests, other).Remove(id);
			if (befriend)
			{
				Of(friends, id).Add(other);
				Of(friends, other).Add(id);
			}
			Push(other, FriendsListOf(other));
		}

		/// <summary>
		/// FriendsBlock(id, block): blocking ends the friendship; unblocking makes the players friends
		/// again. The answer of both is FriendsBlock(ok, error).
		/// </summary>
		void FriendsBlock(Client client, Message message)
		{
			string me = client.Profile.pub.id, other = message.GetString(0);
			bool block = message.GetBoolean(1);
			bool ok = block ? Players.ContainsKey(other) && !Of(blocked, me).Contains(other) : Of(blocked, me).Remove(other);
			if (ok)
			{
				if (block) Of(blocked, me).Add(other);
				Link(me, other, !block);
			}
			client.Send("FriendsBlock", ok, ok ? string.Empty : block ? "This player can't be blocked" : "This player is not blocked");
		}

		/// <summary>
		/// The player's gift request, named by the player's id.
		/// </summary>
		GiftStatus StatusOf(string id)
		{
			GiftStatus status = Players[id].gift_status;
			status.user_id = id;
			return status;
		}

		/// <summary>
		/// GiftsRequest(hero): a new request for that hero's tokens, once the last one's cooldown has
		/// passed; the player's online friends are told (GiftsUserRequest). GiftsRequestAnswer(ok).
		/// </summary>
		void GiftsRequest(Client client, Message message)
		{
			string me = client.Profile.pub.id, token = message.GetString(0);
			DateTime now = DateTime.UtcNow;
			bool ok = Model.Gifts.CanRequestGift(Content, StatusOf(me), now)
				&& Model.Gifts.TokensAllowedToRequest(Content, client.Profile).Any(t => t.id == token);
			if (ok)
			{
				Model.Gifts.SetRequestGift(Content, client.Profile, null, token, now);
				Push(Of(friends, me), Message.Create("GiftsUserRequest", me));
			}
			client.Send("GiftsRequestAnswer", ok);
		}

		/// <summary>
		/// GiftsSend(friend id): sends the friend tokens of the hero they asked for, GIFT_SEND_AMOUNT at
		/// most, no more than the request still waits for nor than the sender has. The friend is told
		/// (GiftsReceived) and claims them later. GiftsSendAnswer(ok, friend id, amount).
		/// </summary>
		void GiftsSend(Client client, Message message)
		{
			string friendId = message.GetString(0);
			int amount = 0;
			if (Of(friends, client.Profile.pub.id).Contains(friendId))
			{
				GiftStatus status = StatusOf(friendId);
				Token owned = client.Profile.tokens.Find(t => t.id == status.gift_request);
				amount = Math.Min(Content.Globals.GetInt("GIFT_SEND_AMOUNT"),
					Math.Min(status.gift_request_total - status.gift_request_received, owned == null ? 0 : owned.quantity));
				if (amount > 0)
				{
					Model.Gifts.SendGift(client.Profile, Content, status.gift_request, amount);
					status.gift_request_received += amount;
					Of(gifts, friendId).Add(new GiftReceivedItem { profile = client.Profile.pub, token = status.gift_request, quantity = amount });
					Push(friendId, Message.Create("GiftsReceived"));
				}
			}
			client.Send("GiftsSendAnswer", amount > 0, friendId, Math.Max(amount, 0));
		}
	}
}
