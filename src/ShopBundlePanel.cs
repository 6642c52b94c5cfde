using UnityEngine;

/// <summary>
/// The panel that shows a shop bundle and buys it from the store.
/// </summary>
public class ShopBundlePanel : MonoBehaviour
{
	public ShopBundleData data;

	ServiceMessages.ShopBundle bundle;

	public void Initialize(ServiceMessages.ShopBundle bundle)
	{
		this.bundle = bundle;
		data.Initialize(bundle);
	}

	public void Buy()
	{
		IAPManager.instance.OnPurchaseClicked(bundle.sku, bundle.bundle_id);
		gameObject.SetActive(false);
	}
}
