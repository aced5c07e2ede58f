/*
 * Box trigger with public Method and Data strings. On enable, its BoxCollider is sized from the
 * inherited width and height. In the scene view it draws an icon and a white arrow of three lines
 * pointing up.
 */
using UnityEngine;
using EltaDex.Pool;

[RequireComponent(typeof(BoxCollider))]
public class ActionTrigger : BaseTrigger
{
	public string Method;
	public string Data;

	private void OnDrawGizmos()
	{
		Vector3 position = transform.TransformPoint(new Vector3(0, this.height/2, 0));
		Gizmos.DrawIcon(position, "jump_trigger.png", true);
		
		//symbol - Jump Trigger
		Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.position + new Vector3(-width/2, this.height/2, 0), transform.position + new Vector3(0, this.height, 0));
		Gizmos.DrawLine(transform.position + new Vector3(width/2, this.height/2, 0),  transform.position + new Vector3(0, this.height, 0));
		Gizmos.DrawLine(transform.position,  transform.position + new Vector3(0, this.height, 0));
	}

	public override void UpdateColliderSize()
	{
		if(m_collider == null)
		{
			m_collider = GetComponent<BoxCollider>();
		}
		
		// The centre is raised by half the height so the box's bottom sits on the object's origin.
		// For example, height 2 gives centre y 1, so the box spans y 0 to 2.
		m_collider.center = new Vector3(0, height/2, 0);
		m_collider.size = new Vector3(width, height, EditorGlobals.COLLIDER_DEPTH);
	}
}
