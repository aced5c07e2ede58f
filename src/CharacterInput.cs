using UnityEngine;

/// <summary>
/// The local player's control: a tap (touches come in as the first mouse button) makes the
/// character jump, a second tap in the air jumps again, and every race tap is announced.
/// </summary>
public class CharacterInput : CharacterBehaviour
{
	void Update()
	{
		if (m_character == null || m_character.IsLocked || m_character.IsPaused) return;

		if (!Input.GetMouseButtonDown(0)) return;

		PlayerEvent.Emit(PlayerEvent.ON_RACE_TAP, gameObject);
		m_character.Network.SendRPC_Jump();
	}
}
