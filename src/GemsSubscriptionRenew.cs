/*
 * Fills the renewal panel with the daily gem count, the subscription length in days (30 if unset)
 * and the store price of the renewal SKU. When the player buys, it starts the purchase of that
 * SKU.
 */
using UnityEngine;
using Lanes;
using UI;
using Holders;
using UnityEngine.Purchasing;

public class GemsSubscriptionRenew : MonoBehaviour
{
    public UILabel cost;
    public UILabel amount_daily;
    public UILabel amount_days;

    string _sku;

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        int gems = Model.GemsSubscribe.GetGems(PlayerProfile.Instance.data, Content.Parser, CurrentServerTime.Instance.now(), true);
        amount_daily.text = gems.ToString();

        amount_days.text = Content.Parser.Globals.GetInt("GEMS_SUBSCRIPTION_EXPIRATION", 30).ToString();

        _sku = Model.GemsSubscribe.GetSku(PlayerProfile.Instance.data, Content.Parser, CurrentServerTime.Instance.now(), true);

        // This reads IAPManager's product collection, so the store must have finished initializing
        // before this panel is enabled.
        ProductMetadata data = IAPManager.instance.productCollection.WithID(_sku).metadata;
        cost.text = data.localizedPriceString + " " + data.isoCurrencyCode;
        IAPManager.instance.trackShopEnter("suscription_renewal");
    }

    public void OnBuy()
    {
        IAPManager.instance.OnPurchaseClicked(_sku);
        // The panel hides immediately; whether a purchase actually starts is decided inside
        // OnPurchaseClicked.
        this.gameObject.SetActive(false);
    }

}
