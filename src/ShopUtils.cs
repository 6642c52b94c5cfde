/*
 * Fills two NGUI grids with "at least" and "up to" reward rows for a box, and computes token,
 * material and gem ranges from a box's slots. init must be called first to supply the grids and
 * the row prefab that AddAtLeast and AddUpTo clone. The Box.Info overload adds rows and
 * repositions both grids, while the string overload only writes the six min and max fields.
 */
using System.Linq;
using ServiceMessages;

public class ShopUtils
{
	/// <summary>
	/// Results of GachaRewards(string), reset on each call.
	/// </summary>
	public int min_tokens, max_tokens;
	public int min_materials, max_materials;
	public int min_gems, max_gems;

	UnityEngine.GameObject item;

	UIGrid gridAtLeast;
	UIGrid gridUpTo;

    /// <summary>
    /// Rare and epic rows appear only when the player has a hero of that rarity that is unlocked
    /// and below max level. Amounts of zero or less add no row.
    /// </summary>
    public void GachaRewards(Lanes.Box.Info boxInfo) 
    {
        AddUpTo(boxInfo.gems_max, "icon_currency", "TID_GEMS");
        AddAtLeast(boxInfo.gems_min, "icon_currency", "TID_GEMS");
        AddUpTo(boxInfo.neutral_max, "icon_token", "TID_TOKENS");
        AddAtLeast(boxInfo.neutral_min, "icon_token", "TID_TOKENS");        
        AddUpTo(boxInfo.common_max, "icon_token", "TID_TOKEN_COMMON");
        AddAtLeast(boxInfo.common_min, "icon_token", "TID_TOKEN_COMMON");
        if (hasAtLeast(Common.Rarity.Rare)) {
           AddUpTo(boxInfo.rare_max, "icon_token_rare", "TID_TOKEN_RARE");
           AddAtLeast(boxInfo.rare_min, "icon_token_rare", "TID_TOKEN_RARE");
        }
        if (hasAtLeast(Common.Rarity.Epic)) {
           AddUpTo(boxInfo.epic_max, "icon_token_epic", "TID_TOKEN_EPIC");
           AddAtLeast(boxInfo.epic_min, "icon_token_epic", "TID_TOKEN_EPIC");
        }
        AddUpTo(boxInfo.materials_max, "gems icon", "TID_MATERIALS");
        AddAtLeast(boxInfo.materials_min, "gems icon", "TID_MATERIALS");

        gridAtLeast.repositionNow = true;
        gridUpTo.repositionNow = true;
    }

	public void init(UIGrid gridAtleast, UIGrid gridUpTo, UnityEngine.GameObject item) 
	{
		this.item = item;
		this.gridAtLeast = gridAtleast;
		this.gridUpTo = gridUpTo;
	}

	/// <summary>
	/// Clones item into gridAtLeast with the localized "at least n" text; AddUpTo does the same for
	/// gridUpTo.
	/// </summary>
	public void AddAtLeast(int n, string icon, string tooltip = "") 
	{
		if(n > 0) {
            NGUITools.AddChild(gridAtLeast.gameObject, item).GetComponent<ShopItemInfo>().init(InGame.Utils.LocUtils.Localize("TID_SHOP_LEAST", n.ToString()), icon, tooltip); 
		}
	}

	public void AddUpTo(int n, string icon, string tooltip = "") 
	{
		if(n > 0) {
            NGUITools.AddChild(gridUpTo.gameObject, item).GetComponent<ShopItemInfo>().init(InGame.Utils.LocUtils.Localize("TID_SHOP_UPTO", n.ToString()), icon, tooltip); 
		}
	}

	/// <summary>
	/// With a single slot each range is value ± radius, regardless of probability: tokens 10,
	/// tokens_r 3 gives 7..13. With several slots, min adds only slots whose probability is exactly
	/// 1 and max adds every slot. Two slots of 10 ± 2 with probabilities 1 and 0.5 give 8..24.
	/// </summary>
	public void GachaRewards(string box_id) 
	{
		Lanes.Box box = Lanes.Content.Boxes[box_id];

		// The reset is needed because the multi-slot branch adds to these fields with +=, so
		// earlier results would otherwise carry over.
		min_tokens = 0;
		max_tokens = 0;
		min_materials = 0;
		max_materials = 0;
		min_gems = 0;
		max_gems = 0;

		if(box.slots.Count == 1) {
			Lanes.Box.Slot slot = box.slots.First();
			min_tokens = slot.tokens - slot.tokens_r;
			max_tokens = slot.tokens + slot.tokens_r;
			min_materials = slot.materials - slot.materials_r;
			max_materials = slot.materials + slot.materials_r;
			min_gems = slot.gems - slot.gems_r;
			max_gems = slot.gems + slot.gems_r;
		} else {
			foreach(Lanes.Box.Slot slot in box.slots) {
				if(slot.tokens_p == 1.0f) {
					min_tokens += slot.tokens - slot.tokens_r;
				}
				max_tokens += slot.tokens + slot.tokens_r;

				if(slot.materials_p == 1.0f) {
					min_materials += slot.materials - slot.materials_r;
				}
				max_materials += slot.materials + slot.materials_r;

				if(slot.gems_p == 1.0f) {
					min_gems += slot.gems - slot.gems_r;
				}
				max_gems += slot.gems + slot.gems_r;
			}
		}
	}

    /// <summary>
    /// Joins the content units to the player's units by id and name, keeps those above level 0 and
    /// below the unit's max level, and reports whether any of them has the given rarity.
    /// </summary>
    bool hasAtLeast(Common.Rarity rarity)
    {
        var units = from u in Lanes.Content.Parser.unitsData.Values
                    join p in PlayerProfile.Instance.data.units
                    on u.id equals p.name
                    where p.level > 0 && p.level < Model.Unit.MaxLevel(p.name, Lanes.Content.Parser)
                    select u;

        var heroes = from u in units
                where u.rarity == rarity
                select u;
        return heroes.Any();
    }
}
