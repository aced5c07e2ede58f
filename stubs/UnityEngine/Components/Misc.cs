// Stand-in for the engine's small services (UnityEngine): editor gizmos (nothing is drawn), the
// cursor and this machine's system information.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    /// <summary>This machine's values; nothing is drawn, so the graphics device is the engine's "Null Device".</summary>
    public static class SystemInfo
    {
        public static string deviceModel => ReadFirstLine("/sys/class/dmi/id/product_name") ?? "n/a";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceName => Environment.MachineName;
        public static string graphicsDeviceName => "Null Device";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;

        /// <summary>A SHA-1 hex digest of the machine id (or of the machine name where there is none).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
                using (var sha = SHA1.Create())
                {
                    var sb = new StringBuilder();
                    foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(id))) sb.Append(b.ToString("x2"));
                    return sb.ToString();
                }
            }
        }

        static string ReadFirstLine(string path)
        {
            try
            {
                var line = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                return string.IsNullOrEmpty(line) ? null : line;
            }
            catch (Exception) { return null; }
        }
    }
}
