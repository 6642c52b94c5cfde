// Stand-in for the game's server: the shop. Receipt validation (a billing service, not rebuilt)
// answers invalid unless a test's own call sets ReceiptsValid. BuyByGems(offer id) buys an offer
// with gems (Model.ShopOffers.BuyByGems) and answers the profile.
using System;
using System.Linq;
using Lanes;
using ServiceMessages;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// Whether receipts are valid: false unless a test's own call sets it.
		/// </summary>
		public volatile bool ReceiptsValid;

		void RegisterShop()
		{
			handlers[Model.Shop.VALIDATE_RECEIPT] = ValidateReceipt;
			handlers[Model.Shop.SHOP_DELIVERED] = (client, m) => Model.Shop.ShopDelivered(client.Profile);
			handlers["GetDelivery"] = (client, m) => Model.GemsSubscribe.Collect(client.Profile, Content, DateTime.UtcNow);
			handlers["GachaGuaranteed"] = GachaGuaranteed;
			handlers[Model.ShopOffers.BUY_BY_GEMS] = (client, m) => {
				Model.ShopOffers.BuyByGems(client.Profile, Content, m.GetString(0));
				SendProfile(client);
			};
		}

		/// <summary>
		/// ShopValidateReceipt(product id: an SKU or an offer id, receipt, amount, currency): on a valid
		/// receipt the product's delivery (Model.Shop.CreateShopDelivery) is granted and kept as the
		/// profile's shop_delivery; a subscription starts, an offer is bought, a bundle closes. The
		/// answer is ShopValidateReceipt(valid).
		/// </summary>
		void ValidateReceipt(Client client, Message message)
		{
			PlayerProfileData profile = client.Profile;
			string productID = message.GetString(0);
			bool valid = ReceiptsValid;
			if (valid)
			{
				Model.Shop.CreateShopDelivery(profile, Content, productID);
				Model.Profile.Reward(profile.shop_delivery, profile, Content, "Buy_ProductID_" + productID);
				ShopBundle bundle;
				if (productID.StartsWith("offer_"))
				{
					Model.ShopOffers.OfferBought(profile, productID);
				}
				else if (Model.Shop.IsBundlePurchase(profile, productID, out bundle))
				{
					bundle.is_available = false;
				}
				else if (Model.GemsSubscribe.isSubscriptionProductID(productID, Content))
				{
					Model.GemsSubscribe.Subscribe(profile, Content, productID);
				}
				profile.has_purchased = true;
				profile.last_purchase = DateTime.UtcNow;
			}
			client.Send(Model.Shop.VALIDATE_RECEIPT, valid);
		}

		/// <summary>
		/// GachaGuaranteed: when the player has no guaranteed box, or its time (the timer, in seconds,
		/// of the shop's guaranteed item) is over, the next active box of the content is given from now.
		/// </summary>
		void GachaGuaranteed(Client client, Message message)
		{
			PlayerGuaranteedBox box = client.Profile.guaranteed_box;
			ShopItem item = Content.shop.Values.First(i => i.type == ShopItem.Type.guaranteed);
			if (box.id == 0 || box.started.AddSeconds(item.timer) < DateTime.UtcNow)
			{
				var active = Content.guaranteedBoxes.Values.Where(b => b.isActive).OrderBy(b => b.id).ToList();
				box.id = active.Where(b => b.id > box.id).DefaultIfEmpty(active.First()).First().id;
				box.started = DateTime.UtcNow;
			}
		}
	}
}
