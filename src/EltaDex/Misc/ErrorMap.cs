/*
 * Builds a table from each ErrorCode's numeric value to its lowercased name, which serves as a
 * translation key. Message translates that key through L.T, falling back to unknown_error, and
 * CodeFromMessage maps a key back to its code.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace EltaDex.Misc
{
    public class ErrorMap
    {
		private static Dictionary<int, string> map = new Dictionary<int, string>();
		private static bool IsInitialized = false;

		static ErrorMap () {
			Init();
        }

        public static void Init () {
			if (IsInitialized)
                return;

            ErrorCode[] codes = (ErrorCode[])System.Enum.GetValues(typeof(ErrorCode));

			for (int i = 0; i < codes.Length; i++) {
				map.Add((int)codes[i], codes[i].ToString().ToLower());
            }

			IsInitialized = true;
        }

		public static string Message (ErrorCode code) {
			return map.ContainsKey((int)code) ? Utils.L.T(map[(int)code]) : Utils.L.T("unknown_error");
        }

		public static ErrorCode CodeFromMessage (string message) {
			// Expects the untranslated key; anything else yields NONE.
			if (!map.ContainsValue(message))
				return ErrorCode.NONE;
			
			return (ErrorCode)map.FirstOrDefault(item => item.Value == message).Key;
		}
	}
}
