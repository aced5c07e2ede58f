/*
 * Two view groups, PLAYERS and ITEMS; PLAYERS is the zero default.
 */
using UnityEngine;

public enum PhotonViewGroup
{
	PLAYERS,
	ITEMS
}
