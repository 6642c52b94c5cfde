/*
 * Flies a badge toward a target and, when its position tween ends, switches the linked
 * BadgeRanking to its New variant with a sparkle. SetFlightPosition aims every child position
 * tween at the target's world position. SetBadge links the badge and hooks the sparkle to the
 * first position tween's finish. Fly starts the flight tweens.
 */
using UnityEngine;

public class BadgeRankingFlying : MonoBehaviour
{
    public GameObject  glowFx;

    public UIPlayTween tweenersOnFlight;

    BadgeRanking badge;

    void Awake()
    {
        if (glowFx)
            glowFx.SetActive(false);
    }

    /// <summary>
    /// Each tween starts from where the object is now in world space and ends at the target's
    /// absolute position, not at an offset from it.
    /// </summary>
    internal void SetFlightPosition(Transform t)
    {
        foreach (var tw in this.GetComponentsInChildren<TweenPosition>(true))
        {
            tw.worldSpace = true;
            tw.SetStartToCurrentValue();
            tw.endOffset = false;
            tw.to = t.position;
        }
    }

    internal void Fly(RankTag upgradeTag = null)
    {
        tweenersOnFlight.Play(true);
    }

    internal void Glow()
    {
        if (glowFx)
            glowFx.SetActive(true);
    }

    void Sparkle()
    {
        if (badge)
        {
            badge.Type = BadgeRanking.TypeEnum.New;
            badge.Sparkle();
        }
    }

    internal void SetBadge(BadgeRanking badgeRanking)
    {
        this.badge = badgeRanking;

        var tw = this.GetComponentInChildren<TweenPosition>(true);

        if (tw)
        {
            EventDelegate.Add(tw.onFinished, Sparkle);
        }
    }

    internal void SetRankTag(RankTag rankTagController)
    { }
}
