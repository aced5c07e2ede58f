/*
 * Serializable data: two Vector3 positions and a float zoom multiplier.
 */
using UnityEngine;

[System.Serializable]
public class CameraTriggerPoint
{
	public Vector3 position;
	public Vector3 worldPosition;
	public float zoomMult;
}
