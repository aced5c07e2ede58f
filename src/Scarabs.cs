/*
 * Runs a repeating scarab pass once the network-synced start time arrives. It announces, waits
 * spawnTime, shows at the start position, tweens to start plus m_endPosition over moveTime, waits
 * one second, hides, waits waitTime, and announces again. Each step is chained from the completion
 * of the previous one, using timers owned by this object.
 */
using System;
using DG.Tweening;
using EltaDex.Utils;
using UnityEngine;

public class Scarabs : MonoBehaviour, IGameEvent
{
    public float spawnTime = 2f;
    public Transform moveTransform;
    public GameObject spriteContainer; 
	public float moveTime;
    public float waitTime = 1f;
    private bool m_isRunning;
    private Vector3 m_startPosition;
    private bool m_isCleared;
	private double m_startTime = -1.0;
    public Vector3 m_endPosition;

    private void OnEnable()
    {
		m_isCleared = false;
		this.On<RaceEvent>("RACE_SYNC_OBJECTS_WITH_TIME", e => { m_startTime = e.networkTime; });
    }

    private void OnDisable()
    {
        this.UnsubscribeAll();
    }

    private void Start()
    {
        this.Init();
    }

    private void Update()
    {
        // Only the start moment is synced: time already past it is not caught up, so a client that
        // starts late begins its cycle from the announcement.
        if(!this.m_isRunning && this.m_startTime >= 0.0 && PhotonNetwork.time >= this.m_startTime)
        {
			this.m_isRunning = true;
			this.Appear();
        }
    }

    private void Init()
    {
        this.m_startPosition = moveTransform.localPosition;
        this.moveTransform.localPosition = this.m_startPosition;
        this.spriteContainer.SetActive(false);
    }

    private void Appear()
    {
        LevelDesignEvent.Emit("EGYPT_SCARAB_WILL_APPEAR", transform, spawnTime);

        Timer.Wait(this.spawnTime).Owner(this).OnComplete(delegate
        {
            if (this.moveTransform == null || this.spriteContainer == null)
            {
                return;
            }
			this.moveTransform.localPosition = this.m_startPosition;
			this.spriteContainer.SetActive(true);
            LevelDesignEvent.Emit("EGYPT_SCARAB_APPEARED", this.moveTransform.transform);
            this.Move();
        }).Start();
    }

    private void Move()
    {
		// m_endPosition is an offset added to the start position, not an absolute target.
		this.moveTransform.DOLocalMove(this.m_startPosition + this.m_endPosition, this.moveTime).
			SetEase(Ease.Linear).
			SetId("Level").
			OnComplete(()=> 
			{ 
				Timer.Wait(1f).Owner(this).OnComplete(new Action(this.Disappear)).Start();
		});
    }

    private void Disappear()
    {
        if (this.moveTransform == null)
        {
            return;
        }
        LevelDesignEvent.Emit("EGYPT_SCARAB_DISAPPEARED", this.moveTransform.transform);
        this.spriteContainer.SetActive(false);
        // One cycle lasts spawnTime + moveTime + 1 + waitTime seconds, for example 2 + 3 + 1 + 1 =
        // 7 with moveTime 3.
        Timer.Wait(waitTime).Owner(this).OnComplete(new Action(this.Appear)).Start();
    }

	void OnDestroy ()
	{
        if (this.m_isCleared)
        {
            return;
        }

        // Stops every pending step of the cycle, then sends STOP_ALL for particle effects on the
        // moving part and on this object.
        Timer.StopOwnedBy(this);

        if (this.moveTransform != null)
        {
			ParticleFXEvent.Emit("STOP_ALL", this.moveTransform.gameObject);
        }
		ParticleFXEvent.Emit("STOP_ALL", this.gameObject);

        this.m_isCleared = true;
	}
}
