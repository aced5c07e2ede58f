using EltaDex.Utils;
using UnityEngine;

/// <summary>
/// Base for obstacles that wait for the shared race start time before running.
/// </summary>
public class NetworkTriggeredBehaviour : MonoBehaviour, IGameEvent
{
	protected bool m_isRunning;
	protected double m_startTime = -1.0;
	protected float startLocalTime = -1f;
	protected float networkStartTimeDiff = -1f;

	private void Awake()
	{
		this.OnAwake();
	}

	private void OnEnable()
	{
		// Each sync overwrites the start time; the start check reads the latest value.
		this.On<RaceEvent>("RACE_SYNC_OBJECTS_WITH_TIME", e => { m_startTime = e.networkTime; });
		this.On<RaceEvent>("RACE_IS_ENDING", e => { this.OnRaceClosing(); });
	}

	private void OnDisable()
	{
		this.UnsubscribeAll();
	}


	public virtual void OnAwake()
	{
	}

	private void Update()
	{
		// Starts when current network time reaches the synced start time; the default -1
		// never qualifies.
		if (!m_isRunning && this.m_startTime >= 0.0 && PhotonNetwork.time >= this.m_startTime)
		{
			// With this condition the difference is zero or positive, so subclasses' elapsed time
			// includes any time already passed since the shared start.
			this.networkStartTimeDiff = (float)(PhotonNetwork.time - this.m_startTime);
			this.startLocalTime = Time.time;
			this.m_isRunning = true;
			this.OnStarted();
		}
		if (m_isRunning)
		{
			OnUpdate();
		}
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnStarted()
	{
	}

	private void OnDestroy()
	{
		OnDestroyed();
	}

	public virtual void OnDestroyed()
	{
	}

	public virtual void OnRaceClosing()
	{
	}
}
