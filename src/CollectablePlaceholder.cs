/*
 * Turns a level-editor collectable into a trigger-carrying placeholder and later spawns pooled
 * copies of it, at most one per caster. FromCollectable puts the item under a new placeholder that
 * takes over its collider. Spawn reads that stored template for reward, flags, theme and collider
 * size, and places the copy at the placeholder's transform.
 */
using UnityEngine;
using EltaDex.Pool;
using System.Collections.Generic;
using EltaDex.Utils;

/// <summary>
/// Collectable placeholder.
/// For usage in Level editor. Allows the level editor to spawn the collectable
/// as a child of the placeholder. The prefab version of the placeholder object
/// is a tangible object that can be placed on level.
/// </summary>
public class CollectablePlaceholder : MonoBehaviour, IGameEvent
{
	public CollectableType Type;
	private Collectable template;
	private List<int> ShouldSpawnForCaster = new List<int>();

	public static void FromCollectable(Collectable item)
	{
		GameObject obj = new GameObject(item.name + "Placeholder");
		obj.layer = item.gameObject.layer;
		obj.tag = item.gameObject.tag;
		// Absolute values keep the placeholder's scale positive even when the item is mirrored by
		// a negative scale.
		obj.transform.localScale = new Vector3(Mathf.Abs(item.transform.localScale.x), Mathf.Abs(item.transform.localScale.y), Mathf.Abs(item.transform.localScale.z));
		obj.transform.rotation = item.transform.rotation;
		obj.transform.position = item.transform.position;
		obj
			.transform
			.SetParent(item.transform.parent);
	    item.transform.SetParent(obj.transform);
		CollectablePlaceholder ph = obj.AddComponent<CollectablePlaceholder>();
		ph.Type = item.Type;
		if(ph.Type == CollectableType.WEAPON)
		    LevelDesignEvent.Emit("ORB_CREATED", item.transform, 0f, string.Empty, DashLegends.LevelTheme.JUNGLE);
		ph.template = item;

		// Sizing first assigns colliderAttach if needed; with width 2 and height 2 it is centred
		// at (0,1,0) with size (2,2,COLLIDER_DEPTH), and the placeholder's trigger copies those
		// values.
		item.UpdateColliderSize();

		BoxCollider collider = obj.AddComponent<BoxCollider>();
		collider.center = item.colliderAttach.center;
		collider.size = item.colliderAttach.size;
		collider.isTrigger = true;
        // Only the placeholder's trigger stays active for this item.
        item.colliderAttach.enabled = false;
	}

	public GameObject Spawn(GameObject caster)
	{
		int casterID = caster.GetInstanceID();
		// The ID is recorded before the character lookup, so a caster with no character is refused
		// on every later call too.
		if (ShouldSpawnForCaster.Contains(casterID)) return null;
		ShouldSpawnForCaster.Add(casterID);

		Character character = RaceWorld.GetCharacterByGO(caster);
		if (character == null) return null;
		// A player gets the themed visual on its copy and the editor template is hidden; other
		// characters get a copy whose visual children are cleared.
		if(character.IsPlayer)
			template.gameObject.SetActive(false);

		GameObject cCollectable = AssetPool.Get(R.Collectable);
		cCollectable.SetActive(true);
		cCollectable.layer = template.gameObject.layer;
		cCollectable.tag = template.gameObject.tag;
		Collectable collectable = cCollectable.GetComponent<Collectable>();
		collectable.Owner = caster;
		collectable.Type = Type;
		collectable.RewardID = template.RewardID;
		collectable.IsPlayerOnly = template.IsPlayerOnly;
		if(character.IsPlayer)
			collectable.ApplyTheme(template.theme);
		else
			collectable.Clear();

		BoxCollider boxCollider = cCollectable.GetComponent<BoxCollider>();
		boxCollider.center = template.colliderAttach.center;
		boxCollider.size = template.colliderAttach.size;
		boxCollider.isTrigger = true;

	    cCollectable.transform.SetParent(transform.parent);
		cCollectable.transform.localScale = transform.localScale;
		cCollectable.transform.rotation = transform.rotation;
		cCollectable.transform.position = transform.position;

		return cCollectable;
	}
}
