using UnityEngine;
using EltaDex.Utils;

/// <summary>
/// Marks the copy of a character's view that stands on the finish podium. The copy lives in
/// RaceWorld.UserContainer, outside the level, so it removes itself when the race ends.
/// </summary>
public class CharacterClone : MonoBehaviour, IGameEvent
{
	void Awake()
	{
		this.On<RaceEvent>("RACE_IS_ENDING", (e) => { Destroy(gameObject); });
	}

	void OnDestroy()
	{
		this.UnsubscribeAll();
	}
}
