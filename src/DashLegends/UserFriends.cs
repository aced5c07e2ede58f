using System.Collections.Generic;
using System;
using EltaDex.Utils;
using EltaDex.Misc;
using EltaDex.Statistics;
using LitJson;

namespace DashLegends
{
    public class UserFriend
    {
        public string username = string.Empty;
        public string userId = string.Empty;
        public UserFriendState friendState = UserFriendState.NONE;
        public string lastClientVersion = string.Empty;
        public int level = -1;
        public UserStatus status;
        public bool isOnline;
        public string inventory = string.Empty;

        public static UserFriend FromData(JsonData data)
        {
            UserFriend f = new UserFriend();
            f.userId = data["userId"].GetString();
            f.username = data["username"].ToString();
            f.friendState = (UserFriendState)(int.Parse(data["state"].ToString()));
            f.status = (UserStatus)(int.Parse(data["status"].ToString()));
            f.isOnline = data["online"].GetBoolean();
            f.inventory = data["inventory"].GetString();
            f.lastClientVersion = data["last_client_version"].ToString();
            f.level = int.Parse(data["level"].ToString());
            if (!f.isOnline) f.status = UserStatus.OFFLINE;
            return f;
        }
    }

    public class UserFriends
    {
        public static DateTime friendsOnlineNotificationTime = DateTime.MinValue;

        public static List<UserFriend> Friends = new List<UserFriend>();

        public static void UpdateFriends(System.Action OnComplete = null, Action<ErrorCode> OnError = null)
        {
            RestAPI.GetFriends((string payload) =>
            {
                Friends.Clear();

                JsonData content = null;

                try
                {
                    content = JsonMapper.ToObject<JsonData>(payload);
                }
                catch
                {
                    if (OnError != null) OnError(ErrorCode.INVALID_JSON_DATA);
                    return;
                }

                if (!content.Keys.Contains("friends"))
                    return;

                JsonData data = content["friends"];

                if (data.IsArray)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        JsonData fUser = data[i];
                        UserFriend f = UserFriend.FromData(fUser);
                        Friends.Add(f);
                    }
                }

                TableView.Updated<FriendsTableView>();

                if (OnComplete != null) OnComplete();
            }, (ErrorCode errorCode) =>
            {
                if (OnError != null) OnError(errorCode);
            });
        }

        public static void FakeRequestFriendShip(string userId, System.Action OnComplete = null, System.Action OnError = null)
        {
            Analytics.SendActionEvent("AddFakeFriend");

            UserFriend f = new UserFriend();
            f.userId = userId;
            f.username = string.Empty;
            f.friendState = UserFriendState.WAITING_APPROVE;
            Friends.Add(f);

            TableView.Updated<FriendsTableView>();

            if (OnComplete != null) OnComplete();
        }

        public static void RequestFriendship(string userId, System.Action OnComplete = null, System.Action OnError = null)
        {
            Analytics.SendActionEvent("AddFriend");

            if (IsFriend(userId))
            {
                if (OnError != null) OnError();
                return;
            }

            RestAPI.RequestFriendship(userId, (string payload) =>
            {
                UserFriend f = new UserFriend();
                f.userId = userId;
                f.username = string.Empty;
                f.friendState = UserFriendState.WAITING_APPROVE;
                Friends.Add(f);

                TableView.Updated<FriendsTableView>();

                if (OnComplete != null) OnComplete();
            }, (ErrorCode error) =>
            {
                if (OnError != null) OnError();
            });
        }

        public static void RequestFriendFromUsername(string username)
        {
            RestAPI.GetUserAccountData(username, delegate (string userData)
            {
                JsonData content = JsonMapper.ToObject<JsonData>(userData);
                string friendUserId = content["id"].ToString();
                RequestFriendship(friendUserId);
            });
        }

        public static void ApproveFriendship(string userId, System.Action OnComplete = null, System.Action OnError = null)
        {
            RestAPI.ApproveFriend(userId, (string payload) =>
            {
                TableView.NeedsUpdate<FriendsTableView>();
                UserEvent.Emit(UserEvent.FRIENDS_UPDATED);
                if (OnComplete != null) OnComplete();
            }, (ErrorCode errorCode) =>
            {
                if (OnError != null) OnError();
            });
        }

        public static void DeclineFriendship(string userId, System.Action OnComplete = null, System.Action OnError = null)
        {
            RestAPI.DeclineFriend(userId, (string payload) =>
            {
                DeleteFromList(userId);

                TableView.Updated<FriendsTableView>();
                UserEvent.Emit(UserEvent.FRIENDS_UPDATED);
                UserRequests.DeleteAllGameInvitesFrom(userId);
                if (OnComplete != null) OnComplete();
            }, (ErrorCode errorCode) =>
            {
                if (OnError != null) OnError();
            });
        }

        public static void DeleteFriendship(string userId, System.Action OnComplete = null, System.Action OnError = null)
        {
            RestAPI.DeleteFriend(userId, (string payload) =>
            {
                DeleteFromList(userId);

                TableView.Updated<FriendsTableView>();
                UserEvent.Emit(UserEvent.FRIENDS_UPDATED);
                UserRequests.DeleteAllGameInvitesFrom(userId);
                if (OnComplete != null) OnComplete();
            }, (ErrorCode errorCode) =>
            {
                if (OnError != null) OnError();
            });
        }

        public static bool IsFriendByUsername(string username)
        {
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].username == username) return true;
            }

            return false;
        }

        public static bool IsFriend(string userId)
        {
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].userId == userId) return true;
            }

            return false;
        }

        public static bool IsFriendOnline(string userId)
        {
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].userId == userId && Friends[i].isOnline) return true;
            }

            return false;
        }

        public static UserFriend GetApprovedFriendById(string userId)
        {
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].userId == userId && Friends[i].friendState >= UserFriendState.FRIENDS)
                {
                    return Friends[i];
                }
            }

            return null;
        }

        public static void ChangeState(string userId, UserFriendState state)
        {
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].userId == userId) Friends[i].friendState = state;
            }
        }

        public static void DeleteFromList(string userId)
        {
            for (int i = Friends.Count - 1; i >= 0; i--)
            {
                if (Friends[i].userId == userId) Friends.Remove(Friends[i]);
            }
        }

        public static bool CanNotify()
        {
            if ((DateTime.Now - friendsOnlineNotificationTime).TotalSeconds < 600) return false;
            return true;
        }

        public static void NotifyForOnlineFriends()
        {
            if (!CanNotify()) return;
            friendsOnlineNotificationTime = DateTime.Now;

            List<string> friendNames = new List<string>();

            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].friendState != UserFriendState.FRIENDS || !Friends[i].isOnline) continue;
                friendNames.Add(Friends[i].username);
            }

            if (friendNames.Count == 0)  return;
            string text = String.Empty;

            if (friendNames.Count > 1)
            {
                int replaceOverNamesLength = friendNames.Count - 1;
                friendNames.RemoveRange(1, friendNames.Count - 1);
                text = String.Format(L.T("notification_online_friends_more"), String.Join(",", friendNames.ToArray()), replaceOverNamesLength.ToString());
            }
            else
            {
                text = String.Format(L.T("notification_online_friends"), String.Join(",", friendNames.ToArray()));
            }

            Notifications.Show(text);
        }
    }
}
