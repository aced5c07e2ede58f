/*
 * Two timeline tick kinds and the trigger kinds, where NONE is minus one.
 */
using UnityEngine;

public enum TimelineTickType
{
	EMIT,
	ON
}

public enum TriggerType
{
	NONE = -1,
	
	LEVEL_OBSTACLE,
	LEVEL_OBSTACLE_EFFECTOR,
	LEVEL_JUMP,
	LEVEL_FINAL,
	LEVEL_CAMERA,
	
	ACTOR_DIALOG,
	ACTION
}
