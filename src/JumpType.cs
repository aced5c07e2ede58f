/*
 * Two jump kinds; JUMP is zero and therefore the default value.
 */
using UnityEngine;

public enum JumpType
{
	JUMP,
	DOUBLE_JUMP
}
