/*
 * Serializable entry for a level prefab: theme, decoration size, prefab path and an editor
 * collapse flag.
 */
using System;
using DashLegends;
using UnityEngine;

[Serializable]
public class LevelAsset
{
    public DashLegends.LevelTheme theme;
    public DecorationSize size;

    [AssetPathAttribute("Prefab", typeof(GameObject), true)]
    public string path = string.Empty;

	public bool isCollapsed = true;

	/// <summary>
	/// "Props/Tree.prefab" gives "Tree".
	/// </summary>
	public string GetName()
	{
	    return System.IO.Path.GetFileNameWithoutExtension(path);
	}
}
