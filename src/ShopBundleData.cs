using Lanes;
using UnityEngine;

/// <summary>
/// Shows a shop bundle in its group: the contents of the content bundle and the hero.
/// </summary>
public class ShopBundleData : MonoBehaviour
{
	public ShopBundleGroup group;

	public void Initialize(ServiceMessages.ShopBundle bundle)
	{
		LoadBundleGroup(group, bundle.bundle_id);
		LoadBundleHero(group, bundle.unlock_hero, bundle.tokens);
	}

	/// <summary>
	/// One row for the gems, one for each box and one for the materials of the content bundle.
	/// </summary>
	public static void LoadBundleGroup(ShopBundleGroup group, string bundleId)
	{
		ServiceMessages.Bundle bundle = Content.Bundles[bundleId];
		group.grid.transform.DestroyChildren();
		if (bundle.gems > 0)
		{
			AddItem(group, bundle.gems.ToString(), "icon_currency", "TID_GEMS");
		}
		foreach (string box in bundle.gachas)
		{
			AddItem(group, "1", box, Content.Boxes[box].box_name);
		}
		if (bundle.materials > 0)
		{
			AddItem(group, bundle.materials.ToString(), "gems icon", "TID_MATERIALS");
		}
		group.grid.repositionNow = true;
	}

	static void AddItem(ShopBundleGroup group, string text, string icon, string tooltip)
	{
		NGUITools.AddChild(group.grid.gameObject, group.item).GetComponent<ShopItemInfo>().init(text, icon, tooltip);
	}

	/// <summary>
	/// The hero's name, and its tokens (none when the bundle unlocks it); no hero hides both.
	/// </summary>
	public static void LoadBundleHero(ShopBundleGroup group, string heroId, int tokens)
	{
		bool hasHero = !string.IsNullOrEmpty(heroId);
		group.hero.gameObject.SetActive(hasHero);
		group.heroTokens.gameObject.SetActive(hasHero && tokens > 0);
		if (hasHero)
		{
			group.hero.text = InGame.Utils.LocUtils.Localize(Content.UnitsData[heroId].name);
			group.heroTokens.text = "x" + tokens;
		}
	}
}
