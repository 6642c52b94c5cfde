using UnityEngine;

/// <summary>
/// A hero's token that the player may ask friends for, with how many a request asks for; a tap
/// makes the request.
/// </summary>
public class GiftTokenCard : MonoBehaviour
{
	public UISprite icon;
	public UILabel labelQuantity;

	string tokenId;

	public void initialize(string tokenId, int quantity)
	{
		this.tokenId = tokenId;
		icon.spriteName = tokenId + "_token2d";
		labelQuantity.text = quantity.ToString();
	}

	void OnClick()
	{
		PanelFriendsManager.Instance.OnGiftRequested(tokenId);
	}
}
