/*
 * Reads device descriptors from Unity SystemInfo, gives them out as markdown text or a hashtable,
 * and picks a performance profile for the device. Init must run first. It starts bootWatch and
 * fills the static fields that ToIssue, ToHashtable and DetectDeviceProfile read, and bootWatch is
 * null until it runs. DetectDeviceProfile reuses a profile saved in PlayerPrefs if there is one.
 * Otherwise it works out the profile from the time elapsed since Init and saves it.
 */
using System.Diagnostics;
using System.Text;

public class DeviceInfo  {
  public static string model;
  public static string type;
  public static string id;
  public static string graphics;
  public static string os;
  public static string name;
  public static Stopwatch bootWatch;
  public static DeviceProfile Profile = DeviceProfile.HIGH_END;
  static string deviceProfileKey = "deviceprofile";


  public static string PersistentDataPath {

    get {

      if ( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && string.IsNullOrEmpty( UnityEngine.Application.persistentDataPath ) ) {
        return "/data/data/com.game.dashlegends/files";
      }

      return UnityEngine.Application.persistentDataPath;
    }
  }

  public static void Init() {

    bootWatch = new Stopwatch();
    bootWatch.Start();

    model = UnityEngine.SystemInfo.deviceModel.ToString();
    type = UnityEngine.SystemInfo.deviceType.ToString();
    id = UnityEngine.SystemInfo.deviceUniqueIdentifier.ToString() + Helpers.ShortPlatformHash();
    graphics = UnityEngine.SystemInfo.graphicsDeviceName.ToString();
    os = UnityEngine.SystemInfo.operatingSystem.ToString();
    name = UnityEngine.SystemInfo.deviceName.ToString();
  }

  public static string ToIssue() {

    StringBuilder result = new StringBuilder();
    // AppendLine plus the embedded "\n" leaves a blank line after each markdown bullet.
    result.AppendLine( "* **model**: " + model + "\n" );
    result.AppendLine( "* **type**: " + type + "\n" );
    result.AppendLine( "* **id**: " + id + "\n" );
    result.AppendLine( "* **graphics**: " + graphics + "\n" );
    result.AppendLine( "* **os**: " + os + "\n" );
    result.AppendLine( "* **name**: " + name + "\n" );

    return result.ToString();
  }

  public static System.Collections.Hashtable ToHashtable() {

    return new System.Collections.Hashtable {
      { "model", model },
      { "type", type },
      { "id", id },
      { "graphics", graphics },
      { "os", os },
      { "name", name }
    };
  }

  public static void DetectDeviceProfile()
  {
    // A developer low-profile override wins before any timing or saved value is read, and in that
    // case bootWatch is left running.
    if (Developer.IsLowDeviceProfile()) {
      Profile = DeviceProfile.LOW_END;
      return;
    }

    bootWatch.Stop();

    float bootTotal = (float)bootWatch.Elapsed.TotalSeconds;

    // -1 is the default when nothing was saved. Any non-negative value is a DeviceProfile stored
    // as an int, so the first profile detected is reused on later launches.
    int savedDeviceProfile = UnityEngine.PlayerPrefs.GetInt( deviceProfileKey, -1 );

    if (savedDeviceProfile >= 0) {
      Profile = (DeviceProfile)savedDeviceProfile;
      return;
    }

    Profile = DeviceProfile.HIGH_END;

    // Only Android can be marked low-end by boot time. For example, if the threshold were 5 and
    // the time from Init to here were 7.2 seconds, Profile becomes LOW_END.
    if ( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && bootTotal > Globals.DEVICE_LOW_END_TIME_THRESHOLD ) {
      Profile = DeviceProfile.LOW_END;
    }

    UnityEngine.PlayerPrefs.SetInt( deviceProfileKey, (int)Profile );
  }

  public static bool IsLowProfile {

    get {
      return Profile == DeviceProfile.LOW_END;
    }
  }

  public static bool IsLowDeviceIphone() {

    if ( Developer.IsLowDeviceIphone() ) return true;

    if ( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer && IsLowProfile ) return true;

    return false;
  }
}
