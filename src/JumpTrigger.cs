/*
 * Box trigger with a single-jump flag and a jumpChance in 0..1. On enable it sizes its BoxCollider
 * from the inherited width and height, raised so the bottom sits on the origin. In the scene view
 * it draws an icon and a white upward arrow. When jumpChance is below 1, it adds a red arrow
 * scaled by that value.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class JumpTrigger : BaseTrigger
{
	public bool forceSingleJump = false;
	[Range(0, 1)] public float jumpChance = 1f;
	
	private void OnDrawGizmos()
	{
		Vector3 position = transform.TransformPoint(new Vector3(0, this.height/2, 0));
		Gizmos.DrawIcon(position, "jump_trigger.png", true);
		
		//symbol - Jump Trigger
		Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.position + new Vector3(-width/2, this.height/2, 0), transform.position + new Vector3(0, this.height, 0));
		Gizmos.DrawLine(transform.position + new Vector3(width/2, this.height/2, 0),  transform.position + new Vector3(0, this.height, 0));
		Gizmos.DrawLine(transform.position,  transform.position + new Vector3(0, this.height, 0));
		if(jumpChance < 1)
		{
			Gizmos.color = Color.red;
			// The red tip sits at height*jumpChance and the wings at half that. For example,
			// height 2 and chance 0.5 put the tip at y 1 and the wings at y 0.5.
			Gizmos.DrawLine(transform.position + new Vector3(-width/2, (this.height*jumpChance)/2, 0), transform.position + new Vector3(0, this.height*jumpChance, 0));
			Gizmos.DrawLine(transform.position + new Vector3(width/2, (this.height*jumpChance)/2, 0),  transform.position + new Vector3(0, this.height*jumpChance, 0));
		}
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
}
