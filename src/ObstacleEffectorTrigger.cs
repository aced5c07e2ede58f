/*
 * Trigger holding a SpeedBoostType and a time value. It sizes its BoxCollider like the jump
 * trigger, raised by half the height. It draws an effector icon at its origin.
 */
using UnityEngine;

[SelectionBase]
public class ObstacleEffectorTrigger : BaseTrigger
{
	public SpeedBoostType m_boostType;
	public float m_time;

	public override string ToString()
	{
		return string.Format ("[ObstacleEffectorTrigger] %s %f %f", m_boostType.ToString(), m_time);
	}
	
	public override void UpdateColliderSize()
	{
		if(m_collider == null)
		{
			m_collider = GetComponent<BoxCollider>();
		}
		
		m_collider.center = new Vector3(0, height/2, 0);
		m_collider.size = new Vector3(width, height, EditorGlobals.COLLIDER_DEPTH);
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "effector_trigger.png", true);
	}
}
