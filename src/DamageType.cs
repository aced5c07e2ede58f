/*
 * Two damage kinds; WEAPON_OBSTACLE is zero, so it is the default.
 */
using UnityEngine;

public enum DamageType
{
    WEAPON_OBSTACLE,
    WEAPON_FIRE
}
