using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level trigger that hands the camera a path of points: from where the racer enters, the
/// camera's y and zoom move point by point towards each point's height and zoomMult as the racer
/// runs right. Points are listed left to right.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class CameraTrigger : BaseTrigger
{
	public List<CameraTriggerPoint> points = new List<CameraTriggerPoint>();

	private float m_startY;

	/// <summary>
	/// Recomputes each point's world position from its local one and keeps startY, the camera's
	/// height when it took the trigger, as the start of the path.
	/// </summary>
	public void UpdatePointsToWorldPositions(float startY)
	{
		m_startY = startY;
		for (int i = 0; i < points.Count; i++)
		{
			points[i].worldPosition = transform.TransformPoint(points[i].position);
		}
	}

	/// <summary>
	/// The path starts at the trigger's x with startY and zoom 1. Between two points y and zoom
	/// are interpolated by x; past the last point its values hold.
	/// </summary>
	public void GetCameraOptionsFromX(ref CameraOptions options, float x)
	{
		float prevX = transform.position.x;
		float prevY = m_startY;
		float prevZoom = 1f;

		for (int i = 0; i < points.Count; i++)
		{
			CameraTriggerPoint point = points[i];
			if (x <= point.worldPosition.x)
			{
				float span = point.worldPosition.x - prevX;
				float t = span > 0 ? Mathf.Clamp01((x - prevX) / span) : 1f;
				options.Y = Mathf.Lerp(prevY, point.worldPosition.y, t);
				options.zoom = Mathf.Lerp(prevZoom, point.zoomMult, t);
				return;
			}

			prevX = point.worldPosition.x;
			prevY = point.worldPosition.y;
			prevZoom = point.zoomMult;
		}

		options.Y = prevY;
		options.zoom = prevZoom;
	}

	/// <summary>
	/// A racer entering the trigger keeps it as its last camera trigger (the camera takes it up
	/// when it switches to that racer) and passes it to the camera.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag(Globals.TAG_PLAYERS)) return;

		Character character = RaceWorld.GetCharacterByGO(other.gameObject);
		if (character == null) return;

		character.LastCameraTrigger = this;
		if (LevelCamera.Get() != null)
		{
			LevelCamera.Get().Trigger(this, character.Network.ViewID);
		}
	}

	public override void UpdateColliderSize()
	{
		if (m_collider == null)
		{
			m_collider = GetComponent<BoxCollider>();
		}

		m_collider.center = new Vector3(0, height / 2, 0);
		m_collider.size = new Vector3(width, height, EditorGlobals.COLLIDER_DEPTH);
	}
}
