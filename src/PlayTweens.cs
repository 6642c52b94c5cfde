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

	static IEnumerable<UITweener> Tweens(GameObject go, int group)
	{
		return go.GetComponentsInChildren<UITweener>(true).Where(tween => tween.tweenGroup == group);
	}
}
