// Stand-in for NGUI's tweens (NGUI is not here): a played tween goes from its start to its end over its duration in the host's frames, then runs onFinished.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay, duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	[SerializeField] float factor;
	[SerializeField] bool forward = true;
	float waited;

	/// <summary>Plays towards the end (forward) or back to the start.</summary>
	public void Play(bool forward)
	{
		this.forward = forward;
		waited = 0f;
		enabled = true;
	}

	/// <summary>Back to the start, to be played again.</summary>
	public void ResetToBeginning()
	{
		factor = 0f;
		Sample(0f);
	}

	void Update()
	{
		if ((waited += Time.deltaTime) < delay) return;
		factor = Mathf.Clamp01(factor + (duration > 0f ? Time.deltaTime / duration : 1f) * (forward ? 1f : -1f));
		Sample(factor);
		if (factor != (forward ? 1f : 0f)) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
	}

	protected abstract void Sample(float t);
	public abstract void SetStartToCurrentValue();
	public abstract void SetEndToCurrentValue();

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		var tween = go.AddMissingComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.Play(true);
		return tween;
	}
}

/// <summary>The alpha of the object's widget or panel.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	[SerializeField] float alpha = 1f;

	public float value
	{
		get { var rect = GetComponent<UIRect>(); return rect ? rect.alpha : alpha; }
		set { var rect = GetComponent<UIRect>(); if (rect) rect.alpha = value; alpha = value; }
	}

	protected override void Sample(float t) { value = Mathf.Lerp(from, to, t); }
	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		var tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		return tween;
	}
}

/// <summary>The local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Sample(float t) { transform.localScale = Vector3.Lerp(from, to, t); }
	public override void SetStartToCurrentValue() { from = transform.localScale; }
	public override void SetEndToCurrentValue() { to = transform.localScale; }
}

/// <summary>The local (or, with worldSpace, world) position; with endOffset, to is added to from.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public bool worldSpace, endOffset;

	Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void Sample(float t) { value = Vector3.Lerp(from, endOffset ? from + to : to, t); }
	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = endOffset ? value - from : value; }
}

/// <summary>Plays the tweens of its group on its object.</summary>
public class UIPlayTween : MonoBehaviour
{
	public int tweenGroup;

	public void Play(bool forward)
	{
		foreach (var tween in gameObject.GetComponents<UITweener>().Where(t => t.tweenGroup == tweenGroup)) tween.Play(forward);
	}
}
