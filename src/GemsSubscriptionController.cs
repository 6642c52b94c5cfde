using UnityEngine;

/// <summary>
/// The gem subscription in the header: a click, or GEMS_SUBSCRIPTION_RENEW, opens the daily collect
/// while the subscription runs and the renewal offer otherwise; the player's gems are shown.
/// </summary>
public class GemsSubscriptionController : MonoBehaviour
{
	public GemsSubscriptionPopup popup;
	public GemsSubscriptionRenew renew;
	public UILabel gems;

	void OnEnable()
	{
		Messenger.AddListener(MessengerEventsEnum.GEMS_SUBSCRIPTION_RENEW, Show);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(MessengerEventsEnum.GEMS_SUBSCRIPTION_RENEW, Show);
	}

	void OnClick()
	{
		Show();
	}

	public void Show()
	{
		bool running = PlayerProfile.Instance.data.gems_subscription.expiration > CurrentServerTime.Instance.now();
		popup.gameObject.SetActive(running);
		renew.gameObject.SetActive(!running);
	}

	/// <summary>
	/// The collected gems have reached the player.
	/// </summary>
	public void GemsAdded()
	{
		gems.text = PlayerProfile.Instance.data.gems.ToString();
	}
}
