/*
 * Skill card kinds take zero to two; ANY sits apart at 99.
 */
using UnityEngine;

public enum SkillCardType
{
	ACTIVE = 0,
	PASSIVE = 1,
    TRIGGERED = 2,
	ANY = 99
}
