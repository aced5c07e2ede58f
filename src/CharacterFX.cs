/*
 * Runs DOTween colour and alpha effects over every SpriteRenderer under the character's animator
 * object. OnAwake loads the parts, which Blink, StopBlink and FadeTo then index without null
 * checks. Blink and Colorize build one tween per part on first use, keep it with
 * SetAutoKill(false) and restart it afterwards, while FadeTo makes a new tween on every call. All
 * of these tweens carry the "CharacterFX" id that OnDestroy searches by.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

[DefaultExecutionOrder(3)]
public class CharacterFX : CharacterBehaviour
{
	public SpriteRenderer[] parts;
	private Tweener[] tweenersFade;
	private Tweener[] tweenersColor;

	public override void OnAwake()
	{
		LoadPartsFromObject(m_character.Animator.gameObject);
	}

	public void LoadPartsFromObject(GameObject o)
	{
		// Inactive children are included. Both tweener arrays are rebuilt at the new length, so
		// tweens cached by an earlier load are not reused.
		parts = o.GetComponentsInChildren<SpriteRenderer>(true);

		tweenersFade = new Tweener[parts.Length];
		tweenersColor = new Tweener[parts.Length];
	}

	public void Blink(float duration)
	{
		for (int i = 0; i < parts.Length; i++)
		{
			// Each leg lasts duration / 4 over four yoyo loops, so for a duration of 1 second
			// alpha goes to 0.3 and back twice, 0.25 s per leg.
			if (tweenersFade[i] == null)
				tweenersFade[i] = parts[i].DOFade(0.3f, duration / 4f).SetEase(Ease.OutQuart).SetLoops(4, LoopType.Yoyo).SetAutoKill(false).SetId("CharacterFX");
			else
				tweenersFade[i].Restart(true);
		}
	}

	public void StopBlink()
	{
		for (int i = 0; i < parts.Length; i++)
		{
			if (tweenersFade[i] != null && tweenersFade[i].IsPlaying())
				tweenersFade[i].Complete();
		}
	}

	public void FadeTo(float value, float time)
	{
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].DOFade(value, time).SetEase(Ease.Linear).SetId("CharacterFX");
		}
	}

	public void Colorize(float duration, Color color)
	{
		if (parts == null || parts.Length == 0) 
			return;

		for (int i = 0; i < parts.Length; i++)
		{
			// A negative duration sets the colour at once, without touching the cached colour
			// tween for that part.
			if (duration < 0f)
			{
				parts[i].color = color;
				continue;
			}

			// A cached tweener is retargeted to this call's colour and duration, then restarted
			// from the current colour.
			if (tweenersColor[i] == null)
				tweenersColor[i] = parts[i].DOColor(color, duration).SetAutoKill(false).SetId("CharacterFX");
			else
				tweenersColor[i].ChangeEndValue(color, duration, true).Restart(true);
		}
	}

	void OnDestroy()
	{
		// This kills the tweens with the "CharacterFX" id that target this character's parts.
		// Kill(true) completes them first.
		List<Tween> tweens = DOTween.TweensById("CharacterFX");

		if (tweens != null)
		{
			for (int i = 0; i < tweens.Count; i++)
			{
				if (parts != null && System.Array.IndexOf(parts, tweens[i].target) >= 0)
					tweens[i].Kill(true);
			}
		}
	}
}
