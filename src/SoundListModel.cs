/*
 * Defines the asset listing each sound bank's prefab, ID and instance limit, loaded from Resources
 * under Globals.PATH_AUDIO and read by SoundBank.Preload and Create.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[Serializable]
public class SoundBankModel
{
	public GameObject prefab;
	public string id;
	public int MaxInstances;
}
public class SoundListModel : ScriptableObject
{
	public List<SoundBankModel> items;
	public string id;

	public static SoundListModel Create(string id)
	{		
		SoundListModel model = ScriptableObject.CreateInstance<SoundListModel>();		
		model.id = id;		
		model.items = new List<SoundBankModel>();		
		return model;
	}
	public static bool Save(SoundListModel model)
	{
		bool result = false;

		if (string.IsNullOrEmpty(model.id))
			return result;

		return result;
	}	
	public static SoundListModel Load(string model)
	{		
		// The as cast gives null when the asset is missing or of another type.
		SoundListModel file = Resources.Load(Globals.PATH_AUDIO + model) as SoundListModel;		
		return file;
	}	
	public static bool Exists(string id)
	{
		string path = "Assets/Resources/" + Globals.PATH_AUDIO + id + ".asset";		
		return File.Exists(path);
	}

}
