/*
 * Lists animation event actions: hand opening or closing, step, land, jump, mounting pets.
 */
using UnityEngine;

public enum AnimationActionEventTypes
{
	HAND_OPEN_BOTH,
	HAND_CLOSE_BOTH,
	HAND_OPEN_LEFT,
	HAND_CLOSE_LEFT,
	HAND_OPEN_RIGHT,
	HAND_CLOSE_RIGHT,
	HAND_NONE,
	
	STEP,
	LAND,
	JUMP,
	
	MOUNT_PET
	
}
