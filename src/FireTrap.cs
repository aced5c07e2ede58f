/*
 * Arms a delayed fire hazard: Toggle shows the sparks, then after triggerDelay seconds activates
 * the kill box, and both start hidden. Its timers are owned by this object and are stopped once,
 * on race end or on destroy.
 */
using UnityEngine;
using EltaDex.Utils;


public class FireTrap : ColliderTrigger, IGameEvent
{
	public Transform killBox;
	public float triggerDelay = 2f;
	public GameObject sparksParticle;
	private bool IsCleared;

	void Awake()
	{
		killBox.gameObject.SetActive(false);
		sparksParticle.SetActive(false);
	}

	void OnEnable()
	{
		IsCleared = false;
		this.On<RaceEvent>("RACE_IS_ENDING", e => { Clear(); });
	}

	void OnDisable()
	{
		this.UnsubscribeAll();
	}

	public override void Toggle()
	{
		if(this.IsEnabled) return;
		
		sparksParticle.SetActive(true);
		
		Timer.Wait(triggerDelay).Owner(this).OnComplete(()=>
		{
			killBox.gameObject.SetActive(true);
		}).Start();
	}

	private void Clear()
	{
		if (IsCleared)
		{
			return;
		}
		Timer.StopOwnedBy(this);
		this.IsCleared = true;
	}

	void OnDestroy ()
	{
		this.Clear();
	}
}
