using ServiceMessages;
using UnityEngine;

/// <summary>
/// One received gift: who sent it and the tokens.
/// </summary>
public class GiftReceived : MonoBehaviour
{
	public UILabel labelName;
	public UISprite icon;
	public UILabel labelQuantity;

	public void LoadReceivedGift(GiftReceivedItem gift)
	{
		labelName.text = gift.profile.username;
		icon.spriteName = gift.token + "_token2d";
		labelQuantity.text = "x" + gift.quantity;
	}
}
