/*
 * A ScriptableObject singleton, loaded lazily from Resources at "Data/GameAssets", that holds the
 * character and pet inventory ID lists. It also offers static build steps. Fill_InventoryModels
 * refills both lists from InventoryModel assets. Update_SkillCards and Update_Skills write Lua
 * sources to their runtime paths after passing them through GameGuard.Encode. Only
 * GetCharacterInventories calls Init itself; the other members read s_instance directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LuaFramework;

public class GameAssets : ScriptableObject {
	public List<string> CharactertInventories;
	public List<string> PetInventories;

	private static GameAssets s_instance = null;
	public static void Init() {
		if (s_instance == null)
			s_instance = Resources.Load<GameAssets>("Data/GameAssets");
	}

	public static List<string> GetCharacterInventories() {
		Init();

		// Returns null when the asset could not be loaded.
		return s_instance != null ? s_instance.CharactertInventories : null;
	}

	public static List<string> GetPetInventories() {
		return s_instance.PetInventories;
	}

	public static void Fill_InventoryModels() {
		s_instance.PetInventories.Clear();
		s_instance.CharactertInventories.Clear();
		List<InventoryModel> invModels = Resources.LoadAll<InventoryModel>(Globals.PATH_CHARACTER_INVENTORY).ToList();
		for (int i = 0; i < invModels.Count; i++) {
			// Models with id "Empty" go into neither list.
			if( invModels[i].id == "Empty" )
				continue;

			if (invModels[i].IsPet)
				s_instance.PetInventories.Add(invModels[i].id);
			else
				s_instance.CharactertInventories.Add(invModels[i].id);
		}
	}

	public static void Update_SkillCards() {
		string editorPath = Path.Combine(Globals.AssetPath, "skill-cards.lua");
		string gamePath = Path.Combine(Application.streamingAssetsPath, "skill-cards.lua");

		// Without the source file, the runtime copy is left as it was.
		if (!File.Exists(editorPath)) {
			Debug.LogError(" skill-cards.lua missing in Data folder!");
			return;
		}

		string blob = File.ReadAllText(editorPath);
		blob = GameGuard.Encode(blob, false);

		File.WriteAllText(gamePath, blob);
	}

	public static void Update_Skills() {
		string assetsPath = Globals.AssetPath + "/Skills";
		List<string> files = Helpers.GetFiles(assetsPath, ".lua");
		string path = Globals.AssetPath + "/Skills.lua";

		// Deleting, creating and closing leave an empty file, so the appends below start from
		// nothing.
		File.Delete(path);
		StreamWriter writer = File.CreateText(path);
		writer.Close();
		StreamWriter w = File.AppendText(path);

		for (int i = 0; i < files.Count; i++) {
			// The names from Helpers.GetFiles are used without their extension, since ".lua" is
			// appended here. Each file is followed by a newline so consecutive sources don't run
			// together.
			string skill_blob = File.ReadAllText(assetsPath+"/"+files[i] + ".lua");
			w.Write(skill_blob + "\n");
		}
		w.Close();

		string newPath = DashLegends.SkillSystem.DEFINITIONS_FILE;
		string blob = File.ReadAllText(path);
		blob = GameGuard.Encode(blob, false);

		File.WriteAllText(newPath, blob);
	}
}
