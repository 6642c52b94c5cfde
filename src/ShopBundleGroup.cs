using UnityEngine;

/// <summary>
/// The view of a bundle's contents (filled by ShopBundleData): its root, a grid of item rows (the
/// item prefab has ShopItemInfo), and the hero it unlocks or gives tokens of.
/// </summary>
[System.Serializable]
public class ShopBundleGroup
{
	public GameObject root;
	public UIGrid grid;
	public GameObject item;
	public UILabel hero;
	public UILabel heroTokens;
}
