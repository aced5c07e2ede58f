using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Misc;
using DashLegends;

/// <summary>
/// Switches and test choices for developers. A player build carries no developer settings, so
/// Settings is empty and every switch is off; the dev race view fills the test choices.
/// </summary>
public static class Developer
{
	public class DeveloperSettings
	{
		public bool useGameGuard;
	}

	public static DeveloperSettings Settings = null;

	// Chosen in the dev race view: cards put in the player's slots, and bots get them too if
	// equipSkillsToBots is set.
	public static List<SkillCard> testSkillsList = new List<SkillCard>();
	public static bool equipSkillsToBots = false;

	// Chosen in the dev race view: the race is built on one segment of one theme.
	public static bool TestSegment = false;
	public static LevelTheme TestTheme;
	public static string testSegmentPrefabPath = string.Empty;

	public static void Init()
	{
		Settings = new DeveloperSettings();
	}

	public static bool UseFakeGooglePlay()
	{
		return false;
	}

	/// <summary>
	/// The fake Google Play account is tied to this device.
	/// </summary>
	public static string FakeGoolgePlayID()
	{
		return DeviceInfo.id;
	}

	public static bool IsLowDeviceProfile()
	{
		return false;
	}

	public static bool IsLowDeviceIphone()
	{
		return false;
	}

	public static SystemLanguage Language()
	{
		return SystemLanguage.English;
	}

	public static bool UseHeatmap()
	{
		return false;
	}

	public static bool DebugJson()
	{
		return false;
	}

	public static bool UseGameGuard()
	{
		return Settings != null && Settings.useGameGuard;
	}

	public static bool AlwaysSkipTutorialScene()
	{
		return false;
	}

	public static bool AlwaysShowLobbyTutorial()
	{
		return false;
	}

	public static bool IsDevPhoton()
	{
		return false;
	}

	/// <summary>
	/// The store page of the game for this platform.
	/// </summary>
	public static string StoreURL()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer ? Globals.STORE_URL_IOS : Globals.STORE_URL_ANDROID;
	}

	public static bool OverwriteLevelLength()
	{
		return false;
	}

	public static float LevelLength()
	{
		return Globals.LEVEL_LENGTH;
	}

	/// <summary>
	/// Sends a player's issue report to the game server's error report endpoint.
	/// </summary>
	public static void SubmitIssue(string title, string body, Action<string> OnComplete, Action<ErrorCode> OnError)
	{
		Hashtable data = new Hashtable();
		data["title"] = title;
		data["body"] = body;
		HTTP.Post(RestAPI.URL + RestAPI.EP_ERROR_REPORT, data, RestAPI.AuthorizationHeader, OnComplete, OnError);
	}
}
