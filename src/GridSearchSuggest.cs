/*
 * Rebuilds a grid with one clan slot per ClanInfoList entry, destroying the previous slots first.
 * Both the clan search and the clan suggestion components fill their results through it.
 */
using UnityEngine;
using ServiceMessages;

public class GridSearchSuggest : MonoBehaviour
{
	public UIGrid grid;
	public GameObject slotClan;

	//-----------------------------------------------------------------------
	public void init(ClanInfoList list){
		NGUITools.DestroyChildren(grid.transform);
		
		foreach (ClanInfo info in list.clan_info) {
			GameObject obj = NGUITools.AddChild(grid.gameObject, slotClan);
			SlotClan slot = obj.GetComponent<SlotClan>();
			slot.init(info);
		}
		
		
		grid.repositionNow = true;
	}
}
