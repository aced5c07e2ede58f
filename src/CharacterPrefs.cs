/*
 * Holds the tuning values for character motion as a ScriptableObject asset that CharacterPhysics
 * reads; negative values point downward.
 */
using UnityEngine;

public class CharacterPrefs : ScriptableObject
{
	public float JUMP_FORCE = 30f;
	public float AIRBORN_GRAVITY_ACC = -60f;
	public float MAX_AIR_VELOCITY_DOWN = -60f;
	public float MAX_AIR_VELOCITY_UP = 40f;
	public float CONST_ON_GROUND_VELOCITY = -10f;
	public float DOUBLE_JUMP_FORCE = 25f;
	public float HORIZONTAL_SPEED = 15.5f;
	public float DEFLECTION_FORCE = 6f; // vertical push, when character hits something on above
}
