/*
 * Drives the visible pickup from simulation view events through a small state machine. OnViewStart
 * places it and sets Waiting, a bonus activation switches to Charged and records the claimer,
 * deployment switches to Deployed, and destruction sets Dead and deactivates the object after
 * timeToDestroy. Update spins the object about the vertical axis at a rate that depends on the
 * state, and in the Charged and Deployed states it follows the claimer. Most of the other
 * interface callbacks have empty bodies.
 */
using UnityEngine;
using System.Collections;
using Lanes;
using CoreGame;
using Common;
using Messages;

public class PickupView : MonoBehaviour, ViewInterface
{
	private enum State
	{
		Waiting,
		Charged,
		Deployed,
		Dead,
	}

	/// <summary>
	/// Seconds between OnViewDestroyed and deactivation.
	/// </summary>
	public float timeToDestroy;
	
	private Common.GameObject model;
	private GameManager gameManager;
	private UnityEngine.GameObject claimer;
	private CharacterEffects claimerFx;
	private State state;

	private Common.Globals Globals
	{
		get { return gameManager.Globals; }
	}

	#region ViewInterface implementation
	public void OnViewStart(ViewEventArgs args)
	{
		// The GameManager is looked up once and reused when the view starts again; the Globals
		// property needs it for the next positioning step.
		if (gameManager == null)
		{
			gameManager = UnityEngine.GameObject.FindObjectOfType<GameManager>();
		}
		
		model = args.target;
		
		transform.position = CoreGame.GameUtils.GetPosition(Globals, model.posx, model.lane);
		
		state = State.Waiting;
	}
	
	IEnumerator RemoveFromScene()
	{
		yield return new WaitForSeconds(timeToDestroy);
		gameObject.SetActive(false);
	}
	
	public void OnViewDestroyed(ViewEventArgs args)
	{
		state = State.Dead;
		StartCoroutine(RemoveFromScene());
	}
	
	public void OnViewBonusActivate(ViewEventArgs args)
	{
		state = State.Charged;
		// The claimer can be null when no object matches the id, and then Update only rotates the
		// pickup.
		claimer = CoreGame.GameUtils.FindUnityGameObject(args.target.gameObjectId);
		claimerFx = claimer == null ? null : claimer.GetComponent<CharacterEffects>();		
	}
	
	public void OnViewDeploy(ViewEventArgs args)
	{
		state = State.Deployed;
	}
	
	public void OnViewCharge(ViewEventArgs args)
	{
		// Only logs; it does not change state.
		Debug.Log(string.Format("{0} deploys {1}", name, model.PowerupComponent.GetActivePowerup().id));
	}
	
	public void OnViewIdle(ViewEventArgs args) {	}
	public void OnViewAttack(ViewEventArgs args) {	}
	public void OnViewWalk(ViewEventArgs args) { }
	
	public void OnViewStunnedBegin(ViewEventArgs args) { }
	
	public void OnViewStunnedEnd(ViewEventArgs args) { }
	
	public void OnViewTeleport(ViewEventArgs args) { }
	
	public void OnViewShovedBegin(ViewEventArgs args) { }
	
	public void OnViewShovedEnd(ViewEventArgs args) { }
	
	public void OnViewProjectile(ViewEventArgs args) { }
	
	public void OnViewAttackIdle(ViewEventArgs args) {	}
	
	public void OnViewRideEnd(ViewEventArgs args) {	}
	
	public void OnViewEvadeBegin(ViewEventArgs args) { }
	
	public void OnViewEvadeEnd(ViewEventArgs args) { }
	
	public void OnViewStatModifierEnd(ViewEventArgs args) {	}
	
	public void OnViewSpawnedFrom(ViewEventArgs args) { }
	
	public void OnRemoved() { }
	#endregion ViewInterface implementation
	
	private void Update()
	{
		float rotationAmount = 0;

		// The amounts are degrees per second: 90 while waiting, 450 when charged and -90
		// otherwise. At a 0.02 s frame, 450 gives 9 degrees.
		switch(state)
		{
			case State.Waiting:
				rotationAmount = 90;
				break;
			case State.Charged:
				rotationAmount = 450;
				
				if (claimer)
				{
					// A spring lerp with strength 10 eases toward the hit anchor when
					// CharacterEffects exists, and toward the claimer's root otherwise.
					transform.position = NGUIMath.SpringLerp(transform.position, claimerFx ? claimerFx.anchorTargetHit.position : claimer.transform.position, 10, Time.deltaTime);
				}
				break;
			case State.Deployed:
				rotationAmount = -90;
				
				if (claimer)
				{
					// Once deployed, the pickup snaps exactly to the anchor instead of easing
					// toward it.
					transform.position = claimerFx ? claimerFx.anchorTargetHit.position : claimer.transform.position;
				}
				break;
			case State.Dead:
				rotationAmount = -90;
				break;
		}

		// The rotation is multiplied in each frame, so it accumulates.
		transform.rotation *= Quaternion.AngleAxis(Time.deltaTime * rotationAmount, Vector3.up);
	}
}
