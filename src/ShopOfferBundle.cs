using UnityEngine;

/// <summary>
/// One row of the shop offers: the offer's title.
/// </summary>
public class ShopOfferBundle : MonoBehaviour
{
	public UILabel title;

	public void Init(ShopOffer offer, ShopOfferConfirmation confirmation)
	{
		title.text = offer.title;
	}
}
