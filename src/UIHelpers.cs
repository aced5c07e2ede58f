using UnityEngine;
using DG.Tweening;

/// <summary>
/// Tweens shared by the views.
/// </summary>
public static class UIHelpers
{
	/// <summary>
	/// A tween that slides the element off the screen past the given edge. It is kept after it
	/// ends, so Restart hides the element again and PlayBackwards brings it back. It waits paused
	/// unless play is set, which starts the slide at once.
	/// </summary>
	public static Tweener CreateHideAnchoredTween(RectTransform target, UITransitionDirection direction, float time, bool play = false, string id = null)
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
		if (!play)
			tween.Pause();

		return tween;
	}
}
