using System.Collections.Generic;
using LitJson;
using EltaDex.Utils;

namespace DashLegends
{
	/// <summary>
	/// Requests from other players, read from the "requests" of the server's status reply
	/// ({userId, username, type, racePassword} each, the password empty but for race invites). A new request is queued and shown in the
	/// Request view, one at a time, every REQUESTS_NOTIFICATIONS_POLL_TIME seconds.
	/// </summary>
	public static class UserRequests
	{
		const string OWNER = "UserRequests";

		public static List<UserRequest> requestList = new List<UserRequest>();
		static List<UserRequest> unseen = new List<UserRequest>();

		public static void Init()
		{
			Timer.StopOwnedBy(OWNER);
			requestList.Clear();
			unseen.Clear();

			Timer.Create(Globals.REQUESTS_NOTIFICATIONS_POLL_TIME, -1).OnStep(ShowNext).Owner(OWNER).Start();
		}

		public static void PollForRequests()
		{
			RestAPI.GetUserStatus((string payload) =>
			{
				JsonData data = JsonMapper.ToObject(payload);
				if (!data.Keys.Contains("requests"))
					return;

				bool added = false;
				JsonData list = data["requests"];
				for (int i = 0; i < list.Count; i++)
				{
					UserRequest request = new UserRequest();
					request.userId = list[i]["userId"].ToString();
					request.username = list[i]["username"].ToString();
					request.type = list[i]["type"].ToString();
					request.racePassword = list[i]["racePassword"].ToString();

					// The server sends a request until it is answered, so a known one is skipped.
					if (Find(request) != null)
						continue;

					requestList.Add(request);
					unseen.Add(request);
					added = true;
				}

				if (added)
					TableView.NeedsUpdate<GameInviteTableView>();
			});
		}

		public static void DeleteRequest(UserRequest request)
		{
			requestList.Remove(request);
			unseen.Remove(request);
		}

		public static void DeleteAllGameInvitesFrom(string userId)
		{
			requestList.RemoveAll(r => r.type == "gameinvite" && r.userId == userId);
			unseen.RemoveAll(r => r.type == "gameinvite" && r.userId == userId);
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

		static UserRequest Find(UserRequest request)
		{
			return requestList.Find(r => r.userId == request.userId && r.type == request.type && r.racePassword == request.racePassword);
		}

		/// <summary>
		/// Shows the oldest unseen request unless the Request view is already open; stale
		/// invites are not shown.
		/// </summary>
		static void ShowNext()
		{
			if (unseen.Count == 0 || ViewManager.IsViewVisible("Request"))
				return;

			UserRequest request = unseen[0];
			unseen.RemoveAt(0);

			if (request.type == "gameinvite" && request.IsExpired())
				return;

			ViewManager.Show("Request", request);
		}
	}
}
