using System.Collections.Generic;
using EltaDex.Utils;

namespace DashLegends
{
	/// <summary>
	/// Requests from other players, which come with the status reply (UserStatusService). Every
	/// REQUESTS_NOTIFICATIONS_POLL_TIME seconds the oldest one not yet shown opens the Request
	/// view, one at a time.
	/// </summary>
	public static class UserRequests
	{
		const string OWNER = "UserRequests";

		public static List<UserRequest> requestList = new List<UserRequest>();
		static List<UserRequest> shown = new List<UserRequest>();

		public static void Init()
		{
			Timer.StopOwnedBy(OWNER);
			requestList.Clear();
			shown.Clear();

			Timer.Create(Globals.REQUESTS_NOTIFICATIONS_POLL_TIME, -1).OnStep(ShowNext).Owner(OWNER).Start();
		}

		/// <summary>
		/// New requests arrive with the next status reply.
		/// </summary>
		public static void PollForRequests()
		{
			UserStatusService.Poll();
		}

		public static void DeleteRequest(UserRequest request)
		{
			requestList.Remove(request);
			shown.Remove(request);
		}

		public static void DeleteAllGameInvitesFrom(string userId)
		{
			requestList.RemoveAll(r => r.type == "gameinvite" && r.userId == userId);
		}

		/// <summary>
		/// Invites to a race whose password changed, e.g. for a rematch, lead to the new one.
		/// </summary>
		public static void UpdateGameID(string oldGameID, string newGameID)
		{
			for (int i = 0; i < requestList.Count; i++)
			{
				if (requestList[i].racePassword == oldGameID)
					requestList[i].racePassword = newGameID;
			}
		}

		/// <summary>
		/// Shows the oldest request not yet shown, unless the Request view is open; stale invites
		/// are passed over.
		/// </summary>
		static void ShowNext()
		{
			if (ViewManager.IsViewVisible("Request"))
				return;

			UserRequest request = requestList.Find(r => !shown.Contains(r) && !(r.type == "gameinvite" && r.IsExpired()));
			if (request == null)
				return;

			shown.Add(request);
			ViewManager.Show("Request", request);
		}
	}
}
