/*
 * Builds one row under the grid for each valid, unbought offer when the shop panel is enabled, and
 * destroys those rows when the panel is disabled. The offer list comes from the
 * ShopOffersDownloader instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopOffersManager : MonoBehaviour
{
    public UIGrid grid;
    public GameObject shop_offer_prefab;
    public ShopOfferConfirmation confirmationPopup;

    private List<GameObject> offers;

    void OnEnable()
    {
        if(ShopOffersDownloader.Instance.offersAvailable) {
            ShowOffers();
        }
    }

    void OnDisable()
    {
        // The offers list is null until ShowOffers first runs, so disabling the panel before any
        // offers are shown destroys nothing.
        int size = offers != null ? offers.Count : 0;
        if(size != 0) {
            for(int i = 0; i < size; i++) {
                Destroy(offers[i]);
            }
        }
    }

    private void ShowOffers() {
        offers = new List<GameObject>();
        var allOffers = ShopOffersDownloader.Instance.validOffers;
        foreach (var offer in allOffers)
        {
            if (Model.ShopOffers.IsBought(PlayerProfile.Instance.data, offer.offer_id))
                continue;

            GameObject row = NGUITools.AddChild(grid.gameObject, shop_offer_prefab);
            offers.Add(row);
            row.GetComponent<ShopOfferBundle>().Init(offer, confirmationPopup);
        }
        grid.repositionNow = true;
    }
}
