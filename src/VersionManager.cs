using System;
using UnityEngine;
using EltaDex.Misc;

/// <summary>
/// Knows the version this build ships with and asks the server for the latest one.
/// </summary>
public static class VersionManager
{
	/// <summary>
	/// Folder of the platform manifests, "ANDROID.txt" and "IOS.txt", shipped with the assets.
	/// </summary>
	public static string VERSIONS_PATH
	{
		get { return Globals.AssetPath + "/Versions/"; }
	}

	static PlatformManifest localManifest;

	/// <summary>
	/// Read once from this platform's manifest file.
	/// </summary>
	public static PlatformManifest GetLocalManifest()
	{
		if (localManifest != null)
			return localManifest;

		PlatformTarget platform = Application.platform == RuntimePlatform.IPhonePlayer ? PlatformTarget.IOS : PlatformTarget.ANDROID;
		string json = Helpers.OpenFileSync(VERSIONS_PATH + platform.ToString() + ".txt");
		localManifest = new PlatformManifest().FromJSON(json);
		return localManifest;
	}

	/// <summary>
	/// Sends the local manifest to the server and hands on the manifest it answers with; the
	/// caller compares the two.
	/// </summary>
	public static void IsNewVersionAvailable(Action<PlatformManifest> OnComplete, Action<ErrorCode> OnError = null)
	{
		RestAPI.CheckRemoteDeployment(GetLocalManifest(), (json) =>
		{
			PlatformManifest remote = new PlatformManifest().FromJSON(json);
			Debug.Log("VersionManager: local " + GetLocalManifest().version + ", remote " + remote.version);
			OnComplete(remote);
		}, OnError);
	}
}
