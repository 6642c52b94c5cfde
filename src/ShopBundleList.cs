using Lanes;
using ServiceMessages;
using UnityEngine;

/// <summary>
/// The shop's bundles: the starter pack's button and the current bundle's, each shown while its
/// bundle is active and not bought, and opening the confirmation. They are given the profile's
/// bundles when the list opens, on SHOP_BUNDLE_REFRESH and when a profile is loaded (a loaded
/// profile brings new bundles).
/// </summary>
public class ShopBundleList : MonoBehaviour
{
	public ShopBundleButton starterPack;
	public ShopBundleButton currentBundle;
	public ShopBundleConfirmation confirmation;

	void OnEnable()
	{
		Messenger.AddListener(MessengerEventsEnum.SHOP_BUNDLE_REFRESH, Refresh);
		ClientSession.instance.OnMessage += OnMessage;
		Refresh();
	}

	void OnDisable()
	{
		Messenger.RemoveListener(MessengerEventsEnum.SHOP_BUNDLE_REFRESH, Refresh);
		if (ClientSession.instance)
		{
			ClientSession.instance.OnMessage -= OnMessage;
		}
	}

	void OnMessage(Message message)
	{
		if (message.Type == "ProfileLoaded")
		{
			Refresh();
		}
	}

	void Refresh()
	{
		Show(starterPack, PlayerProfile.Instance.data.starter_pack);
		Show(currentBundle, PlayerProfile.Instance.data.current_bundle);
	}

	void Show(ShopBundleButton button, ShopBundle bundle)
	{
		bool shown = Model.Shop.IsBundleActive(bundle, CurrentServerTime.Instance.now(), Content.Parser) && Model.Shop.IsBundleAvailable(bundle);
		button.gameObject.SetActive(shown);
		if (shown)
		{
			button.Initialize(bundle, confirmation);
		}
	}
}
