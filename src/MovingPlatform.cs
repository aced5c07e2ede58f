/*
 * Moves a platform back and forth between its starting local position and an offset along x, along
 * y, or along a 45-degree diagonal. Motion is a pure function of time since the network-synced
 * start, so clients that share the start time compute matching positions. The duration comes from
 * the speed preset or from CustomTime, and startOffset shifts the phase. An editor gizmo previews
 * both ends.
 */
using Photon;
using UnityEngine;

public class MovingPlatform : NetworkTriggeredBehaviour
{
	public float moveOffset;
	[Range(0f, 1f)]
	public float startOffset;
	public MovingPlatformType type = MovingPlatformType.HORIZONTAL;
	public MovingPlatformSpeed speed = MovingPlatformSpeed.FAST;
	private Vector3 m_startPosition;
	private Vector3 m_endPosition;
	private Vector3 m_targetPosition;
	private float lerp;
	private float moveTime;
	public bool UseCustomTime;
	public float CustomTime;

	public override void OnAwake()
	{
		this.lerp = 0f;
		this.moveTime = UseCustomTime ? CustomTime : GetTime();
		this.m_startPosition = transform.localPosition;
		this.m_endPosition = GetEndPosition(this.m_startPosition, moveOffset);
	}

	void Start()
	{
		AutoFindSound();
	}

	void AutoFindSound()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr.sprite == null)
		{
			return;
		}

		// Sprites whose name contains the Egypt spikes name get their own sound variation; all
		// others use ANY.
		string soundVariation = "ANY";
		if (sr.sprite.name.Contains("Column_Spikes_Egypt"))
		{
			soundVariation = "EgyptSpikes";
		}

		LevelDesignEvent.Emit("MOVING_PLATFORM", transform, 0f, soundVariation);
	}

	private Vector3 GetEndPosition(Vector3 start, float offset)
	{
		if (type == MovingPlatformType.HORIZONTAL)
		{
			return start + new Vector3(offset, 0f, 0f);
		}
		else if (type == MovingPlatformType.VERTICAL)
		{
			return start + new Vector3(0f, offset, 0f);
		}
		else if (type == MovingPlatformType.DIAGONAL)
		{
			// Right rotated 45 degrees about z gives (0.707, 0.707, 0), so an offset of 2 moves
			// the platform about 1.41 on both x and y.
			Vector3 a = Vector3.right;
			a = Quaternion.AngleAxis(45f, Vector3.forward) * a;
			a.Normalize();
			return start + (a * this.moveOffset);
		}
		// Any other type yields Vector3.zero.
		return Vector3.zero;
	}

	private float GetTime()
	{
		switch (this.speed)
		{
			case MovingPlatformSpeed.SLOW:
				return 3f;
			case MovingPlatformSpeed.FAST:
				return 2f;
			case MovingPlatformSpeed.VERYFAST:
				return 1.5f;
		}
		return 0f;
	}

	public override void OnUpdate()
	{
		// Elapsed time since the shared start: local time since this client started, plus how late
		// it started.
		float c = Time.time - this.startLocalTime + this.networkStartTimeDiff;
		// Example: moveTime 2, startOffset 0.25 and elapsed 3 give PingPong(3.5, 2) = 0.5, so lerp
		// is 0.25 and the platform is heading back toward the start.
		this.lerp = Mathf.PingPong(c + (this.startOffset * this.moveTime), this.moveTime) / this.moveTime;
		this.UpdatePosition();
	}

	private void UpdatePosition()
	{
		transform.localPosition = Vector3.Lerp(this.m_startPosition, this.m_endPosition, this.lerp);
	}

	private void OnDrawGizmosSelected()
	{
		if (GetComponent<Renderer>() != null)
		{
			Vector3 vector = GetComponent<Renderer>().bounds.center;
			Vector3 vector2 = GetEndPosition(vector, this.moveOffset);
			Vector3 a = vector + ((vector2 - vector) * this.startOffset);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(vector, GetComponent<Renderer>().bounds.size);
			Gizmos.DrawWireCube(vector2, GetComponent<Renderer>().bounds.size);
			if (startOffset > 0f)
			{
				Gizmos.color = Color.gray;
				Gizmos.DrawWireCube(a, GetComponent<Renderer>().bounds.size);
			}
			Gizmos.color = Color.white;
			Gizmos.DrawLine(vector, vector2);
			return;
		}
		if (GetComponent<Collider>() != null)
		{
			Vector3 vector3 = GetComponent<Collider>().bounds.center;
			Vector3 vector4 = GetEndPosition(vector3, this.moveOffset);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(vector3, GetComponent<Collider>().bounds.size);
			Gizmos.DrawWireCube(vector4, GetComponent<Collider>().bounds.size);
			Gizmos.color = Color.white;
			Gizmos.DrawLine(vector3, vector4);
		}
	}
}
