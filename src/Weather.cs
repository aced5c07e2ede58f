using UnityEngine;
using DashLegends;
using EltaDex.FX;

/// <summary>
/// Manages world weather FX changes
/// </summary>
public class Weather
{
	public static void Create()
	{
		if(RaceWorld.Theme == LevelTheme.SNOW)
		{
			Snowfall.Create();
		}
	}

	public static void Destroy()
	{
		// Acts only while the theme is still SNOW, so changing the theme first leaves any snow in
		// place.
		if(RaceWorld.Theme == LevelTheme.SNOW)
		{
			Snowfall.Destroy();
		}
	}
}
