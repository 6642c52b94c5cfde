using Lanes;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The popup that confirms buying a shop offer: its title and price. An offer with a store price
/// (the content's price_sku) is bought from the store (IAPManager); one without is bought with
/// gems (price_gems): the server buys it (BUY_BY_GEMS) and answers the profile.
/// </summary>
public class ShopOfferConfirmation : MonoBehaviour
{
	public UILabel title;
	public UILabel price;

	ShopOffer offer;
	string sku;

	public void Show(ShopOffer offer)
	{
		this.offer = offer;
		sku = Model.ShopOffers.GetSku(Content.Parser, offer.product_id);
		title.text = offer.title;
		if (string.IsNullOrEmpty(sku))
		{
			price.text = Content.Parser.shopOffers[offer.product_id].price_gems.ToString();
		}
		else
		{
			ProductMetadata data = IAPManager.instance.productCollection.WithID(sku).metadata;
			price.text = data.localizedPriceString + " " + data.isoCurrencyCode;
		}
		gameObject.SetActive(true);
	}

	public void Buy()
	{
		if (string.IsNullOrEmpty(sku))
		{
			ClientSession.instance.Send(Model.ShopOffers.BUY_BY_GEMS, offer.offer_id);
		}
		else
		{
			IAPManager.instance.OnPurchaseClicked(offer.offer_id);
		}
		gameObject.SetActive(false);
	}
}
