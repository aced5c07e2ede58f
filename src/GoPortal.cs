/*
 * Runs the synchronized race start countdown on the portal. A COUNTDOWN_STARTED race event
 * activates the object and sets the start to 2.5 seconds after the event's network time. The
 * coroutine then fades in the eyes and waits until PhotonNetwork.time reaches that moment. After
 * that it lights one countdown sprite per second, emitting step events, and finally emits
 * RACE_STARTED.
 */
using System.Collections;
using DashLegends;
using DG.Tweening;
using EltaDex.Utils;
using UnityEngine;

public class GoPortal : MonoBehaviour, IGameEvent
{
	public SpriteRenderer[] countdownSprites;

	public SpriteRenderer eyesSprite;

	public Transform goPortalCenter;

	private static GoPortal s_instance = null;

	private bool eyesVisible;

	private double m_startCountdownAtTime;

	private void Awake()
	{
		// Only one static instance is kept: a newer component destroys the previous one, so Get
		// returns the latest.
		if (s_instance != null)
			Destroy(s_instance);

		s_instance = this;

		this.On<RaceEvent>("COUNTDOWN_STARTED", delegate(RaceEvent e)
		{
			gameObject.SetActive(true);
			// Every client compares against the same Photon clock, so offsetting the event's time
			// makes them start lighting together.
			m_startCountdownAtTime = e.networkTime;m_startCountdownAtTime += 2.5f;

			StartCoroutine("Race_Countdown");
		});
	}

	public void OnEnable()
	{
		foreach (SpriteRenderer renderer in countdownSprites)
		{
			renderer.color = new Color(1f, 1f, 1f, 0f);
		}

		eyesSprite.color = new Color(1f, 1f, 1f, 0f);
		// The event handler activates the object before it assigns the start time, so this reset
		// runs first and does not clear the new value.
		m_startCountdownAtTime = -1d;
    }

	public void OnDestroy()
	{
		StopCoroutine("Race_Countdown");
		this.UnsubscribeAll();
	}

	public static GoPortal Get()
	{
		return s_instance;
	}

	public void ShowLight(int idx, float time = 2f)
	{
		// idx is 1-based: light n uses element n-1.
		if (idx > countdownSprites.Length)
			return;

		SpriteRenderer sprite = countdownSprites[idx - 1];
		if (sprite == null)
			return;
		
		// The fade starts only from full transparency, so repeated calls don't restart it.
		if (sprite.color.a == 0f)
			sprite.DOFade(1, time);
	}

	public void HideLight(int idx, float time = 2f)
	{
		if (idx > countdownSprites.Length)
			return;

		SpriteRenderer sprite = countdownSprites[idx - 1];
		if (sprite == null)
			return;

		sprite.DOFade(0, time);
	}

	public void ShowEyes()
	{
		// Nothing in this class clears the flag, so the eyes fade in once per component.
		if (eyesVisible)
			return;

		eyesVisible = true;
		eyesSprite.DOFade(1f, 2.0f);
	}

	private IEnumerator Race_Countdown()
	{
		gameObject.SetActive(true);

		ShowEyes();
		
		while (m_startCountdownAtTime - PhotonNetwork.time > 0)
			yield return null;
		
		// With TIME_COUNTDOWN = 3, i goes 3, 2, 1 and lights 1, 2, 3. ALMOST_READY fires with the
		// last step, one second before RACE_STARTED.
		int i = Globals.TIME_COUNTDOWN;
		while (i > 0)
		{
			ShowLight((Globals.TIME_COUNTDOWN - i) + 1);

			RaceEvent.Emit("COUNTDOWN_STEP");

			if (i == 1)
				RaceEvent.Emit("COUNTDOWN_ALMOST_READY");

			yield return new WaitForSeconds(1f);
			i--;
		}

		RaceEvent.Emit("RACE_STARTED");
	}
}
