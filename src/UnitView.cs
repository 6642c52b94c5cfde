using System.Collections;
using Common;
using UnityEngine;

/// <summary>
/// The view of a unit, an invoker, a tower or a break bonus: it stands where its model is, hands
/// the model to its bars (CharacterUI) and to taps (ModelConnection), shoots the projectiles of the
/// model's shots (projectilePrefab), resets its power bar when an attack goes idle, and leaves the
/// scene timeToDestroy seconds after the model is destroyed (back to the pool).
/// </summary>
public class UnitView : MonoBehaviour, ViewInterface
{
	public UnityEngine.GameObject projectilePrefab;
	public float timeToDestroy = 1f;

	private Common.GameObject model;

	public void OnViewStart(ViewEventArgs args)
	{
		model = args.target;
		var connection = GetComponent<ModelConnection>();
		if (connection)
		{
			connection.model = model;
		}
		var effects = GetComponent<CharacterEffects>();
		if (effects)
		{
			effects.isDestroyed = false;
		}
		Update();
		var ui = GetComponent<CharacterUI>();
		if (ui)
		{
			ui.SetModel(model);
		}
	}

	private void Update()
	{
		if (model != null)
		{
			transform.position = CoreGame.GameUtils.GetPosition(GameManager.Instance.Globals, model.posx, model.lane);
		}
	}

	public void OnViewDestroyed(ViewEventArgs args)
	{
		var effects = GetComponent<CharacterEffects>();
		if (effects)
		{
			effects.isDestroyed = true;
		}
		StartCoroutine(RemoveFromScene());
	}

	IEnumerator RemoveFromScene()
	{
		yield return new WaitForSeconds(timeToDestroy);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A shot flies to the target's view, or to where the target was when it has none.
	/// </summary>
	public void OnViewProjectile(ViewEventArgs args)
	{
		if (!projectilePrefab)
		{
			return;
		}
		var projectile = (UnityEngine.GameObject)Instantiate(projectilePrefab);
		projectile.transform.position = transform.position;
		var target = CoreGame.GameUtils.FindUnityGameObject(args.target.gameObjectId);
		projectile.GetComponent<ProjectileController>().Setup(target
			? new ProjectileData(args, gameObject, target, args.target)
			: new ProjectileData(args, gameObject, args.lane, args.position));
	}

	public void OnViewAttackIdle(ViewEventArgs args)
	{
		var ui = GetComponent<CharacterUI>();
		if (ui)
		{
			ui.OnViewAttackIdle();
		}
	}

	public void OnViewBonusActivate(ViewEventArgs args) { }
	public void OnViewDeploy(ViewEventArgs args) { }
	public void OnViewCharge(ViewEventArgs args) { }
	public void OnViewIdle(ViewEventArgs args) { }
	public void OnViewAttack(ViewEventArgs args) { }
	public void OnViewWalk(ViewEventArgs args) { }
	public void OnViewStunnedBegin(ViewEventArgs args) { }
	public void OnViewStunnedEnd(ViewEventArgs args) { }
	public void OnViewTeleport(ViewEventArgs args) { }
	public void OnViewShovedBegin(ViewEventArgs args) { }
	public void OnViewShovedEnd(ViewEventArgs args) { }
	public void OnViewRideEnd(ViewEventArgs args) { }
	public void OnViewEvadeBegin(ViewEventArgs args) { }
	public void OnViewEvadeEnd(ViewEventArgs args) { }
	public void OnViewStatModifierEnd(ViewEventArgs args) { }
	public void OnViewSpawnedFrom(ViewEventArgs args) { }
	public void OnRemoved() { }
}
