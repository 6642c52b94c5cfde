/*
 * Handles taps that reach the world instead of an NGUI widget by registering itself as
 * UICamera.fallThrough. OnClick casts a ray from the main camera and selects any non-minion object
 * tagged Unit that carries a ModelConnection. For the local player's units it also toggles the
 * matching HUD entry and announces the click, and it announces every selection. A
 * SET_UNITS_CLICKABLE message switches this handling on or off.
 */
using UnityEngine;
using Common;

public class TapManager : MonoBehaviour
{
	private VisualManager vm;
	private bool unitsClickable = true;
	
	void Awake()
	{
		vm = VisualManager.Instance; 
		UICamera.fallThrough = gameObject;
		Messenger<Parameters>.AddListener(MessengerEventsEnum.SET_UNITS_CLICKABLE, OnSetUnitsClickable);				
	}

	void OnDestroy()
	{
		// Removes the listener added in Awake so later messages do not reach a destroyed
		// component.
		Messenger<Parameters>.RemoveListener(MessengerEventsEnum.SET_UNITS_CLICKABLE, OnSetUnitsClickable);		
	}
	
	public void OnClick()
	{		
		if (!unitsClickable) { return; }
		
		var mainCam = Camera.main;			
		var mousePos = Input.mousePosition;		
		var clickRay = mainCam.ScreenPointToRay(mousePos);
		
		RaycastHit hit;
		
		// Only the first hit within 10000 units is considered, and objects not tagged Unit are
		// ignored.
		if (Physics.Raycast(clickRay, out hit, 10000))
		{
			var go = hit.collider.gameObject;
			
			if (go.tag == "Unit")
			{
				var co = go.GetComponent<ModelConnection>();
				
				if (co != null)
				{
					var unitType = co.model.unitType;
					var unitTeam = co.model.team;
					
					// Minions are skipped entirely: they are not selected and no message is sent.
					if (co.model.type == GameObjectType.Minion)
					{
						return;
					}
					
					vm.SelectUnit (go, true);					
					// Ownership compares the model's owner with the local profile id. Own units
					// get the HUD toggle and PLAYER_UNIT_CLICKED before the UNIT_CLICKED message
					// that every selected unit produces.
					var ownUnit = co.model.owner == GameManager.Instance.GetPlayerConfig().profile.id;

					if (ownUnit)
					{
						SetToggle(unitType, unitTeam);
						var eventParam = new Parameters();
						eventParam.Add("name", unitType.ToString());
						Messenger<Parameters>.Broadcast(MessengerEventsEnum.PLAYER_UNIT_CLICKED, eventParam);
					}

					Messenger<UnityEngine.GameObject, string>.Broadcast(MessengerEventsEnum.UNIT_CLICKED, go, co.model.owner);
				}
				else
				{
					Debug.LogWarning("no model connection found on " + go.name);
				}
			}
		}
	}
	
	/// <summary>
	/// Calls OnClick on the HUD entry for this unit type, if one exists.
	/// </summary>
	private void SetToggle(UnitType unitType, PlayerTeam team)
	{
		var myHud = Hud_HeroDeploy.Get(unitType);
			
		if (myHud != null)
		{
			myHud.OnClick();
		}
	}
	
	private void OnSetUnitsClickable(Parameters eventParams)
	{
		// A missing value parses as false, which disables unit clicks.
		unitsClickable = eventParams.ParseBool("value", false);
	}
}
