/*
 * Keeps a grid of clan member slots in step with a clan's member list. It reuses slots by profile
 * id, adds slots for new members and destroys leftovers. It also shows an invite slot while the
 * clan has room and the player may send invites. The grid sorts with CompareChildren: members come
 * before other children, online members come first, and higher elo comes before lower within each
 * group.
 */
using System;
using Lanes;
using ServiceMessages;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InGame.Utils;

public class PanelClanMembers : MonoBehaviour {

	public UIGrid grid;
	public UIScrollView scroll;
	public GameObject slotClanMember;
	public GameObject slotInviteFriends;

	bool slotInviteFriendsExists = false;
	private bool awoken;
	
	
	private void Awake()
	{
		// The awoken flag lets init run this setup itself when it is called before Unity's Awake,
		// without the setup running twice.
		if (!awoken)
		{
			awoken = true;
			
			NGUITools.DestroyChildren(grid.transform);
			grid.sorting = UIGrid.Sorting.Custom;
			grid.onCustomSort = CompareChildren;
			
			slotInviteFriendsExists = false;
		}
	}
	
	
	int compareMembers(PublicProfile p1, PublicProfile p2)
	{

		if (p1.is_online && !p2.is_online)
			return -1;
		if (!p1.is_online && p2.is_online)
			return +1;

		// Negating the comparison puts higher elo first; for example, 1500 against 1200 returns
		// -1.
		return -p1.elo.CompareTo(p2.elo);
		
	}
	
	int CompareChildren(Transform a, Transform b)
	{
		var slotA = a.GetComponent<SlotClanMember>();
		var slotB = b.GetComponent<SlotClanMember>();
		var isMemberA = (bool)slotA;
		var isMemberB = (bool)slotB;

		if (isMemberA || isMemberB)
			return (isMemberA && isMemberB) ? compareMembers(slotA.Profile, slotB.Profile) : (isMemberA? -1 : +1);
		return 0;
	}
	

	//---------------------------------------------------------------------------------------//
	public void init(Clan clan){
		if (!awoken)
			Awake();

		var members = new List<PublicProfile>(clan.members);

		var children = grid.transform.Children().Select(t => t.GetComponent<SlotClanMember>()).ToArray();
		foreach (var member in members)
		{
			var pos = children.IndexOf(s => s && s.Profile != null && s.Profile.id == member.id);
			var slot = pos >= 0 ? children[pos] : null;
			
			if (!slot)
			{
				slot = NGUITools.AddChild(grid.gameObject, slotClanMember).GetComponent<SlotClanMember>();
				slot.name = member.id;
			}
			else
			{
				// Clearing the matched entry marks the slot as kept, so the cleanup loop below
				// destroys only slots whose members are gone.
				children[pos] = null;
			}

			slot.init(member, Model.Clans.getUserCredentials (clan, member));
		}
		foreach (var slot in children.Where(o => o))
		{
			Destroy(slot.gameObject);
		}

		// The invite slot is there only while the clan has room and the player may send invites.
		bool canInvite = clan.members.Count < clan.info.maxCapacity
		    && Model.Clans.CanSendInvites (PlayerProfile.Instance.data, ClanManager.Instance.clan.info.access);
		// slotInviteFriendsExists tracks the invite slot, so it is added or removed only when
		// canInvite changes.
		if (!slotInviteFriendsExists && canInvite) {
			slotInviteFriendsExists = true;
			NGUITools.AddChild(grid.gameObject, slotInviteFriends);
		} else if (slotInviteFriendsExists && !canInvite) {
			slotInviteFriendsExists = false;
			Destroy(grid.GetComponentInChildren<SlotClanMemberInviteToClan>(true).gameObject);
		}
		
		grid.repositionNow = true;

		if(Content.Parser.Globals.GetInt("CLAN_BOSS_FEATURE") == 0)
			StartCoroutine(UpdateScrollView());
	}
	//---------------------------------------------------------------------------------------//
	private IEnumerator UpdateScrollView(){
		yield return new WaitForSeconds(0.1f);
		scroll.ResetPosition ();
	}
}
