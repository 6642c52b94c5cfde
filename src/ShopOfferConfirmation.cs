using UnityEngine;

/// <summary>
/// The popup that confirms buying a shop offer.
/// </summary>
public class ShopOfferConfirmation : MonoBehaviour
{
}
