using UnityEngine;
using LitJson;
using EltaDex.Utils;
using EltaDex.Misc;

namespace DashLegends
{
	/// <summary>
	/// Keeps the player online on the server: every STATUS_POLL_TIME seconds the status is asked
	/// for, which the server takes as a sign of life. A reply carrying requests raises
	/// REQUESTS_UPDATED. Also names and colours the statuses of friends.
	/// </summary>
	public static class UserStatusService
	{
		const string OWNER = "UserStatusService";

		public static void Init()
		{
			StopPolling();
			Poll();
			Timer.Create(Globals.STATUS_POLL_TIME, -1).OnStep(Poll).Owner(OWNER).Start();
		}

		public static void Poll()
		{
			RestAPI.GetUserStatus((string payload) =>
			{
				JsonData data = JsonMapper.ToObject(payload);
				if (data.Keys.Contains("requests") && data["requests"].Count > 0)
				{
					UIEvent.Emit(UIEvent.REQUESTS_UPDATED);
				}
			});
		}

		public static void StopPolling()
		{
			Timer.StopOwnedBy(OWNER);
		}

		/// <summary>
		/// The translated name of the status, e.g. the term "status_online".
		/// </summary>
		public static string StatusString(UserStatus status)
		{
			return L.T("status_" + status.ToString().ToLower());
		}

		public static Color StatusColor(UserStatus status)
		{
			switch (status)
			{
				case UserStatus.ONLINE:
					return Color.green;
				case UserStatus.RACING:
					return Color.yellow;
				default:
					return Color.gray;
			}
		}
	}
}
