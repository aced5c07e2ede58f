/*
 * Subscribes this component to pet-mounted events and emits one every 0.4 seconds with a random
 * health. After five seconds it drops all of its subscriptions.
 */
using UnityEngine;
using EltaDex.Utils;

public class Test_GameEvent : MonoBehaviour, IGameEvent
{
	// Use this for initialization
	void Start ()
    {
        Debug.Log(GameEvent.GetEventTypes(typeof(PlayerEvent)));

        this.On<PetEventTest>(PetEventTest.MOUNTED, (PetEventTest e) =>
        {
            Debug.Log("Who subscribed for the event: " + e.observer.ToString());
            Debug.Log("Who sent the event: " + e.sender.ToString());
            Debug.Log("What is the type of the event: " + e.type);
            Debug.Log("Custom Data for PetEvent: " + e.petID);
            Debug.Log("Health: " + e.health);
        }
        );

        // Integer Random.Range excludes its upper bound, so health runs from 0 to 999.
        Timer.Create(0.4f, -1).OnStep(()=>{PetEventTest.Emit(PetEventTest.MOUNTED, "WOLF", Random.Range(0, 1000)); }).Start();

        Timer.Wait(5f).OnComplete(()=> { this.UnsubscribeAll(); Debug.Log("Event Test ENDED"); }).Start();
	}
}
