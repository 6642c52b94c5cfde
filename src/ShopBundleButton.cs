/*
 * Binds a shop bundle to its display and, when clicked, opens a confirmation for it as long as it
 * is available. Which of the two kinds of confirmation opens depends on the Initialize overload
 * that was used.
 */
using Lanes;
using UnityEngine;

/// <summary>
/// ShopBundleData is required because both Initialize overloads fetch it from this object.
/// </summary>
[RequireComponent(typeof(ShopBundleData))]
public class ShopBundleButton : MonoBehaviour
{
    private ServiceMessages.ShopBundle bundle;
    private ShopBundlePanel confirmationPanel;
    private ShopBundleConfirmation confirmationBundle;

    public void Initialize(ServiceMessages.ShopBundle bundle, ShopBundlePanel panel)
    {
        this.bundle = bundle;
        this.confirmationPanel = panel;
        var bundlePanel = GetComponent<ShopBundleData>();
        bundlePanel.Initialize(bundle);
    }

    public void Initialize(ServiceMessages.ShopBundle bundle, ShopBundleConfirmation panel)
    {
        this.bundle = bundle;
        this.confirmationBundle = panel;
        var bundlePanel = GetComponent<ShopBundleData>();
        bundlePanel.Initialize(bundle);
    }

    void OnClick()
    {
        // Clicks on unavailable bundles are ignored; IAPManager clears is_available on a bundle
        // after a local bundle purchase.
        if (this.bundle.is_available)
        {
            // Unity's bool conversion is false for a null or destroyed panel. If both overloads
            // were called on this button, both panels open.
            if (this.confirmationPanel)
            {
                this.confirmationPanel.Initialize(bundle);
                this.confirmationPanel.gameObject.SetActive(true);
            }
            if (this.confirmationBundle)
            {
                this.confirmationBundle.Initialize(bundle);
                this.confirmationBundle.gameObject.SetActive(true);
            }
        }
    }
}
