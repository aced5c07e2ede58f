/*
 * A row in the friend-race invite list. SetUser fills it from a friend record and stores the
 * friend's client version. The invite button is wired once in Awake. It refuses a friend whose
 * version differs from the local manifest. Otherwise it sends a game invite and, when the server
 * answers, records the cooldown and redraws the list.
 */
using UnityEngine.UI;
using UnityEngine;
using DashLegends;
using EltaDex.Pool;
using EltaDex.Utils;
using TMPro;


public class FriendInviteTableViewItem : BaseFriendTableViewItem
{
    public Button inviteButton;
    public TextMeshProUGUI onlineStatus;

    string friendClientVersion = string.Empty;

    void Awake()
    {
        // Clearing the listeners first keeps exactly one handler on the button.
        inviteButton.onClick.RemoveAllListeners();

        inviteButton.onClick.AddListener(() =>
        {
             if(friendClientVersion != VersionManager.GetLocalManifest().version)
            {
                ViewManager.ShowNotificationDialog(
                    string.Format(L.T("friend_incompatible_version", "You friend has a different client version ({0}) than yours ({1})"), friendClientVersion, VersionManager.GetLocalManifest().version));
                return;
            }

            EltaDex.Statistics.Analytics.SendActionEvent("InviteFriend");
            // The cooldown is keyed by the username shown at the tap: by the server's answer the
            // list may be rebuilt and this pooled row show another friend, so the list redraws.
            string username = usernameText.text;
            RestAPI.GameInviteFriend(NetworkManager.FriendRacePassword, userId, (string payload) =>
            {
                FriendInviteTableView.AddInvite(username);
                TableView.Updated<FriendInviteTableView>();
            });
        });
    }

    public void SetUser(UserFriend friend)
    {
        // A null friend leaves the row showing what it showed before.
        if(friend == null)
        {
            return;
        }

        inviteButton.gameObject.SetActive(true);

        // Kept for the version check that runs when the invite button is tapped.
        friendClientVersion = friend.lastClientVersion;
        
        SetUsername(friend.username);
        SetUserId(friend.userId);
        SetInventory(friend.inventory);
        SetLevel(friend.level);

        L.SetText(onlineStatus, UserStatusService.StatusString(friend.status));
        onlineStatus.color = UserStatusService.StatusColor(friend.status);
    }
}
