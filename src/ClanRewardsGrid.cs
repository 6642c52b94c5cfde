/*
 * Shows a clan reward as three coin entries, one per clan coin type. After a pause, each entry
 * flies toward the entry of the same name in the balance grid, and its amount is added to the
 * player's profile. Init rebuilds the grid and starts AddBalance. AddBalance waits five seconds,
 * points each coin's collectable at its matching balance child, and schedules moveCoin with
 * staggered delays. moveCoin activates the flight and credits the profile, reading the amount
 * again from the stored reward by the coin's name.
 */
using System;
using ServiceMessages;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ClanRewardsGrid : MonoBehaviour
{
	public UIGrid grid;
	public GameObject coins_prefab;
	public UIGrid gridYourBalance;
	private Bundle reward;
	

	public void Init (Bundle reward){
		this.reward = reward;
		NGUITools.DestroyChildren(grid.transform);
		// The three types are read from indices 0 to 2 of type_of_clan_coins, so that array must
		// hold at least three entries. The entries get intro tween delays of 1, 1.5 and 2 seconds.
		AddCoin(reward, Model.ClanShop.type_of_clan_coins[0], 1);
		AddCoin(reward, Model.ClanShop.type_of_clan_coins[1], 1.5f);
		AddCoin(reward, Model.ClanShop.type_of_clan_coins[2], 2);
		grid.repositionNow = true;
		PlayTweens.ResetAndPlay(gameObject, 0);
		StartCoroutine(AddBalance());
	}
	//-----------------------------------------------------------------------
	private void AddCoin(Bundle reward, string type, float tweenDelay){
		int quantity = GetQuantity(reward, type);

		GameObject prize = NGUITools.AddChild(grid.gameObject, coins_prefab);
		prize.GetComponent<ShopItemInfo>().init(quantity.ToString(), type, string.Empty, "-X-");
		// Naming the entry after its coin type is what lets AddBalance find its destination and
		// IncreaseLocalBalance look up its amount.
		prize.name = type;
		prize.GetComponent<TweenAlpha>().delay = tweenDelay;
		prize.GetComponent<TweenScale>().delay = tweenDelay;
	}
	//-----------------------------------------------------------------------
	private int GetQuantity(Bundle reward, string type)
	{
		// Sums every entry of that type, so duplicate entries add up, and a type absent from the
		// bundle yields 0. For example, two entries of one type with values 3 and 4 give 7.
		return  reward.clanCoins.Where(x => x.type == type).Sum(u => u.value);
	}
	//-----------------------------------------------------------------------
	private IEnumerator AddBalance(){
		yield return new WaitForSeconds(5);

		List<Transform> destine = gridYourBalance.GetChildList();
		List<Transform> origin = grid.GetChildList();

		float delay = 0;
		foreach(Transform coin in origin){
			// Matches by GameObject name, and dest is used below without a null check, so
			// gridYourBalance must contain a child named after each coin type.
			Transform dest = (from u in destine where u.name == coin.name select u).FirstOrDefault();
			coin.FindChild("Collectable_Item").GetComponent<CollectableItem>().init(
				GetWorldPosition.Objects.Custom, 
				CollectableItem.Type.None, string.Empty, string.Empty);

			coin.FindChild("Collectable_Item").GetComponent<CollectableItem>().SetDestination(dest.gameObject);
			coin.FindChild("Collectable_Item").GetComponent<CollectableItem>().SetCustomMsg(MessengerEventsEnum.CLAN_COINS_UPDATE);
			StartCoroutine(moveCoin(delay, coin));
			// Staggers the flights 0.5 s apart: the first coin leaves at once, the second after
			// 0.5 s and the third after 1 s.
			delay += 0.5f;
		}
	}
	//-----------------------------------------------------------------------
	IEnumerator moveCoin(float delay, Transform go){
		yield return new WaitForSeconds(delay);
		go.FindChild("Collectable_Item").GetComponent<CollectableItem>().gameObject.SetActive(true);
		// The profile is credited when the flight is activated. Coin types rejected by isValidCoin
		// are still shown but are not credited.
		IncreaseLocalBalance (go);
	}
	//-----------------------------------------------------------------------
	private void IncreaseLocalBalance(Transform go){
		ClanCoins clancoins = new ClanCoins ();
		clancoins.type = go.name;
		clancoins.value = GetQuantity (reward, go.name);
		if (Model.ClanShop.isValidCoin(go.name)) {
			Model.Profile.Add (clancoins, PlayerProfile.Instance.data, string.Empty);
		} 
	}
}
