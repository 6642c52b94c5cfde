/*
 * Shows the purchase popup for the waiting, success and failure broadcasts that IAPManager sends,
 * but only while enabled and only when USE_SHOP_DELIVERY_PANEL is 0. With any other value it
 * ignores them. On success it picks one content view for the SKU: a bundle, a bundle with a hero,
 * a gem subscription or plain gems. It then reports the delivery to the server and the local
 * profile. Hiding the popup after a subscription purchase broadcasts the renew message and selects
 * the war lobby button.
 */
using ServiceMessages;
using Lanes;
using UnityEngine;

public class IAPpopups : MonoBehaviour
{
    public enum states
    {
        WAITING,
        SUCCESS,
        FAIL
    }


    public GameObject popup;
    public GameObject waiting;
    public GameObject succed;
    public GameObject fail;
    public UILabel label_error;
    public UILabel value_gems;
    public UILabel description;
    public ShopBundleGroup bundleItems;
    public ShopBundleGroup bundleItemsHero;
    public GameObject gems_subscription;
    public GameObject clanReward;
    public ClanBanner clanBanner;

    /// <summary>
    /// The last SKU shown as a success. It is kept after the popup closes and read by HidePopUp,
    /// and offer successes leave it unchanged.
    /// </summary>
    private string sku;

    void OnEnable()
    {
        // Listeners exist only while this object is enabled, so broadcasts sent while it is
        // inactive are missed.
        Messenger<IAPpopups.states, string, string>.AddListener(MessengerEventsEnum.SHOW_IAP_POPUP, ShowPopUp);
        Messenger.AddListener(MessengerEventsEnum.HIDE_IAP_POPUP, HidePopUp);
    }

    void OnDisable()
    {
        Messenger<IAPpopups.states, string, string>.RemoveListener(MessengerEventsEnum.SHOW_IAP_POPUP, ShowPopUp);
        Messenger.RemoveListener(MessengerEventsEnum.HIDE_IAP_POPUP, HidePopUp);
    }

    public void ShowPopUp(IAPpopups.states state, string productId, string error)
    {
        if (Content.Globals.GetInt("USE_SHOP_DELIVERY_PANEL", 1) != 0)
        {
            return;
        }


        // Every section is hidden first so that a view left over from an earlier state does not
        // stay on screen. The state then enables exactly one of waiting, success and failure.
        this.popup.SetActive(true);
        clanReward.SetActive(false);
        this.bundleItems.root.SetActive(false);
        this.bundleItemsHero.root.SetActive(false);
        this.gems_subscription.SetActive(false);
        this.waiting.SetActive(state == IAPpopups.states.WAITING);
        this.succed.SetActive(state == IAPpopups.states.SUCCESS);
        this.fail.SetActive(state == IAPpopups.states.FAIL);
        if (state == states.FAIL)
        {
            this.label_error.text = error;
        }

        if (state == states.SUCCESS)
        {
            // Offer ids are not SKUs, so offers get only the generic success view without any
            // contents.
            if (!productId.StartsWith("offer_"))
            {
                this.sku = productId;

                ShopBundle bundleData;
                bool isBundle = Model.Shop.IsBundlePurchase(PlayerProfile.Instance.data, sku, out bundleData);

                if (isBundle)
                {
                    // A bundle replaces the generic success view with its own, using the hero
                    // variant when the bundle unlocks a hero.
                    this.succed.SetActive(false);

                    if (string.IsNullOrEmpty(bundleData.unlock_hero))
                    {
                        this.bundleItems.root.SetActive(true);
                        ShopBundleData.LoadBundleGroup(this.bundleItems, bundleData.bundle_id);
                    }
                    else
                    {
                        this.bundleItemsHero.root.SetActive(true);
                        ShopBundleData.LoadBundleGroup(this.bundleItemsHero, bundleData.bundle_id);
                        ShopBundleData.LoadBundleHero(this.bundleItemsHero, bundleData.unlock_hero, bundleData.tokens);
                    }
                }
                else if (Model.GemsSubscribe.isSubscriptionProductID(sku, Content.Parser))
                {
                    this.succed.SetActive(false);
                    this.gems_subscription.SetActive(true);
                    clanReward.SetActive(false);
                }
                else
                {
                    this.succed.SetActive(true);
                    // The gem count comes from the bundle named by the SKU's items.
                    int gems = Content.Parser.bundles[Content.Parser.skus[sku].items].gems;
                    value_gems.text = gems.ToString();
                    description.text = InGame.Utils.LocUtils.Localize("TID_PURCHASE_SUCCES");
                    // The clan reward is shown only when the player belongs to a clan.
                    if (ClanManager.Instance.clan != null)
                    {
                        this.clanReward.SetActive(true);
                        this.clanBanner.init(ClanManager.Instance.clan.info.banner);
                    }
                }
            }
            
            // Every success, offers included, is reported as delivered both to the server and to
            // the local profile.
            ClientSession.instance.Send("ShopDelivered");

            Model.Shop.ShopDelivered(PlayerProfile.Instance.data);
        }
    }

    public void HidePopUp()
    {
        popup.SetActive(false);
        // Subscription purchases lead on to the renew flow. When sku is set, it must be a key in
        // the SKU table here.
        if(!string.IsNullOrEmpty(sku) && Content.Parser.skus[sku].sku_type == SKU.Type.subscription)
        {
            Messenger.Broadcast(MessengerEventsEnum.GEMS_SUBSCRIPTION_RENEW);
            PanelHeaderManager.instance.SetButtonSelected("Button War Lobby");
        }
    }
}
