using UnityEngine;

/// <summary>
/// What the character asks of the level around it: a platform overhead, the ground below a spot,
/// and the obstacles it stands in.
/// </summary>
public class CharacterCollision : CharacterBehaviour
{
	/// <summary>
	/// Looks straight up from the controller's centre to just above its top for a MovingPlatform on
	/// the ground, level or obstacle layers.
	/// </summary>
	public bool HasMovingPlatformAbove()
	{
		Bounds bounds = m_character.Controller.bounds;
		LayerMask mask = LayerMask.GetMask(new string[3] { Globals.LAYER_NAME_GROUND, Globals.LAYER_NAME_LEVEL, Globals.LAYER_NAME_OBSTACLE });
		RaycastHit hit;

		if (!Physics.Raycast(bounds.center, Vector3.up, out hit, bounds.extents.y + 0.5f, mask))
		{
			return false;
		}

		return hit.collider.GetComponentInParent<MovingPlatform>() != null;
	}

	/// <summary>
	/// Puts the character on the ground under position (position itself when none is found) and
	/// keeps that spot as its last good respawn point.
	/// </summary>
	public void SetPositionToGround(Vector3 position)
	{
		Vector3 ground = RaceWorld.FindGroundFromPosition(position, position);

		m_transform.position = ground;
		m_character.LastGoodRespawnPosition = ground;
	}

	/// <summary>
	/// Trigger contacts are reported only on entry, so an obstacle entered while it could not hurt
	/// (e.g. while invincible) is never reported. This reports every active obstacle the character
	/// overlaps now to the character's own trigger handlers, as if just entered.
	/// </summary>
	public void CheckForOverObstacle()
	{
		Bounds bounds = m_character.Controller.bounds;

		for (int i = 0; i < RaceWorld.Obstacles.Count; i++)
		{
			ObstacleTrigger obstacle = RaceWorld.Obstacles[i];
			if (obstacle == null || !obstacle.enabled || !obstacle.gameObject.activeInHierarchy)
			{
				continue;
			}

			Collider obstacleCollider = obstacle.GetComponent<Collider>();
			if (obstacleCollider == null || !obstacleCollider.enabled || !obstacleCollider.bounds.Intersects(bounds))
			{
				continue;
			}

			gameObject.SendMessage("OnTriggerEnter", obstacleCollider, SendMessageOptions.DontRequireReceiver);
		}
	}
}
