/*
 * A sarcophagus that opens or closes a set time after a player enters it. A locally owned,
 * unlocked player sends "TriggerToggleTimer". Handling that command waits openCloseAfterTime, then
 * flips between the open and closed objects and enables the obstacle trigger and collider only
 * while open. Timers belong to this object and are stopped once, on race end or on destroy.
 */
using UnityEngine;
using EltaDex.Utils;


public class Sarcophagus : RaceNetworkObject, IGameEvent
{
	public float openCloseAfterTime = 2f;
	public GameObject openGO;
	public GameObject closedGO;
	public ObstacleTrigger obstacleTrigger;
	public BoxCollider obstacleCollider;
	bool isTriggered;
	bool isOpen;
	bool isCleared;


	void Awake()
	{
		if(obstacleTrigger != null) obstacleTrigger.enabled = false;
		if(obstacleCollider != null)
		{
			obstacleCollider.enabled = false;
		}
		else
		{
			Debug.LogError("Sarcophagus is missing an ObstacleCollider!");
		}
	}
	
	public void OnTriggerEnter(Collider c)
	{
	    if (isTriggered || !c.CompareTag(Globals.TAG_PLAYERS))
	    {
	        return;
	    }

		// Set before the ownership check, so any player's entry blocks further entries until the
		// timer of a received command resets the flag.
		isTriggered = true;

        Character character = RaceWorld.GetCharacterByGO(c.gameObject);
        if (character == null || !character.Network.photonView.isMine || character.IsLocked)
        {
            return; 
        }
	    SendCommand("TriggerToggleTimer");
	}
	
	public void TriggerToggleTimer()
	{
		isTriggered = true;
		Timer.Wait(openCloseAfterTime).Owner(this).OnComplete(()=>
		{
		    // If either object is missing, the flag stays set and no later entry retriggers.
		    if(openGO == null || closedGO == null)
		    {
		        return;
		    }
			isTriggered = false;
			Toggle();
		}).Start();
	}
	
	public void Toggle()
	{
        this.isOpen = !this.isOpen;
		if (this.isOpen)
		{
			LevelDesignEvent.Emit("SARCOPHAGUS_OPEN", this.gameObject);
		}
		openGO.gameObject.SetActive(isOpen);
		closedGO.gameObject.SetActive(!isOpen);
		
		if(obstacleTrigger != null) obstacleTrigger.enabled = isOpen;
		
		if (obstacleCollider != null)
		{
			obstacleCollider.enabled = isOpen;
		}
	}

	private void Clear()
	{
		if (isCleared)
		{
			return;
		}
		Timer.StopOwnedBy(this);
		this.isCleared = true;
	}

	void OnEnable()
	{
		isCleared = false;
		this.On<RaceEvent>("RACE_IS_ENDING", e => { Clear(); });
	}

	void OnDisable()
	{		
		this.UnsubscribeAll();
	}

	void OnDestroy ()
	{
		this.Clear();
	}

	public override void GotCommand(string cmd)
	{
		if(cmd == "TriggerToggleTimer") TriggerToggleTimer();
	}
}
