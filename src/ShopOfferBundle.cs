using UnityEngine;

/// <summary>
/// One row of the shop offers: the offer's title; a click opens the confirmation with the offer.
/// </summary>
public class ShopOfferBundle : MonoBehaviour
{
	public UILabel title;

	ShopOffer offer;
	ShopOfferConfirmation confirmation;

	public void Init(ShopOffer offer, ShopOfferConfirmation confirmation)
	{
		this.offer = offer;
		this.confirmation = confirmation;
		title.text = offer.title;
	}

	void OnClick()
	{
		confirmation.Show(offer);
	}
}
