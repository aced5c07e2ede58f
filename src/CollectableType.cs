/*
 * Three collectable kinds; WEAPON is zero, so it is the default.
 */
using UnityEngine;

public enum CollectableType
{
	WEAPON,
	STAR,
	STARPACK
}
