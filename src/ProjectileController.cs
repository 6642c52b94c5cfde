/*
 * Flies a projectile toward a target or a lane position. ProjectileData describes one flight: its
 * speed comes from the event's "speed" parameter, plus either a live target or a fixed lane spot
 * for a deliberate orphan. ProjectileController stays disabled until Setup, then moves at constant
 * speed toward the target's hit anchor each Update. If the target dies it flies on to the last
 * position seen. A flight ends on arrival, on overshoot, or after one lane length. Setup calls
 * made during a flight are queued, and each ending starts the next one, or triggers impact
 * destruction unless a Hook is attached.
 */
using System;
using System.Collections.Generic;
using InGame.View;
using UnityEngine;

class ProjectileData {
    public float speed;
    public GameObject origin;
    public GameObject target;
    public Common.GameObject gameTarget;
    public int lane;
    public float posx;
    public bool deliberateOrphan;
    public Vector3 targetPos;
    
    public ProjectileData(Common.ViewEventArgs args, GameObject origin, GameObject target, Common.GameObject gameTarget){
        this.speed = args.parameters["speed"];
        this.origin = origin;
        this.lane = gameTarget.lane;
        this.posx = gameTarget.posx;
        this.target = target;
        this.gameTarget = gameTarget;
        this.deliberateOrphan = false;
        this.targetPos = target.transform.position;
    }
    
    public ProjectileData(Common.ViewEventArgs args, GameObject origin, int lane, float posx){
        this.speed = args.parameters["speed"];
        this.origin = origin;
        this.lane = lane;
        this.posx = posx;
        this.target = null;
        this.gameTarget = null;
        this.deliberateOrphan = true;
    }
}

class ProjectileController : MonoBehaviour {
    private List<ProjectileData> chainData;
    internal ProjectileData data;
    
    private Vector3 initialPos;
    private float maxDistance;
    private bool started = false;
    
    /// <summary>
    /// The target's last hit position while alive; the projectile heads here after it dies.
    /// </summary>
    private Vector3 deadTargetPos = Vector3.zero;
    private bool gotoDeadTargetPos = false;
    
    private void Awake(){
        // Update must not run before Setup supplies data.
        enabled = false;
    }
    
    private void Start() {
        started = true;
    }
    
    private void Update () {
        Vector3 targetHitPos = GetTargetHitPos();
        Vector3 deltaPos;
        // On the first frame the target is lost, the latch is set and this step heads for the last
        // known position. Later frames get that position from GetTargetHitPos and the arrival
        // checks in the other branch.
        if(!gotoDeadTargetPos && !data.deliberateOrphan && IsOrphan()) {
            gotoDeadTargetPos = true;
            Vector3 t = deadTargetPos - transform.position;
            // The speed's sign is ignored; only its magnitude sets the step.
            deltaPos = t.normalized * Math.Abs(data.speed) * Time.deltaTime;
        } else {
            Vector3 t = targetHitPos - transform.position;
            deltaPos = t.normalized * Math.Abs(data.speed) * Time.deltaTime;
            // Ends once within about 0.71 units, the square root of 0.5.
            if(t.sqrMagnitude < .5f){
                StartDestroy();
            } else if(deltaPos.sqrMagnitude > t.sqrMagnitude) {
                deltaPos = t;
                StartDestroy();
            } else {
                Vector3 d = transform.position - initialPos;
                // The range is measured from where the latest Setup ran.
                if(d.sqrMagnitude > maxDistance*maxDistance) {
                    StartDestroy();
                }
            }
        }

        Vector3 targetPosition = transform.position + deltaPos;

        transform.LookAt(targetPosition);

        // Refreshed only while the target is alive, so it freezes at the last valid spot.
        if(!IsOrphan()){
            deadTargetPos = targetHitPos;
        }
        transform.position = targetPosition;
    }

    private bool IsOrphan(){
        // True when the target object is gone or its game object has no health left.
        return data.target == null || data.gameTarget.health <= 0;
    }

    private void StartDestroy(){
        if(chainData != null && chainData.Count > 0){
            // Clearing data makes Setup adopt the queued flight as current instead of queueing it
            // again.
            data = null;
            gotoDeadTargetPos = false;
            Setup(chainData[0]);
            chainData.RemoveAt(0);
        } else if(!gameObject.GetComponent<Hook>()){
            NGUITools.AddMissingComponent<AutoDestroyOnProjectileImpact>(gameObject).OnImpact();
        }
    }

    private Vector3 GetTargetHitPos(){
        Common.Globals globals = GameManager.Instance.Globals;
        // Priority order: the latched last position, then a deliberate orphan's lane spot, then a
        // point one lane length ahead for a lost target, else the target's hit anchor or its
        // transform.
        if (gotoDeadTargetPos){
            return deadTargetPos;
        } else if (data.deliberateOrphan){
            return CoreGame.GameUtils.GetPosition(globals, data.posx, data.lane);
        } else if (IsOrphan()){
            return transform.position + transform.forward*globals.laneLength;
        } else {
            CharacterEffects effects = data.target.GetComponent<CharacterEffects>();
            return effects != null && effects.anchorTargetHit != null ? effects.anchorTargetHit.position : data.target.transform.position;
        }
    }

    public void Setup(ProjectileData data){
        if (!started) {
            // Setup can arrive before Unity calls Start, so Start is run here to keep started
            // accurate.
            Start();
        }
        // Only the first data becomes the current flight; later ones wait in the queue.
        if(this.data == null){
            this.data = data;
        } else {
            if(chainData == null){
                chainData = new List<ProjectileData>();
            }
            chainData.Add(data);
        }

        // Seeds the fallback position from this data's target, or from its lane spot when there is
        // no living target.
        if(data.target && data.gameTarget.health > 0){
            CharacterEffects effects = data.target.GetComponent<CharacterEffects>();
            deadTargetPos = effects != null && effects.anchorTargetHit != null ? effects.anchorTargetHit.position : data.target.transform.position;
        } else {
            deadTargetPos = CoreGame.GameUtils.GetPosition(GameManager.Instance.Globals, data.posx, data.lane);
        }

        enabled = true;
        // Each Setup restarts range measurement from the current position.
        initialPos = transform.position;
        maxDistance = GameManager.Instance.Globals.laneLength;
    }
}
