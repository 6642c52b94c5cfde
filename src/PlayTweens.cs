using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The NGUI tweens of a group (tweenGroup) on an object and below it.
/// </summary>
public static class PlayTweens
{
	/// <summary>
	/// Plays the group's tweens from their start.
	/// </summary>
	public static void ResetAndPlay(GameObject go, int group)
	{
		foreach (UITweener tween in Tweens(go, group))
		{
			tween.ResetToBeginning();
			tween.Play(true);
		}
	}

	/// <summary>
	/// Puts the group's tweens back at their start, without playing them.
	/// </summary>
	public static void ResetTweens(GameObject go, int group)
	{
		foreach (UITweener tween in Tweens(go, group))
		{
			tween.ResetToBeginning();
			tween.enabled = false;
		}
	}

	/// <summary>
	/// The seconds until the last of the group's tweens (all of them without a group) ends: its
	/// delay plus its duration; 0 with no tween.
	/// </summary>
	public static float getLongestDuration(GameObject go, int group = -1)
	{
		return Tweens(go, group).Select(tween => tween.delay + tween.duration).DefaultIfEmpty(0f).Max();
	}

	static IEnumerable<UITweener> Tweens(GameObject go, int group)
	{
		return go.GetComponentsInChildren<UITweener>(true).Where(tween => group < 0 || tween.tweenGroup == group);
	}
}
