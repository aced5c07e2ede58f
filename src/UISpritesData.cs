/*
 * Holds a sprite list and indexes it by sprite name so sprites can be looked up by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISpritesData : ScriptableObject {
	public List<Sprite> sprites = new List<Sprite> ();
	Dictionary<string, Sprite> spritesByName = new Dictionary<string, Sprite> ();

	public void SetupSpritesByName ()
	{
		for (int i = 0; i < sprites.Count; i++) {
			// A null slot ends indexing, so sprites listed after it are not found by Get.
			if(sprites[i] == null)
			{
				return;
			}

			// Duplicate names keep the later sprite.
			spritesByName [sprites [i].name] = sprites [i];
		}
	}

	public Sprite Get(string id)
	{
		if (!spritesByName.ContainsKey (id)) {
			return null;
		}
		return spritesByName [id];
	}
}
