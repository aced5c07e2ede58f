/*
 * Holds at most one pooled snow object under the level camera. Create skips when one exists or
 * SkillSystem.Chance(50) is true, and Destroy recycles it.
 */
using UnityEngine;
using EltaDex.Pool;
using DashLegends;
using EltaDex;

/// <summary>
/// Snowfall manager
/// </summary>
public class Snowfall
{
	static GameObject snow;

	public static void Create()
	{
		if(snow != null) return;
		if(SkillSystem.Chance(50) == true) return;

		snow = AssetPool.Get(R.Snowfall);
		snow.transform.SetParent(LevelCamera.Get().transform);
		snow.SetActive(true);
	}

	public static void Destroy()
	{
		if(snow == null) return;
		
		AssetPool.Recycle(snow);
		snow = null;
	}
}
