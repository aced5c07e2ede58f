using UnityEngine;
using DG.Tweening;

/// <summary>
/// Tweens shared by the views.
/// </summary>
public static class UIHelpers
{
	/// <summary>
	/// A tween that slides the element off the screen past the given edge; it starts at once. It
	/// is kept after it ends, so PlayBackwards brings the element back and Restart hides it
	/// again. hideNow puts the element off the screen straight away.
	/// </summary>
	public static Tweener CreateHideAnchoredTween(RectTransform target, UITransitionDirection direction, float time, bool hideNow = false, string id = null)
	{
		Vector2 offset = Vector2.zero;
		switch (direction)
		{
			case UITransitionDirection.TOP:
				offset = new Vector2(0, Screen.height);
				break;
			case UITransitionDirection.BOTTOM:
				offset = new Vector2(0, -Screen.height);
				break;
			case UITransitionDirection.LEFT:
				offset = new Vector2(-Screen.width, 0);
				break;
			case UITransitionDirection.RIGHT:
				offset = new Vector2(Screen.width, 0);
				break;
		}

		Tweener tween = target.DOAnchorPos(target.anchoredPosition + offset, time).SetAutoKill(false).SetId(id);
		if (hideNow)
			tween.Complete();

		return tween;
	}
}
