/*
 * Runs in-app purchases through Unity IAP as a singleton that survives scene loads. Once content
 * has downloaded, it registers every configured SKU as a consumable for Google Play and the App
 * Store. A click records the product, SKU and bundle, and the store then calls ProcessPurchase
 * with a receipt, which is sent to the game server. The server's reply confirms the pending store
 * transaction and completes delivery, either by requesting a fresh profile or by rewarding
 * locally. Shared fields carry a single purchase through these steps and are cleared on failure or
 * completion. A session restart re-sends any receipt still waiting for validation.
 */
using System.Collections;
using System.Collections.Generic;
using Lanes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using ServiceMessages;
using System;

public class IAPManager : MonoBehaviour, IStoreListener
{
#pragma warning disable 0414
    private const bool debugMode = false;
#pragma warning restore 0414

    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject in Awake.
    /// </summary>
    public static IAPManager instance { get; private set; }
    private IStoreController controller;
    private IExtensionProvider extensionProvider;
    /// <summary>
    /// Ensures RestorePurchases runs at most once while this instance exists.
    /// </summary>
    private bool purchaseRestored = false;

    /// <summary>
    /// A non-empty receipt means it was received but not yet validated; OnSessionRestart uses this
    /// to send it again.
    /// </summary>
    private string receipt = string.Empty;
    private string transactionID = string.Empty;
    /// <summary>
    /// Holds the store product id of the purchase underway. It is also the key used to confirm the
    /// pending transaction when the validation reply arrives.
    /// </summary>
    private string current_sku = string.Empty;
    private string current_bundle = string.Empty;

    /// <summary>
    /// The id the player clicked, either an offer id starting with "offer_" or a SKU. It is sent
    /// for validation and read by the tracking code and by the popups.
    /// </summary>
    private string productID = string.Empty;
    private string offer_id = string.Empty;

    /// <summary>
    /// The price and ISO currency code from the purchased product's metadata, used for validation
    /// and for revenue tracking.
    /// </summary>
    private float amount;
    private string currency;

    public bool IsInitialized
    {
        get { return controller != null && extensionProvider != null; }
    }

    public ProductCollection productCollection
    {
        // controller stays null until OnInitialized runs, so reading this property earlier throws.
        get { return controller.products; }
    }

    public static bool PurchaseInProgress
    {
        get
        {
            // A purchase counts as in progress from the click that sets current_sku until a
            // failure or completion clears it.
            return instance != null && !string.IsNullOrEmpty(instance.current_sku);
        }
    }

    void Awake()
    {
        if (instance != null)
            Destroy(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    IEnumerator Start()
    {
        // Products are built from Content.SKUs, so initialization waits until all content
        // downloads are complete.
        while (!Downloader.AllDownloaded)
        {
            yield return null;
        }

        InitializePurchases();
        ClientSession.instance.OnSessionRestart += OnSessionRestart;
        Messenger.AddListener(MessengerEventsEnum.SESSION_REFRESH, OnSessionRefresh);
    }

    void OnSessionRefresh()
    {
        // Subscribes again on every refresh, dropping the earlier subscription first so that a
        // restart runs OnSessionRestart once.
        ClientSession.instance.OnSessionRestart -= OnSessionRestart;
        ClientSession.instance.OnSessionRestart += OnSessionRestart;
        OnSessionRestart();
    }

    void OnSessionRestart()
    {
        if (ClientSession.IsConnected && !string.IsNullOrEmpty(this.receipt))
            ValidateReceipt();
    }

    private void InitializePurchases()
    {
        if (IsInitialized) { return; }

        // Each SKU key becomes one consumable product mapped to its Google Play and App Store ids.
        // Initialization reports back through OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var item in Content.SKUs)
        {
            builder.AddProduct(item.Key, ProductType.Consumable, new IDs
            {
                { item.Value.google_sku_id, GooglePlay.Name },
				{ item.Value.ios_sku_id, AppleAppStore.Name }
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP: OnInitialized");
        // Both references are kept because IsInitialized needs both, and the product collection
        // and purchase start need the controller.
        this.controller = controller;
        extensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Failure is only logged, so the controller stays null and later clicks do nothing.
        Debug.Log("ERROR: IAP: OnInitializeFailed");
    }

    private void BrowseProductMetadata()
    {
        Debug.Log("IAP: BrowseProductMetadata");
        foreach (var item in controller.products.all)
        {
            Debug.Log(item.metadata.localizedTitle);
            Debug.Log(item.metadata.localizedDescription);
            Debug.Log(item.metadata.localizedPriceString);
        }
    }

    public void RestorePurchases()
    {
        if (controller == null)
        {
            Debug.LogError("IAPManager.RestorePurchases : not initialized");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Restores run on iOS only, once per instance, and never while the tutorial is
            // running. Restored transactions come back through ProcessPurchase.
            if (purchaseRestored || Tutorial.Running) { return; }

            Debug.Log("RestorePurchases started...");
            purchaseRestored = true;

            var apple = extensionProvider.GetExtension<IAppleExtensions>();			
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
		    });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnPurchaseClicked(string productID, string bundle_items = "")
    {
        // Purchases are only started when the global flag is 1 and the store is initialised;
        // otherwise the click does nothing.
        if (Content.Globals.GetInt("IAP_GOOGLE_ON") == 1 && controller != null)
        {

            this.productID = productID;

            // For an offer, the SKU comes from the product the player's offer currently maps to.
            // For anything else, the clicked id is itself the SKU.
            offer_id = productID.StartsWith("offer_") ? productID : string.Empty;
            current_sku = productID.StartsWith("offer_") ? Model.ShopOffers.GetSku(Content.Parser, Model.ShopOffers.GetProductID(PlayerProfile.Instance.data, offer_id)) : productID;

            // Without a SKU nothing is bought, though productID and offer_id keep the values just
            // set.
            if (string.IsNullOrEmpty(current_sku)) return;

            current_bundle = bundle_items;
            // A bundle passed by the caller takes priority. Otherwise an offer uses its mapped
            // offer's bundle id, and a plain SKU uses its items bundle.
            if (string.IsNullOrEmpty(current_bundle))
                current_bundle = productID.StartsWith("offer_") ? Content.Parser.shopOffers[Model.ShopOffers.GetProductID(PlayerProfile.Instance.data, offer_id)].bundle.id : Content.Parser.skus[current_sku].items;

            // Both the popup and the delivery panel switch to waiting before the store's purchase
            // flow begins.
            Messenger<IAPpopups.states, string, string>.Broadcast(MessengerEventsEnum.SHOW_IAP_POPUP, IAPpopups.states.WAITING, productID, string.Empty);
            Messenger<ShopDelivery.ShopState>.Broadcast(MessengerEventsEnum.SHOW_SHOP_DELIVERY, ShopDelivery.ShopState.WAITING);

            controller.InitiatePurchase(current_sku);

            trackShopClick(current_sku);
        }
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason reason)
    {
        // A user cancel only hides the popup; any other reason shows the failure state with the
        // reason text.
        if (reason != PurchaseFailureReason.UserCancelled)
        {
            Messenger<IAPpopups.states, string, string>.Broadcast(MessengerEventsEnum.SHOW_IAP_POPUP, IAPpopups.states.FAIL, productID, reason.ToString());
            Messenger<ShopDelivery.ShopState>.Broadcast(MessengerEventsEnum.SHOW_SHOP_DELIVERY, ShopDelivery.ShopState.FAIL);
            Debug.Log("ERROR: IAP Purchase Failed: " + reason);
        }
        else
        {
            Messenger.Broadcast(MessengerEventsEnum.HIDE_IAP_POPUP);
        }

        // All purchase state is cleared, which ends PurchaseInProgress.
        receipt = string.Empty;
        current_sku = string.Empty;
        transactionID = string.Empty;
        current_bundle = string.Empty;
        productID = string.Empty;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        Debug.Log("IAP: PurchaseProcessingResult: " + id);

        // Without a receipt nothing is recorded or validated, but the product is still returned as
        // pending.
        if (args.purchasedProduct.hasReceipt)
        {
            receipt = args.purchasedProduct.receipt;
            transactionID = args.purchasedProduct.transactionID;
            amount = (float)args.purchasedProduct.metadata.localizedPrice;
            currency = args.purchasedProduct.metadata.isoCurrencyCode;

            // A purchase that no click started (pending at start, or restored) is validated and
            // delivered as its own SKU.
            if (current_sku != id)
            {
                productID = id;
                current_bundle = Content.Parser.skus[id].items;
            }
            current_sku = id;
            Debug.Log("IAP: id: " + id);
            Debug.Log("IAP: receipt received");
            Debug.Log("IAP: transactionID: " + transactionID);

            ValidateReceipt();
        }
        else
        {
            Debug.Log("Receipt not found");
        }

        // Returning Pending keeps the store transaction open until ConfirmPendingPurchase runs in
        // OnValidateReceipt. Until then, Unity IAP hands the purchase to ProcessPurchase again on
        // a later initialization.
        return PurchaseProcessingResult.Pending;
    }

    private void ValidateReceipt()
    {
        // The receipt is sent with the product id the player clicked, which for offers is the
        // offer id rather than the store SKU (the SKU for a purchase that no click started).
        var m = Message.Create("ShopValidateReceipt", productID, receipt, amount.ToString(), currency);
        ClientSession.instance.Send(m);

        // The handler is added once, however often the receipt is sent, and removed when a
        // validation reply arrives.
        ClientSession.instance.OnMessage -= OnValidateReceipt;
        ClientSession.instance.OnMessage += OnValidateReceipt;
    }

    private void OnValidateReceipt(Message m)
    {
        if (m.Type == "ShopValidateReceipt")
        {
            bool valid = m.GetBoolean(0);
            // current_sku must still hold the purchased SKU at this point; it is cleared only
            // afterwards, inside CompletePurchase.
            Product confirm = productCollection.WithID(current_sku);
            // The transaction is confirmed whether or not the server reported the receipt as
            // valid.
            controller.ConfirmPendingPurchase(confirm);
            CompletePurchase(valid, false);

            ClientSession.instance.OnMessage -= OnValidateReceipt;
        }
    }

    private void CompletePurchase(bool valid, bool bForceAddGems)
    {
        // When USE_SHOP_DELIVERY_PANEL is at its default of 1, the client only requests the
        // updated profile and tracks the purchase. When it is 0, rewards are applied locally and
        // IAPpopups, which acts only when that flag is 0, shows the success view.
        if (valid)
        {
            if (Content.Globals.GetInt("USE_SHOP_DELIVERY_PANEL", 1) == 1)
            {
                ClientSession.instance.Send("ProfileRequest");
                TrackingBundle();
            }
            else
            {
                AddItemsToProfile();
                Messenger<IAPpopups.states, string, string>.Broadcast(MessengerEventsEnum.SHOW_IAP_POPUP, IAPpopups.states.SUCCESS, productID, string.Empty);
            }

            // Bundle lookup and reward tracking run in both delivery modes.
            Bundle bundle = Content.Bundles[current_bundle];
						TrackingClient.trackReward(bundle, "purchase", current_bundle);

            trackShopBuy(current_sku, current_bundle);
        }
        else
        {
            Messenger<IAPpopups.states, string, string>.Broadcast(MessengerEventsEnum.SHOW_IAP_POPUP, IAPpopups.states.FAIL, productID, "Receipt validation failed");
            Messenger<ShopDelivery.ShopState>.Broadcast(MessengerEventsEnum.SHOW_SHOP_DELIVERY, ShopDelivery.ShopState.FAIL);
        }

        // current_bundle and productID are left set here and are overwritten by the next click or
        // by a purchase that no click started.
        receipt = string.Empty;
        current_sku = string.Empty;
        transactionID = string.Empty;
    }

    private void AddItemsToProfile()
    {
        PlayerProfile profile = PlayerProfile.Instance;
        // The bundle is rewarded first, then any subscription and bundle hero unlock tied to the
        // same SKU are applied.
        Model.Profile.Reward(Content.Bundles[current_bundle], profile.data, Content.Parser, String.Empty);
        Messenger.Broadcast(MessengerEventsEnum.GEMS_PURCHASED);
        if (Model.GemsSubscribe.isSubscriptionProductID(current_sku, Content.Parser))
        {
            Model.GemsSubscribe.Subscribe(profile.data, Content.Parser, current_sku);
        }
        AddBundleUnlockedUnits();

        // A running total of localized prices is kept in PlayerPrefs and summed as plain numbers
        // whatever the currency. Purchases at 4.99 and 9.99 leave it at 14.98.
        float total_purchases = PlayerPrefs.HasKey("total_purchases") ? PlayerPrefs.GetFloat("total_purchases") : 0;
        total_purchases += (float)productCollection.WithID(current_sku).metadata.localizedPrice;
        PlayerPrefs.SetFloat("total_purchases", total_purchases);

        profile.data.has_purchased = true;
        profile.data.last_purchase = CurrentServerTime.Instance.now();
    }

    private void ForceAddItemsToProfile()
    {

    }

    private void TrackingBundle()
    {
        // This adds to the same running total as AddItemsToProfile; CompletePurchase runs only one
        // of the two for any given purchase.
        float total_purchases = PlayerPrefs.HasKey("total_purchases") ? PlayerPrefs.GetFloat("total_purchases") : 0;
        total_purchases += (float)productCollection.WithID(current_sku).metadata.localizedPrice;
        PlayerPrefs.SetFloat("total_purchases", total_purchases);

        ShopBundle bundleData;
        bool isBundle = Model.Shop.IsBundlePurchase(PlayerProfile.Instance.data, current_sku, out bundleData);
        // Only bundles that unlock a hero are tracked here. A hero still at level 0 logs an unlock
        // event; otherwise the bundle's tokens are logged as currency.
        if (isBundle && !string.IsNullOrEmpty(bundleData.unlock_hero))
        {
            string unlock_hero = bundleData.unlock_hero;
            ServiceMessages.Unit hero = Model.Unit.FindUnit(unlock_hero, PlayerProfile.Instance.data, false);
            if (hero.level == 0)
            {
                TrackingClient.trackCustomEvent("unlock_character",
                    Tracking.Parameters(
                        "user_level", Model.Profile.GetLevel(PlayerProfile.Instance.data, Content.Parser).ToString(),
                        "category_id", bundleData.bundle_id,
                        "character_id", unlock_hero,
                        "character_type", Content.UnitsData[unlock_hero].category.ToString(),
                        "is_spender", PlayerProfile.Instance.data.has_purchased ? bool.TrueString : bool.FalseString
                    ));
            }
            else
            {
                TrackingClient.trackGetCurrency("token_" + bundleData.unlock_hero, bundleData.tokens, "purchase", current_bundle);
            }
        }
    }

    private void AddBundleUnlockedUnits()
    {
        PlayerProfile profile = PlayerProfile.Instance;
        ServiceMessages.ShopBundle bundle;
        bool isBundle = Model.Shop.IsBundlePurchase(profile.data, current_sku, out bundle);

        // SKUs that are not bundles skip this method entirely.
        if (isBundle)
        {
            string unlock_hero = bundle.unlock_hero;
            if (!string.IsNullOrEmpty(unlock_hero))
            {
                Model.Shop.ApplyBundleHeroUnlock(profile.data, bundle, Content.Parser);
                // After the unlock is applied, a bundle with zero tokens is tracked as a character
                // unlock; otherwise its tokens are tracked as currency.
                if (bundle.tokens == 0)
                {
                    TrackingClient.trackCustomEvent("unlock_character",
                        Tracking.Parameters(
                            "user_level", Model.Profile.GetLevel(PlayerProfile.Instance.data, Content.Parser).ToString(),
                            "category_id", bundle.bundle_id,
                            "character_id", unlock_hero,
                            "character_type", Content.UnitsData[unlock_hero].category.ToString(),
                            "is_spender", PlayerProfile.Instance.data.has_purchased ? bool.TrueString : bool.FalseString
                        ));
                }
                else
                {
                    TrackingClient.trackGetCurrency("token_" + bundle.unlock_hero, bundle.tokens, "purchase", current_bundle);
                }
            }
            // The returned bundle is marked unavailable and listeners are told to refresh.
            // ShopBundleButton opens a confirmation only for bundles that are still available.
            bundle.is_available = false;
            Messenger.Broadcast(MessengerEventsEnum.SHOP_BUNDLE_REFRESH);
        }
    }

    public void trackShopEnter(string screen = "")
    {
        PlayerProfile profile = PlayerProfile.Instance;
        TrackingClient.trackCustomEvent("shop_enter",
            Tracking.Parameters(
                "user_level", Model.Profile.GetLevel(profile.data, Content.Parser).ToString(),
                "currency_gems", profile.data.gems.ToString(),
                "is_spender", profile.data.has_purchased ? bool.TrueString : bool.FalseString,
                "sreen", screen
            ));
    }

    public void trackShopClick(string packId)
    {
        // With no SKU, tracking is skipped, because the tier is looked up by SKU.
        if (string.IsNullOrEmpty(packId))
            return;

        PlayerProfile profile = PlayerProfile.Instance;
        int tierID = Content.Parser.skus[packId].tier;
        TrackingClient.trackCustomEvent("shop_click",
            Tracking.Parameters(
                "pack_id", packId,
                "user_level", Model.Profile.GetLevel(profile.data, Content.Parser).ToString(),
                "is_spender", profile.data.has_purchased ? bool.TrueString : bool.FalseString,
                "tier_id", tierID.ToString()
            ));
    }

    public void trackShopBuy(string packId, string bundleId)
    {
        if (string.IsNullOrEmpty(packId))
            return;

        PlayerProfile profile = PlayerProfile.Instance;
        int tierID = Content.Parser.skus[packId].tier;

        // amount, currency and transactionID were set by ProcessPurchase for this purchase.
        TrackingClient.trackRevenueEvent(amount, currency,
            Tracking.Parameters(
                "pack_id", packId,
                "bundle_id", bundleId,
                "user_level", Model.Profile.GetLevel(profile.data, Content.Parser).ToString(),
                "is_spender", profile.data.has_purchased ? bool.TrueString : bool.FalseString,
                "tier_id", tierID.ToString(),
                "txn_id", transactionID
            ));
        
        // Offer purchases are also tracked as offer events, keyed by the clicked offer id and the
        // product it maps to.
        if (productID.StartsWith("offer_"))
        {
            Dictionary<string, string > args = Tracking.Parameters(
                "offer_id", productID,
                "product_id", Model.ShopOffers.GetProductID(profile.data, productID),
                "user_level", Model.Profile.GetLevel(profile.data, Content.Parser).ToString(),
                "is_spender", profile.data.has_purchased ? bool.TrueString : bool.FalseString,
                "tier_id", tierID.ToString(),
                "txn_id", transactionID
            );
            Dictionary<string, string > eventArgs = Tracking.Parameters(
                "offer_id", productID,
                "product_id", Model.ShopOffers.GetProductID(profile.data, productID),
                "user_level", Model.Profile.GetLevel(profile.data, Content.Parser).ToString(),
                "is_spender", profile.data.has_purchased ? bool.TrueString : bool.FalseString,
                "tier_id", tierID.ToString(),
                "txn_id", transactionID
            );
            TrackingClient.trackCustomEvent("shop_offer",  args, eventArgs);
        }

        SocialManager.Instance.FacebookTrackPurchase(amount, currency);
    }
}
