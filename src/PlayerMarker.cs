/*
 * Shows the marker sprite only while a player character's race is running, that is from RACE_READY
 * until LOCAL_PLAYER_FINISHED. OnEnable hides the sprite and subscribes only when the parent
 * Character has IsPlayer set, and OnDisable unsubscribes under the same check.
 */
using UnityEngine;
using EltaDex.Utils;

public class PlayerMarker : MonoBehaviour,IGameEvent {

	private Character m_character;
	private SpriteRenderer spriteRenderer;

	private void Awake(){
		m_character = GetComponentInParent<Character>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void OnEnable(){
		// The sprite is hidden for every character, so a non-player marker stays hidden because it
		// never subscribes.
		spriteRenderer.enabled = false;
		if (m_character == null || !m_character.IsPlayer){
			return;
		}

		this.On<RaceEvent>("RACE_READY", (e) => {
			if (spriteRenderer != null){
				spriteRenderer.enabled = true;
			}
		});

		this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", (e) => {
			if (spriteRenderer != null){
				spriteRenderer.enabled = false;
			}
		});

	}

	public void OnDisable(){
		if (m_character == null || !m_character.IsPlayer){
			return;
		}
		this.UnsubscribeAll();
	}

}
