/*
 * Serializable bag of inspector-set options for how one attack looks and sounds. It covers the hit
 * effect and the anchor it attaches to, the projectile and its sound, a ground effect with where
 * and on whom it spawns, a charge effect, and lists of transforms that track or look at the hit
 * anchor. It has no behavior of its own.
 */
using System;
using System.Collections.Generic;
using Lanes;
using UnityEngine;

[Serializable]
public class AttackData : System.Object {

    public enum HitAnchor{
        AnchorHit,
        AnchorFX,
        AnchorHead,
        AnchorExtra
    }

    public enum GroundEffectPosition{
        Self,
        Position,
        BestTarget
    }

    public bool hitUseScale; //to hit fx
    public bool hitRotationIndependent; //hit fx
    public AudioClip hitSound;
    public AudioSource hitAudioSource;
    public GameObject hit;
    public GameObject projectile;
    public GameObject groundEffect;
    public bool spawnProjectileOnCharge = true;
    public bool spawnGroundEffectOnAllTargets = false;
    public GroundEffectPosition spawnGroundEffectPosition = GroundEffectPosition.BestTarget;
    public Transform anchor;
    public Transform anchorAlt;
    public AudioClip projectileSound;
    public string chargeEffect;
    public bool hitFxEndsWithModifier = true;
    public List<TrackTransform> trackHitAnchor;
    public List<LookAtTransform> lookAtHitAnchor;
    public bool losePermanentEffect = false;
        
    public HitAnchor hitAnchor = HitAnchor.AnchorHit;
    /// <summary>
    /// Shown read-only in the inspector, so edits go through the content data rather than the
    /// prefab.
    /// </summary>
    [ReadOnly, Comment("From metacontent")]
    public string HitEffect;
}
