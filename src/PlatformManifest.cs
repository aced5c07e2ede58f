using UnityEngine;

public class PlatformManifest
{
    public PlatformTarget platform;
    public int major, minor, patch;
    
    public string version
    {
        get
        {
            // For example, 1, 2 and 10 give "1.2.10".
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(major);
            sb.Append(".");
            sb.Append(minor);
            sb.Append(".");
            sb.Append(patch);
            return sb.ToString();
        }

        set
        {
            // Needs at least three dot-separated parts; "1.2" throws when the third part is read,
            // extra parts are ignored, and a non-numeric part throws a FormatException.
            string[] versions = value.Split('.');
            major = System.Convert.ToInt32(versions[0]);
            minor = System.Convert.ToInt32(versions[1]);
            patch = System.Convert.ToInt32(versions[2]);
        }
    }
    
    public bool hasChanged;
    public string changes = CHANGES_NONE;
    public static PlatformManifest EmptyManifest = new PlatformManifest();
    public static string CHANGES_NONE = "none";
    public string updateURL = string.Empty;

    public PlatformManifest() { }

    public override bool Equals(object obj)
    {
        // Equals and GetHashCode keep reference identity, while == and != compare versions.
        return (object)this == obj;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Converts the current platform manifest to JSON
    /// </summary>
    /// <returns>The JSON.</returns>
    public string ToJSON()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        LitJson.JsonWriter writer = new LitJson.JsonWriter(sb);
        ToWriter(ref writer);

        return sb.ToString();
    }

    /// <summary>
    /// From JSON.
    /// </summary>
    /// <returns>The JSON.</returns>
    /// <param name="json">Json.</param>
    public PlatformManifest FromJSON(string json)
    {
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(new LitJson.JsonReader(json));
        // Enum.Parse is case-sensitive and throws on a name that is not a PlatformTarget member.
        platform = (PlatformTarget)System.Enum.Parse(typeof(PlatformTarget), data["platform"].ToString());
        version = data["version"].ToString();
        changes = data["changes"].ToString();
        updateURL = data["updateURL"].ToString();

        // Fills this instance and returns it, so a call can be chained after construction.
        return this;
    }

    /// <summary>
    /// To the writer.
    /// </summary>
    /// <returns>The writer.</returns>
    /// <param name="writer">Writer.</param>
    public void ToWriter(ref LitJson.JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("platform");
        writer.Write(platform.ToString());
        writer.WritePropertyName("version");
        writer.Write(version);
        writer.WritePropertyName("changes");
        writer.Write(changes);
        writer.WritePropertyName("updateURL");
        writer.Write(updateURL);
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Syncs the local file with our own platform file
    /// </summary>
    public void SyncLocal()
    {
        // VERSIONS_PATH is joined without a separator, so it must end with one. Any file already
        // there for this platform is overwritten.
        System.IO.File.WriteAllText(VersionManager.VERSIONS_PATH + platform.ToString() + ".txt", ToJSON());
    }

    public void SyncRemote()
    {
    }

    /// <summary>
    /// Returns true if we are greater than p2
    /// </summary>
    /// <param name="p1">The 1st platform manifest.</param>
    /// <param name="p2">The 2nd platform manifest.</param>
    public static bool operator > (PlatformManifest p1, PlatformManifest p2)
    {
        // Orders numerically part by part, so 1.2.10 is greater than 1.2.9. Platform is not
        // compared, and a null on either side gives false.
        return
            (object)p1 != null &&
            (object)p2 != null &&
            (p1.major > p2.major ||
            (p1.major == p2.major && p1.minor > p2.minor) ||
            (p1.major == p2.major && p1.minor == p2.minor && p1.patch > p2.patch));
    }
        
    /// <summary>
    /// Returns true if we are less than p2
    /// </summary>
    /// <param name="p1">The 1st platform manifest.</param>
    /// <param name="p2">The 2nd platform manifest.</param>
    public static bool operator < (PlatformManifest p1, PlatformManifest p2)
    {
        return p1 != p2 && !(p1 > p2);
    }
        
    /// <summary>
    /// Returns true if p1 = p2
    /// </summary>
    /// <param name="p1">The 1st platform manifest.</param>
    /// <param name="p2">The 2nd platform manifest.</param>
    public static bool operator == (PlatformManifest p1, PlatformManifest p2)
    {
        if ((object)p1 == null && (object)p2 == null)
        {
            return true;
        }
        if ((object)p1 != null && (object)p2 == null)
        {
            return false;
        }
        if ((object)p1 == null && (object)p2 != null)
        {
            return false;
        }
        // Only the version numbers count: two manifests for different platforms with the same
        // version are equal, and changes and updateURL are ignored.
        return p1.major == p2.major && p1.minor == p2.minor && p1.patch == p2.patch;
    }
        
    /// <summary>
    /// Returns true if we are greater or less than
    /// p2, but false if p1 == p2
    /// </summary>
    /// <param name="p1">The 1st platform manifest.</param>
    /// <param name="p2">The 2nd platform manifest.</param>
    public static bool operator != (PlatformManifest p1, PlatformManifest p2)
    {
        return !(p1 == p2);
    }
}
