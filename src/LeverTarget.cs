/*
 * Moves a transform between two world points each time a lever toggles it, using a delayed linear
 * tween. Toggles are ignored until Start has recorded the points, and while a move is in progress.
 */
using UnityEngine;
using DG.Tweening;

public class LeverTarget : MonoBehaviour
{
	public float triggerDelay;
	private bool isMoving;
	public Transform moveTransform;
	public float moveSpeed = 1f;
	public Vector3 m_endPosition;
	private Vector3 m_startWorldPosition = Vector3.zero;
	private Vector3 m_endWorldPosition = Vector3.zero;
	private Vector3 m_targetPosition = Vector3.zero;
	private bool isEnabled;
	private bool isInitialized;

	void Start()
	{
		if (moveTransform != null)
		{
			m_startWorldPosition = moveTransform.position;
			// m_endPosition is in moveTransform's own local space and is converted to world space
			// once here, so later movement does not shift the end point.
			m_endWorldPosition = moveTransform.TransformPoint(m_endPosition);
			this.isInitialized = true;
		}
	}

	public void Toggle()
	{
		if(!this.isInitialized || this.isMoving) return;
		
		LevelDesignEvent.Emit("LEVER_TARGET_TOGLE", this);

		this.isEnabled = !this.isEnabled;
		this.isMoving = true;

		this.m_targetPosition = this.isEnabled ? this.m_endWorldPosition : this.m_startWorldPosition;

		// moveSpeed is passed as the tween duration in seconds.
		this.moveTransform.
			DOMove(this.m_targetPosition, this.moveSpeed).
			SetDelay(this.triggerDelay).
			SetEase(Ease.Linear).
			SetId("Level").
			OnComplete(()=> 
			{ 
				this.isMoving = false; 
				LevelDesignEvent.Emit("LEVER_TARGET_STOPPED_MOVING", this);
			});
	}
}
