/*
 * Static helpers with no shared state. They cover platform codes, weighted random picks, number
 * and enum formatting, and file and Resources listings. They also cover username and email checks,
 * synchronous file loading, a quadratic Bézier point and small Roman numerals. GetEnumName relies
 * on UppercaseFirst; the other methods stand alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;



public static class Helpers
{

    /// <summary>
    /// Both editors share ED, and any platform not listed gives XX.
    /// </summary>
    public static string ShortPlatformHash()
    {

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "AN";
            case RuntimePlatform.OSXPlayer:
                return "AP";
            case RuntimePlatform.WindowsPlayer:
                return "WI";
            case RuntimePlatform.WindowsEditor:
                return "ED";
            case RuntimePlatform.OSXEditor:
                return "ED";
            case RuntimePlatform.IPhonePlayer:
                return "IO";
            default:
                return "XX";

        }
    }

    /// <summary>
    /// Walks a running total until it reaches a point drawn in [0, sum], so index i has a chance of
    /// weights[i]/sum. Example: with weights {1, 3} and a random value of 0.5, the point is 2; the
    /// totals are 1 and then 4, so the index is 1. An empty list returns 0.
    /// </summary>
    public static int WeightedRandomIndex(List<float> weights)
    {
        float sum = weights.Sum((x) => Convert.ToSingle(x));

        float random = UnityEngine.Random.value * sum;

        float solution = 0;
        int returnResult = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            solution += weights[i];
            if (solution >= random)
            {
                return i;
            }
        }
        return returnResult;
    }

	/// <summary>
	/// Example: 12345 formats as "12,345", which is longer than 4, so two characters are dropped,
	/// giving "12,3K" and then "12.3K". 10000 becomes "10.0K" and then "10K" once ".0" is removed.
	/// Values below 1000 pass through unchanged.
	/// </summary>
	public static string KFormat(this int input)
	{
		string result = input.ToString("#,0");
		if (result.Length > 4) {
			result = result.Remove (result.Length - 2, 2);
			result += "K";
			result = result.Replace (",", ".");
			result = result.Replace (".0", string.Empty);
		}
		return result;
	}


	/// <summary>
	/// A name such as FAST_MODE becomes Fast_mode; a value with no defined member gives an empty
	/// string.
	/// </summary>
	public static string GetEnumName<T>(T s)
	{
		string name = Enum.GetName(typeof(T), s);
		return UppercaseFirst(name);
	}

	//Converts the first char of a string to uppercase
	public static string UppercaseFirst(string s)
	{
		// Check for empty string.
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}

		// Lowercasing first means "hELLO" becomes "Hello".
		s = s.ToLower();


		// Return char and concat substring.
		return char.ToUpper(s[0]) + s.Substring(1);
	}


    /// <summary>
    /// Returns names without extensions for files directly in path and skips any name containing
    /// .meta; an empty filter keeps every extension, otherwise it must equal FileInfo.Extension
    /// including the dot, for example ".prefab".
    /// </summary>
    public static List<string> GetFiles(string path, string filterExtension = "")
    {
        List<string> files = new List<string>();
        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] prefabs = dir.GetFiles();
        foreach (FileInfo f in prefabs)
        {
            if (f.Name.IndexOf(".meta") != -1) continue;
            if (f.Extension != filterExtension && filterExtension != string.Empty ) continue;
            files.Add(Path.GetFileNameWithoutExtension(f.Name));
        }
        return files;
    }

    /// <summary>
    /// Returns direct subfolder names and skips any name that contains a dot.
    /// </summary>
    public static List<string> GetFolders(string path)
    {
        List<string> files = new List<string>();
        DirectoryInfo dir = new DirectoryInfo(path);
        DirectoryInfo[] prefabs = dir.GetDirectories();
        foreach (DirectoryInfo f in prefabs)
        {
            if (f.Name.IndexOf(".") != -1) continue;
            files.Add(f.Name);
        }
        return files;
    }

	/// <summary>
	/// Clears the list and then adds the names of all assets LoadAll returns for the Resources
	/// path; the assets themselves are loaded to get their names.
	/// </summary>
	public static void GetResourcesListInFolder(ref List<string> stringList, string path)
	{
	    stringList.Clear();
        UnityEngine.Object[] list = UnityEngine.Resources.LoadAll(path);

        for (int i = 0; i < list.Length; i++)
	    {
            stringList.Add(list[i].name);
	    }
	}

    /// <summary>
    /// Same as above, but limited to assets of type T.
    /// </summary>
    public static void GetResourcesListInFolder<T>(ref List<string> stringList, string path)
    {
        stringList.Clear();
        UnityEngine.Object[] list = UnityEngine.Resources.LoadAll(path, typeof(T));


        for (int i = 0; i < list.Length; i++)
        {
            stringList.Add(list[i].name);
        }
    }


    /// <summary>
    /// Returns null when the folder does not exist, otherwise the .prefab files directly inside it.
    /// </summary>
    public static FileInfo[] GetPrefabsInFolder(string folder)
    {

        DirectoryInfo dir = new DirectoryInfo(folder);
        if (!dir.Exists)
        {
            return null;
        }

        return dir.GetFiles("*.prefab");
    }

    /// <summary>
    /// Joins Application.dataPath, "/Resources/" and path without any separator handling, so
    /// "Levels/1" gives dataPath + "/Resources/Levels/1".
    /// </summary>
    public static string GetResourcesPath(string path)
    {
        StringBuilder pathstring = new StringBuilder(string.Empty);
        pathstring.Append(Application.dataPath);
        pathstring.Append("/Resources/");
        pathstring.Append(path);
        return pathstring.ToString();
    }


    /// <summary>
    /// Concatenates the ToString of each element; a null element throws.
    /// </summary>
    public static string BuildString(object[] stringlist)
    {
        StringBuilder builder = new StringBuilder(string.Empty);
        for (int i = 0; i < stringlist.Length; i++)
        {
            builder.Append(stringlist[i].ToString());
        }
        return builder.ToString();
    }

    /// <summary>
    /// A letter first, followed by at least one more allowed character, so "a1" passes while "a"
    /// and "1a" fail.
    /// </summary>
    public static bool IsValidUsername(string username)
    {
        return Regex.IsMatch(username, "^[a-zA-Z][a-z0-9A-Z-_]+$");
    }

    /// <summary>
    /// The local part is runs of word or listed symbol characters joined by single dots. After the
    /// @ comes either dotted labels ending in a 2–4 letter suffix, or four dot-separated groups of
    /// 1–3 digits. \z anchors the absolute end.
    /// </summary>
    public static bool IsValidEMail(string email)
    {
        return Regex.IsMatch(email, @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))\z");
    }


    /// <summary>
    /// Outside Android a path that fails File.Exists returns empty at once, and a URL path ends
    /// here too. On Android, URL paths go to WWW, and the caller spins until the download finishes
    /// or an error appears; an error ends the wait with an empty result. Other paths use
    /// File.ReadAllText, and a failure logs the message and returns empty.
    /// </summary>
    public static string OpenFileSync(string path)
    {
        if (Application.platform != RuntimePlatform.Android && !File.Exists(path)) return string.Empty;

        if (path.Contains("://"))
        {
            WWW www = new WWW(path);
            while (!www.isDone)
            {
                if (string.IsNullOrEmpty(www.error) == false)
                {
                    Debug.Log(www.error);
                    return string.Empty;
                }
            }
            return www.text;

        }

        try
        {
            return File.ReadAllText(path);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        return string.Empty;

    }


    /// <summary>
    /// t is clamped to [0, 1]; t = 0.5 gives 0.25·p0 + 0.5·p1 + 0.25·p2.
    /// </summary>
    public static Vector3 GetQBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        t = Mathf.Clamp01(t);
        var oneMinusT = 1f - t;
        return oneMinusT * oneMinusT * p0 +
        2f * oneMinusT * t * p1 +
        t * t * p2;
    }

    /// <summary>
    /// Only 1 to 4 are mapped; every other value returns "XX".
    /// </summary>
    public static string IntToRoman(int v)
    {
        switch (v)
        {
            case 1:
                return "I";
            case 2:
                return "II";
            case 3:
                return "III";
            case 4:
                return "IV";
        }

        return "XX";
    }
}
