/*
 * Obstacle trigger that tags itself in Awake and turns a local respawn offset into a world respawn
 * point. That point is either cached or recomputed from the current transform, depending on
 * fixedSpawnPosition. If a LevelDecoration is on the same object, the collider and the width and
 * height are set from the decoration's size class and cell count. Otherwise they come from the
 * inherited width and height.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ObstacleTrigger : BaseTrigger
{
	public bool instantKill;
	public bool fixedSpawnPosition;
	public bool customRespawnTime;
	public float respawnTime;
	public DamageType DamageType;
	public Vector3 m_respawnPosition = Vector3.zero;

	private Vector3 m_fixedRespawnWorldPosition = Vector3.zero;
	private LevelDecoration m_decoration = null;

	public Vector3 StartRespawnPosition
	{
		get;
		set;
	}
	
	public Vector3 RespawnPosition
	{
		get{
			// A zero cache is treated as not yet computed, so the getter also works before Start
			// runs. A fixed point that really lies at the world origin is recomputed on each read.
			if(m_fixedRespawnWorldPosition == Vector3.zero)
			{
				m_fixedRespawnWorldPosition = transform.TransformPoint (m_respawnPosition);
			}
			if(fixedSpawnPosition) 
				return m_fixedRespawnWorldPosition;
			else 
				return transform.TransformPoint (m_respawnPosition);
		}
		set {}
	}
	
	void Awake()
	{
		gameObject.tag = Globals.TAG_TRIGGER;
	}

    void Start()
    {
		m_fixedRespawnWorldPosition = transform.TransformPoint (m_respawnPosition);
    }
	
	private void OnDrawGizmos()
	{
		Vector3 position = transform.TransformPoint(m_respawnPosition);

		Gizmos.DrawLine(transform.position, position);
		Gizmos.DrawWireSphere(position, 1f);
		
		BoxCollider col = GetComponent<BoxCollider>();
		if (col!=null){
			Gizmos.color = Color.blue;
			Matrix4x4 temp = Gizmos.matrix;
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawWireCube(col.center, col.size);
			Gizmos.matrix = temp;
		}

		Vector3 alignTop = transform.TransformPoint (col.center);
		Gizmos.DrawIcon(alignTop, "obstacle_trigger.png", true);
	}
	
	public Vector3 GetBoundinBoxSize(DecorationSize size)
	{
		switch(size)
		{
			case DecorationSize.XSMALL:
				return new Vector3(2, 2, 2);
			case DecorationSize.SMALL:
				return new Vector3(3, 3, 3);
			case DecorationSize.MEDIUM:
				return new Vector3(6, 6, 6);
			case DecorationSize.LARGE:
				return new Vector3(12, 12, 1);
		}
		
		return Vector3.zero;
	}

	public override void UpdateColliderSize()
	{
		if(m_decoration == null)
		{
			m_decoration = GetComponent<LevelDecoration>();
		}

		if(m_collider == null)
		{
			m_collider = GetComponent<BoxCollider>();
		}
		
		int cellSizeX = 1;
		Vector3 boxSize = new Vector3(width, height, 0);
		
		if(m_decoration != null)
		{
			cellSizeX = m_decoration.CellSizeX;
			boxSize = GetBoundinBoxSize(m_decoration.Size);
			
			width = cellSizeX * boxSize.x;
			height = boxSize.y;
		}
		
		// The offset keeps the first cell centred on the origin and extends the remaining cells to
		// the right. For example, SMALL (3) with 2 cells gives offset 1.5 and size 6, so the box
		// spans x -1.5 to 4.5.
		float offsetX = ((boxSize.x/2) * (cellSizeX - 1));
		m_collider.center = new Vector3(offsetX, boxSize.y/2, 0);
		m_collider.size = new Vector3(boxSize.x*cellSizeX, boxSize.y, EditorGlobals.COLLIDER_DEPTH);
	}
	
	
}
