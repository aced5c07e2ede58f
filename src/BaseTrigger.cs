/*
 * Base trigger: each OnEnable calls the overridable UpdateColliderSize, which does nothing here.
 */
using UnityEngine;

public class BaseTrigger : MonoBehaviour
{
	public TriggerType type;
	protected BoxCollider m_collider;
	public float height = 2f;
	public float width = 2f;

	void OnEnable()
	{
		UpdateColliderSize();
	}	
	
	public virtual void UpdateColliderSize()
	{
	}
}
