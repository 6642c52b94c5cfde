/*
 * Shows a countdown marker where a bonus will spawn. Init reads the spawn task, starts a timer,
 * picks a projector material whose name matches the task's icon parameter, positions the object
 * and optionally creates a UI widget. FixedUpdate counts the timer down, feeds the remaining
 * fraction to the widget and destroys both at zero. LateUpdate keeps the widget over the anchor
 * and hides it when the anchor leaves the game camera's view. Init has to run first because the
 * updates use the cameras and timers it sets.
 */
using UnityEngine;
using CoreGame;
using Lanes;
using System.Linq;
using Common;
using System;

public class PickupAnticipation : MonoBehaviour
{
	[Comment("All optional")]
	public UnityEngine.GameObject uiPrefab;
	public Transform anchor;
	public Projector projector;
	public Material[] projectorMaterials;

	private Camera cameraUI;
	private Camera cameraGame;
	private PickupAnticipationUI ui;

	private float time;
	private float startTime;

	public void Init(Messages.PlayerCommand serverCommand, Common.Globals globals)
	{
		var task = GameManager.Instance.GetSimulation().GetSpawnBonusTask(serverCommand.key);

		// The shorter of the two times wins, so originalTime 5 with charge 3 gives a 3 second
		// countdown.
		time = startTime = Math.Min(task.originalTime, task.description.stats.charge);

		if (projector && projectorMaterials.Length > 0)
		{
			var iconName = Parameter.ParseString(task.description.active.parameters, "icon", string.Empty);
			var material = projectorMaterials.FirstOrDefault((m) => m.name == iconName);

			if (material)
			{
				projector.material = material;
			}
		}

		this.transform.position = CoreGame.GameUtils.GetPosition(globals, serverCommand.posx, serverCommand.laneId);

		if (uiPrefab)
		{
			cameraUI = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Ui menus"));
			cameraGame = NGUITools.FindCameraForLayer(gameObject.layer);
			ui = NGUITools.AddChild(cameraUI.transform.parent.gameObject, uiPrefab).GetComponent<PickupAnticipationUI>();
			ui.SetIcon(task.description.stats.name);
		}
	}

	private void FixedUpdate()
	{
		time -= Time.fixedDeltaTime;

		if (ui)
		{
			// The fraction goes from 1 toward 0; with 1.5 of 3 seconds left the widget receives
			// 0.5.
			ui.SetValue(Mathf.Clamp01(time / startTime));
		}

		if (time <= 0)
		{
			if (ui)
			{
				Destroy(ui.gameObject);
			}

			Destroy(gameObject);
		}
	}

	private void LateUpdate()
	{
		if (ui && anchor)
		{
			var pos = cameraGame.WorldToViewportPoint(anchor.position);
			var inViewport = InViewport(pos);

			if (inViewport)
			{
				// The viewport z is the distance from the UI camera, and the negated camera z
				// places the widget on the z = 0 plane when that camera looks along the z axis.
				pos.z = -cameraUI.transform.position.z;
				ui.transform.position = cameraUI.ViewportToWorldPoint(pos);
			}

			ui.gameObject.SetActive(inViewport);
		}
	}

	/// <summary>
	/// Requires a point in front of the camera and strictly inside the 0..1 viewport range on both
	/// axes.
	/// </summary>
	private bool InViewport(Vector3 pos)
	{
		return pos.z > 0 && pos.x > 0 && pos.x < 1 && pos.y > 0 && pos.y < 1;
	}
}
