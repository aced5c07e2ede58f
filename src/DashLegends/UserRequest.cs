using System;

namespace DashLegends
{
	/// <summary>
	/// A request another player sent: "friend", "friendaccept", "gameinvite" (with the race's
	/// password) or "gamedecline".
	/// </summary>
	public class UserRequest
	{
		/// <summary>
		/// A race invite older than this has gone stale: the inviter's lobby has moved on.
		/// </summary>
		public const int EXPIRE_MINUTES = 5;

		public string userId = string.Empty;
		public string username = string.Empty;
		public string type = string.Empty;
		public string racePassword = string.Empty;
		public bool Joined = false;
		public DateTime dateTimeReceived = DateTime.UtcNow;

		public int MinutesAgo()
		{
			return (int)(DateTime.UtcNow - dateTimeReceived).TotalMinutes;
		}

		public bool IsExpired()
		{
			return MinutesAgo() >= EXPIRE_MINUTES;
		}
	}
}
