/*
 * Caches sprite sets per category, loading each once from Resources on first request and then
 * looking sprites up by name. ReleaseAll drops every cached set, so the next request reloads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISprites
{
	public static Dictionary<string, UISpritesData> spritesData = new Dictionary<string, UISpritesData> ();

	public static Sprite Get(string category, string id)
	{
		UISpritesData sprite =  null;

		if(!spritesData.ContainsKey(category)) {
			LoadData (category);
		}
		// After LoadData the key is present, so this lookup does not miss.
		sprite = spritesData [category];

		if (sprite == null) {
			return null;
		}


		return spritesData[category].Get (id);
	}


	public static void LoadData(string category)
	{
		// A category maps to a resource path, e.g. "League" loads Data/Sprites/LeagueSprites.
		string path = "Data/Sprites/" + category + "Sprites";
		UISpritesData spriteData = Resources.Load<UISpritesData>(path);
		spriteData.SetupSpritesByName ();
		spritesData [category] = spriteData;
	}

	public static void ReleaseAll()
	{
		spritesData.Clear ();
	}

}
