using UnityEngine;
using LitJson;
using EltaDex.Utils;

namespace DashLegends
{
	/// <summary>
	/// Asks the server for the player's status every STATUS_POLL_TIME seconds, which keeps the
	/// player online there. The reply brings the friends' statuses
	/// ({userId, status, online} each) and the requests other players sent
	/// ({userId, username, type, racePassword} each, the password only for race invites); the
	/// server sends each request once. Also names and colours a status.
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

				JsonData friends = data["friends"];
				for (int i = 0; i < friends.Count; i++)
				{
					string id = friends[i]["userId"].ToString();
					UserFriend friend = UserFriends.Friends.Find(f => f.userId == id);
					if (friend == null)
						continue;

					friend.isOnline = (bool)friends[i]["online"];
					friend.status = friend.isOnline ? (UserStatus)(int)friends[i]["status"] : UserStatus.OFFLINE;
				}
				TableView.Updated<FriendsTableView>();

				bool added = false;
				JsonData requests = data["requests"];
				for (int i = 0; i < requests.Count; i++)
				{
					UserRequest request = new UserRequest();
					request.userId = requests[i]["userId"].ToString();
					request.username = requests[i]["username"].ToString();
					request.type = requests[i]["type"].ToString();
					request.racePassword = requests[i].Keys.Contains("racePassword") ? requests[i]["racePassword"].ToString() : string.Empty;

					UserRequests.requestList.Add(request);
					added = true;

					// The lobby's invite list lets the friend who declined be invited again.
					if (request.type == "gamedecline")
						LobbyEvent.Emit(LobbyEvent.GAME_INVITE_DECLINE, null, null, 0, -1, request.username, request.racePassword);
				}

				if (added)
				{
					TableView.NeedsUpdate<GameInviteTableView>();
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
