/*
 * Shows the player's gem subscription state every frame and lets them claim a delivery once it is
 * ready. Update compares the profile's expiration and next delivery times with server time, and
 * switches between a countdown and the collect button. Collect applies the claim locally and tells
 * the server. It then plays the collect animation, and a coroutine hides the popup and notifies
 * the controller.
 */
using System.Collections;
using System.Collections.Generic;
using Lanes;
using UnityEngine;

public class GemsSubscriptionPopup : MonoBehaviour
{
    public UILabel amount;
    public UILabel countdown;
    public GameObject collectButton;
    public CollectableItem collecableItem;
    public GemsSubscriptionController controller;
    public GameObject icon;
    public UILabel expiration;
    public UILabel description;
    public GameObject vee24h;

    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        // Each time the popup is enabled it resets to the waiting layout. The first Update then
        // swaps in the button if a delivery is already ready.
        icon.SetActive(true);
        amount.text = "-X-" + PlayerProfile.Instance.data.gems_subscription.gems;
        this.collectButton.SetActive(false);
        this.countdown.gameObject.SetActive(true);
    }

    void Update()
    {
        // This is the time left until expiration. A negative span means the subscription has run
        // out, so the localized expired text replaces the countdown.
        if (PlayerProfile.Instance.data.gems_subscription.expiration - CurrentServerTime.Instance.now() < System.TimeSpan.Zero)
        {
            expiration.text = InGame.Utils.LocUtils.Localize("TID_SUBSCRIPTION_EXPIRATION_EXPIRED");
        }
        else
        {
            expiration.text =
                DateTimeTools.countDownDHMS(PlayerProfile.Instance.data.gems_subscription.expiration - CurrentServerTime.Instance.now());
        }

        this.countdown.text =
            DateTimeTools.countDownDHMS(PlayerProfile.Instance.data.gems_subscription.next_delivery - CurrentServerTime.Instance.now());

        // Readiness decides which of the countdown and the button is visible, and which
        // description text is shown.
        bool isReady = Model.GemsSubscribe.isDeliveryReady(PlayerProfile.Instance.data, CurrentServerTime.Instance.now());
        this.countdown.gameObject.SetActive(!isReady);
        this.collectButton.SetActive(isReady);

        description.text = isReady ? InGame.Utils.LocUtils.Localize("TID_DAILY_GEMS_CLAIM_DESC") : InGame.Utils.LocUtils.Localize("TID_DAILY_GEMS_WAIT_DESC");
    }

    public void Collect()
    {
        // The local profile is updated before the server request is sent, so the popup reflects
        // the claim without waiting for a reply.
        Model.GemsSubscribe.Collect(PlayerProfile.Instance.data, Content.Parser, CurrentServerTime.Instance.now());
        ClientSession.instance.Send("GetDelivery");
        this.collecableItem.init(GetWorldPosition.Objects.Gems, CollectableItem.Type.None);
        this.collecableItem.SetCustomMsg(MessengerEventsEnum.GEMS_SUBSCRIPTION_COLLECTED);
        this.collecableItem.gameObject.SetActive(true);
        // The popup closes only after the longest tween on the collect effect has finished, so the
        // animation plays out in full.
        float duration = PlayTweens.getLongestDuration(this.collecableItem.gameObject);
        StartCoroutine(CloseThis(duration));


        // The whole days remaining are subtracted from the configured subscription length, and
        // TimeSpan.Days truncates. With a length of 30 and 27 days 5 hours left, this gives 3.
        int length = Content.Globals.GetInt("GEMS_SUBSCRIPTION_EXPIRATION") - (PlayerProfile.Instance.data.gems_subscription.expiration - CurrentServerTime.Instance.now()).Days;
        TrackingClient.trackGetCurrency("gems", PlayerProfile.Instance.data.gems_subscription.gems, "subscription", length.ToString());

        // The reminder is scheduled after the configured delivery interval in days, or 1 day when
        // that global is absent.
        NotificationClient.ScheduleNotification(NotificationClient.NotificationID.GemsSubscriptionReady, System.TimeSpan.FromDays(Content.Globals.GetInt("GEMS_SUBSCRIPTION_DELIVERY", 1)));
    }

    IEnumerator CloseThis(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);
        this.controller.GemsAdded();
    }
}
