/*
 * Steps the character's motion with Time.fixedDeltaTime, so Move belongs in a fixed-step update.
 * Move adds gravity to Velocity, sets a horizontal speed scaled by the character's multipliers,
 * moves the controller and resets the jump counter on landing. Jump sets upward velocity for a
 * first or second jump and can record a network sync point. HasJumpedThisFrame links the two by
 * stopping Move from clearing JumpCount on a jump frame. Tuning values come from the
 * CharacterPrefs asset.
 */
using UnityEngine;

public class CharacterPhysics : CharacterBehaviour
{
	public CharacterPrefs Prefs;

	[System.NonSerialized]
	public bool HasJumpedThisFrame;

	[System.NonSerialized]
	public int JumpCount;

	[System.NonSerialized]
	public Vector2 Velocity = Vector2.zero;

	[System.NonSerialized]
	public Vector2 motionVelocity = Vector2.zero;

	[System.NonSerialized]
	public Vector2 lastMotionVelocity = Vector2.zero;

	[System.NonSerialized]
	public bool AllowJump = true;

	private Vector2 m_moveOffset = Vector2.zero;

	public void Move()
	{
		var isGrounded = m_character.Controller.isGrounded;
		// Hitting a ceiling sets vertical velocity to DEFLECTION_FORCE, which is 6 with the
		// defaults and 18 when a moving platform is above.
		if ((m_character.Controller.collisionFlags & CollisionFlags.Above) != 0)
		{
			Velocity.y = Prefs.DEFLECTION_FORCE;

			if (m_character.Collision.HasMovingPlatformAbove())
			{
				Velocity.y = Prefs.DEFLECTION_FORCE * 3.0f; // Workaround, when boosting on small platform
			}
		}

		// Gravity applies while airborne or still rising. When grounded and not rising, y resets
		// to half the downward cap, which is -30 with the defaults.
		if (!isGrounded || Velocity.y > 0)
		{
			Velocity.y += Prefs.AIRBORN_GRAVITY_ACC * Time.fixedDeltaTime;
		}
		else if (Velocity.y <= 0) // Set to default if some residual v is left
		{
			Velocity.y = Prefs.MAX_AIR_VELOCITY_DOWN / 2.0f;
		}

		Velocity.y = Mathf.Clamp(Velocity.y, Prefs.MAX_AIR_VELOCITY_DOWN, Prefs.MAX_AIR_VELOCITY_UP);

		// Horizontal speed is rebuilt from prefs on every step, so earlier x changes do not carry
		// over. SuperSlowDown pins both axes to 0.04; otherwise x is scaled by SpeedMultiplier and
		// capped at GLOBAL_TOP_SPEED.
		Velocity.x = Prefs.HORIZONTAL_SPEED;

		Velocity.x = m_character.SuperSlowDown ? .04f : Velocity.x * m_character.SpeedMultiplier;
		Velocity.y = m_character.SuperSlowDown ? .04f : Velocity.y;
		Velocity.x = Mathf.Clamp(Velocity.x, 0.0f, Globals.GLOBAL_TOP_SPEED);

		// set movement values
		m_moveOffset.x = Velocity.x * Time.fixedDeltaTime;
		m_moveOffset.y = Velocity.y * Time.fixedDeltaTime;

		// apply motions
		m_character.Controller.Move(m_moveOffset);

		// if character grounds reset jump counter
		if (m_character.Controller.isGrounded && !HasJumpedThisFrame)
		{
			JumpCount = 0;
		}

		// Falling below LEVEL_MIN_Y teleports the controller to the nearest obstacle's respawn
		// point, or to LastGoodRespawnPosition if none is found.
		if (m_character.Controller.transform.position.y < Globals.LEVEL_MIN_Y)
		{
			var nearObstacle = RaceWorld.GetNearObstacle(m_character.transform.position, true);
			m_character.Controller.transform.position = nearObstacle != null ? nearObstacle.RespawnPosition : m_character.LastGoodRespawnPosition;
		}
	}

	public void Jump(Vector3 jumpPosition, bool forceSingleJump = false, double timestampInSec = -1)
	{
		if (!AllowJump)
		{
			return;
		}

		// A first jump needs JumpCount 0 and no jump yet this frame, and forceSingleJump bypasses
		// both checks. A second jump needs JumpCount 1. At JumpCount 2 velocity is left unchanged,
		// but ON_JUMP still fires.
		if ((!HasJumpedThisFrame && JumpCount == 0) || forceSingleJump)
		{
			Velocity.y = Prefs.JUMP_FORCE;
			JumpCount = 1;
		}
		else if (JumpCount == 1)
		{
			Velocity.y = Prefs.DOUBLE_JUMP_FORCE;
			JumpCount = 2;

			var character = m_character;
			PlayerEvent.Emit("ON_DOUBLE_JUMP", gameObject, null, string.Empty, string.Empty, string.Empty, 0, character);
		}
		HasJumpedThisFrame = true;

		{
			var character = m_character;
			PlayerEvent.Emit("ON_JUMP", m_character.gameObject, null, string.Empty, string.Empty, string.Empty, 0, character);
		}

		// A positive timestamp stores this jump as the latest remote sync, together with its
		// position.
		if (timestampInSec > 0)
		{
			m_character.Network.GotSync = true;
			m_character.Network.LastRemotePacketTime = timestampInSec;
			m_character.Network.RemotePosition = jumpPosition;
		}
	}

	// if speed goes over the limit, means gameobject is accelerated
	public bool HasReachedTopSpeed()
	{
		// True only when a multiplier above 1 brings the multiplied x speed to or past the global
		// cap.
		return (m_character.SpeedMultiplier > 1.0f) && (Velocity.x * m_character.SpeedMultiplier >= Globals.GLOBAL_TOP_SPEED);
	}

	public void SetToDefault()
	{
		Velocity.x = Prefs.HORIZONTAL_SPEED;
		// Vertical velocity starts from the engine's global gravity, not from prefs.
		Velocity.y = Physics.gravity.y;
	}

	public void SetToZero()
	{
		Velocity.x = Velocity.y = 0.0f;
	}
}
