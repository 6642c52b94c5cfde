/*
 * Shows a control bonus pickup whose control swings between the two teams. OnViewStart reads the
 * model's bonus, picks the projector material named after the active powerup's icon, broadcasts
 * the start and places the view on its lane. While the state is Waiting or Charged, Update turns
 * the bonus's signed control into a 0..1 value from the player's side, broadcasts it and slides
 * the area texture. Every frame, Update also tints the projector by who holds the bonus. The view
 * events move the state on to Charged, Deployed and Dead, and Dead hides the object after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ControlBonusView : MonoBehaviour, Common.ViewInterface {
    /// <summary>
    /// Seconds between the destroyed event and deactivating the object.
    /// </summary>
    public float timeToDestroy;

    public GameObject barPrefab;
    public Projector projector;
    /// <summary>
    /// Searched by name against the icon parameter; with no match the projector keeps its current
    /// material.
    /// </summary>
    public Material[] projectorMaterials;

    public Color neutral;
    public Color playerControlled;
    public Color enemyControlled;
    
    private Common.GameObject model;
    private Common.ControlBonus bonus;
    private GameManager gameManager;

    [Header("Change colors")]
    [Lanes.Comment("Need to have the AnimateProjectorMaterial (even if you don't animate anything), as it instances the material to work with")]
    public AnimateProjectorMaterial areaMaterial;
    /// <summary>
    /// Maps normalized control to the blend factor between the red and blue texture offsets.
    /// </summary>
    public AnimationCurve controlCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public string controlTexture = "_TintTexture";
    public Vector2 blueControlsOffset = new Vector2(0, -0.5f);
    public Vector2 redControlsOffset = new Vector2(0, 0.5f);

    private State state;
    /// <summary>
    /// Latches true the first time control leaves the midpoint and is never reset here.
    /// </summary>
    private bool touched;

    private enum State {
        Waiting,
        Charged,
        Deployed,
        Dead
    }
    
    /// <summary>
    /// Valid only after OnViewStart has set gameManager.
    /// </summary>
    Common.Globals Globals {
        get { return gameManager.Globals; }
    }
    
    public void OnViewStart(Common.ViewEventArgs args) {
        if (gameManager == null) {
            gameManager = FindObjectOfType<GameManager>();
        }
        model = args.target;
        // Null when the bonus component is not a ControlBonus, and Update reads it unchecked.
        bonus = model.BonusComponent as Common.ControlBonus;
        string iconName = Icon;
        if (projectorMaterials.Length > 0) {
            Material m = projectorMaterials.FirstOrDefault(mm => mm.name == iconName);
            if (m) {
                projector.material = m;
            }
        }
        Messenger<string>.Broadcast(MessengerEventsEnum.PICKUP_CONTROL_START, iconName);
        transform.position = CoreGame.GameUtils.GetPosition(Globals, model.posx, model.lane);
        state = State.Waiting;
    }

    string Icon {
        // The active powerup's "icon" parameter, or empty when it has none.
        get { return Common.Parameter.ParseString(model.PowerupComponent.GetActivePowerup().parameters, "icon", string.Empty); }
    }
    
    IEnumerator RemoveFromScene() {
        yield return new WaitForSeconds(timeToDestroy);
        // Deactivates rather than destroys the object.
        gameObject.SetActive(false);
    }
    
    public void OnViewDestroyed(Common.ViewEventArgs args) {
        state = State.Dead;
        StartCoroutine(RemoveFromScene());
    }

    public void OnViewBonusActivate(Common.ViewEventArgs args) {
        state = State.Charged;
    }

    public void OnViewDeploy(Common.ViewEventArgs args) {
        state = State.Deployed;
        Messenger<BoostData>.Broadcast(MessengerEventsEnum.PICKUP_CONTROL_ACTIVATE, new BoostData {
            icon = Icon,
            team = model.team,
            time = Common.Parameter.ParseFloat(model.PowerupComponent.GetActivePowerup().parameters, "time", 0f)
        });
        // Tracked only when the player's own team deploys the bonus.
        if (model.team == GameManager.Instance.GetPlayerTeam()) {
            string eventName = "battle_event";
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("mode_id", GameManager.NextGameMode.ToString());
            list.Add("battle_id", GameManager.Instance.BattleId);
            list.Add("object_id", gameObject.name);
            TrackingClient.trackCustomEvent(eventName, list, null);
        }
    }

    public void OnViewCharge(Common.ViewEventArgs args) {
    }
    
    public void OnViewIdle(Common.ViewEventArgs args) {
    }
    
    public void OnViewAttack(Common.ViewEventArgs args) {
        GameObject target = CoreGame.GameUtils.FindUnityGameObject(args.target.gameObjectId);
        // A missing "depth" parameter means depth 0; the value is truncated to an int.
        int depth = (int) (!args.parameters.ContainsKey("depth") ? 0 : args.parameters["depth"]);
        string hitFx = Common.Parameter.ParseString(model.PowerupComponent.GetPowerup(args.powerType, depth).parameters,
            "hitFx", string.Empty);
        CharacterEffects targetEffects = target.GetComponent<CharacterEffects>();
        // The hit effect is added only when the target has live CharacterEffects and the powerup
        // names a hitFx.
        if (targetEffects != null && !targetEffects.isDestroyed && !string.IsNullOrEmpty(hitFx)) {
            targetEffects.AddHitEffect(hitFx, args.powerId, false);
        }
    }

    public void OnViewWalk(Common.ViewEventArgs args) {
    }
    
    public void OnViewStunnedBegin(Common.ViewEventArgs args) {
    }

    public void OnViewStunnedEnd(Common.ViewEventArgs args) {
    }

    public void OnViewTeleport(Common.ViewEventArgs args) {
    }

    public void OnViewShovedBegin(Common.ViewEventArgs args) {
    }

    public void OnViewShovedEnd(Common.ViewEventArgs args) {
    }

    public void OnViewProjectile(Common.ViewEventArgs args) {
    }

    public void OnViewAttackIdle(Common.ViewEventArgs args) {
    }

    public void OnViewRideEnd(Common.ViewEventArgs args) {
    }

    public void OnViewEvadeBegin(Common.ViewEventArgs args) {
    }

    public void OnViewEvadeEnd(Common.ViewEventArgs args) {
    }

    public void OnViewStatModifierEnd(Common.ViewEventArgs args) {
    }
    
    public void OnViewSpawnedFrom(Common.ViewEventArgs args) {
    }
    
    public void OnRemoved() {    
    }
    

    private void Update() {
        // A zero control time skips the block, which keeps the division below from dividing by
        // zero; the tint still updates.
        if (bonus.ControlTime != 0f) {
            switch (state) {
                case State.Waiting:
                case State.Charged:
                    // Maps control from -ControlTime..+ControlTime onto 0..1. With ControlTime 10
                    // and CurrentControl 5 this gives 15/20 = 0.75.
                    float normalizedControl = (bonus.CurrentControl + bonus.ControlTime) / (2f * bonus.ControlTime);
                    if(!touched) {
                        touched = normalizedControl != .5f;
                    }
                    // Kept as is for a Red player and mirrored otherwise, so the 0.75 example
                    // becomes 0.25 for a Blue player.
                    normalizedControl = gameManager.GetPlayerTeam() == Common.PlayerTeam.Red ? normalizedControl : 1f - normalizedControl;
                    Messenger<float>.Broadcast(MessengerEventsEnum.PICKUP_CONTROL_UPDATE, normalizedControl);
                    if (areaMaterial && areaMaterial.Material) {
                        // 0 gives the red offset and 1 the blue one, after the curve is applied.
                        areaMaterial.Material.SetTextureOffset(controlTexture, Vector2.Lerp(redControlsOffset, blueControlsOffset, controlCurve.Evaluate(normalizedControl)));
                    }
                    break;
                // Deployed and Dead leave the texture offset where it last was.
                case State.Deployed:
                    break;
                case State.Dead:
                    break;
            }
        }
        SetProjectorColor();
    }

    void SetProjectorColor() {
        // Neutral while nobody holds the bonus; otherwise player or enemy colour by comparing the
        // custodian's team with the player's.
        projector.material.color = bonus.Custodian != null ? (bonus.Custodian.team != gameManager.GetPlayerTeam() ? enemyControlled : playerControlled) : neutral;
    }
}
