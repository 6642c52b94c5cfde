/*
 * Waits for a connection and a loaded profile, then reads the guaranteed shop item's active flag
 * and timer. It asks the server for a new guaranteed box when the profile's box has id 0 or has
 * outlived the timer. Other code can request a change through the CHANGE_GUARANTEED_BOX message.
 */
using UnityEngine;
using System.Collections;
using System;

public class GuaranteedBoxController : MonoBehaviour
{
    private bool isActive;
    private int timer;
    private TimeSpan duration;

    IEnumerator Start()
    {
        while (!Lanes.ClientSession.IsConnected)
        {
            yield return null;
        }

        isActive = false;
        StartCoroutine(checkGuaranteedBox());
    }

    IEnumerator checkGuaranteedBox()
    {
        while (PlayerProfile.Instance == null || PlayerProfile.Instance.data == null)
        {
            yield return null;
        }

        foreach (var item in Lanes.Content.Shop)
        {
            if (item.Value.type == Lanes.ShopItem.Type.guaranteed)
            {
                isActive = item.Value.isActive;
                // Only the first guaranteed item found is used. The timer is in seconds, so a
                // value of 86400 gives a one-day duration below.
                timer = item.Value.timer;
                break;
            }
        }

        if (PlayerProfile.Instance.data.guaranteed_box != null)
        {
            if (PlayerProfile.Instance.data.guaranteed_box.id == 0)
                ChangeGuaranteedBox();

            DateTime starteDate = PlayerProfile.Instance.data.guaranteed_box.started;
            // A box whose start time plus this duration is already past server time is replaced.
            duration = new TimeSpan(0, 0, timer);
            // A box just asked for above is not asked for again.
            if (PlayerProfile.Instance.data.guaranteed_box.id != 0 && starteDate + duration < CurrentServerTime.Instance.now())
                ChangeGuaranteedBox();
        }
    }

    void ChangeGuaranteedBox()
    {
        // isActive stays false until the shop check finds an active guaranteed item, so requests
        // that arrive by message before then are dropped.
        if (!isActive) return;

        Lanes.ClientSession.instance.Send("GachaGuaranteed");

        Lanes.ClientSession.instance.Send("ProfileRequest");
    }

    private void Awake()
    {
        Messenger.AddListener(MessengerEventsEnum.CHANGE_GUARANTEED_BOX, ChangeGuaranteedBox);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(MessengerEventsEnum.CHANGE_GUARANTEED_BOX, ChangeGuaranteedBox);
    }
}
