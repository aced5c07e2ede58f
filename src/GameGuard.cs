using System.Collections;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hides the game's data from a reader: server traffic, local saves and definitions. The hiding
/// algorithm is not part of this source, so Encode and Decode hand the text back unchanged and
/// ProtectFields leaves the fields as they are.
/// </summary>
public static class GameGuard
{
	/// <summary>
	/// keyed picks which key of the algorithm hides the text.
	/// </summary>
	public static string Encode(string text, bool keyed = true)
	{
		return text;
	}

	public static string Decode(string text, bool keyed = true)
	{
		return text;
	}

	/// <summary>
	/// MD5 digest of the UTF-8 text as lowercase hex.
	/// </summary>
	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static void ProtectFields(ref Hashtable fields)
	{
	}
}
