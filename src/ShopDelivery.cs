using Lanes;
using UnityEngine;

/// <summary>
/// The purchase panel used while USE_SHOP_DELIVERY_PANEL is 1 (the default): it waits while a
/// purchase runs (SHOW_SHOP_DELIVERY), shows its failure, hides when it is cancelled
/// (HIDE_IAP_POPUP), and shows the delivery the server made (the profile's shop_delivery) once the
/// profile has it, which it then marks delivered.
/// </summary>
public class ShopDelivery : MonoBehaviour
{
	public enum ShopState
	{
		WAITING,
		SUCCESS,
		FAIL,
	}

	public GameObject popup;
	public GameObject waiting;
	public GameObject success;
	public GameObject fail;
	public UILabel gems;

	void OnEnable()
	{
		Messenger<ShopState>.AddListener(MessengerEventsEnum.SHOW_SHOP_DELIVERY, Show);
		Messenger.AddListener(MessengerEventsEnum.HIDE_IAP_POPUP, Hide);
	}

	void OnDisable()
	{
		Messenger<ShopState>.RemoveListener(MessengerEventsEnum.SHOW_SHOP_DELIVERY, Show);
		Messenger.RemoveListener(MessengerEventsEnum.HIDE_IAP_POPUP, Hide);
	}

	void Update()
	{
		var profile = PlayerProfile.Instance.data;
		if (profile != null && profile.shop_delivery != null && Content.Globals.GetInt("USE_SHOP_DELIVERY_PANEL", 1) == 1)
		{
			gems.text = profile.shop_delivery.gems.ToString();
			Show(ShopState.SUCCESS);
			ClientSession.instance.Send(Model.Shop.SHOP_DELIVERED);
			Model.Shop.ShopDelivered(profile);
		}
	}

	public void Show(ShopState state)
	{
		if (Content.Globals.GetInt("USE_SHOP_DELIVERY_PANEL", 1) != 1)
		{
			return;
		}
		popup.SetActive(true);
		waiting.SetActive(state == ShopState.WAITING);
		success.SetActive(state == ShopState.SUCCESS);
		fail.SetActive(state == ShopState.FAIL);
	}

	public void Hide()
	{
		popup.SetActive(false);
	}
}
