/// <summary>
/// The small popup that confirms buying a shop bundle; it works as the bundle panel does.
/// </summary>
public class ShopBundleConfirmation : ShopBundlePanel
{
}
