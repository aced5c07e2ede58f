/*
 * A row in the friends list. SetUser stores the friend and shows the controls for the row kind.
 * Confirmed friends get the delete button and a status label; pending requests get delete and
 * approve, with both buttons enabled again. Awake wires the buttons once. Profile opens the user
 * card. Delete asks for confirmation, then declines a pending request or removes a friendship.
 * Approve accepts a request. Each request disables both action buttons until its success or
 * failure callback enables them again.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using DashLegends;
using EltaDex.Utils;

public class FriendItemView : BaseFriendTableViewItem
{
    public Button profileButton;
    public Button deleteButton;
    public Button approveButton;

    public TextMeshProUGUI onlineStatus;

     UserFriend friend;

    public void SetUser(UserFriend friend, FriendItemViewType viewType)
    {
        this.friend = friend;

        // Pooled rows are reused, so every kind that changes visibility sets all three controls
        // explicitly.
        switch (viewType)
        {
            case FriendItemViewType.FRIEND_LIST_FRIENDS:
                {
                    deleteButton.gameObject.SetActive(true);
                    approveButton.gameObject.SetActive(false);
                    onlineStatus.gameObject.SetActive(true);
                }
                break;
            case FriendItemViewType.FRIEND_LIST_WAITING_ANSWER:
                {
                    deleteButton.gameObject.SetActive(true);
                    approveButton.gameObject.SetActive(true);
                    onlineStatus.gameObject.SetActive(false);

                    ChangeButtonsState(true);
                }
                break;
            // This kind changes nothing, so visibility stays as the reused row last had it.
            case FriendItemViewType.GAME_INVITE:
                {
                }
                break;
        }


        // Status text and colour are set even when the status label is hidden.
        L.SetText(onlineStatus, UserStatusService.StatusString(friend.status));
        onlineStatus.color = UserStatusService.StatusColor(friend.status);

        SetUserId(friend.userId);
        SetUsername(friend.username);
        SetInventory(friend.inventory);
        SetLevel(friend.level);
    }


    void Awake()
    {
        profileButton.onClick.RemoveAllListeners();
        deleteButton.onClick.RemoveAllListeners();
        approveButton.onClick.RemoveAllListeners();

        profileButton.onClick.AddListener(() =>
        {
            ViewManager.Show("UserCard", usernameText.text);
        });

        deleteButton.onClick.AddListener(() =>
        {
            // Registers a temporary tag parser so that the localized prompt gets this row's
            // username for the user tag. Other tags pass through unchanged. Removing the parser
            // right after the lookup keeps it out of later translations.
            L.AddTagParser("delete_user", (key) =>
            {
                   if(key == "user")
                    return usernameText.text;

                    return key;
            });

            string text = L.T("delete_user_from_friends");

            L.RemoveTagParser("delete_user");

            ViewManager.ShowTwoButtonDialog(text, L.T("delete"), () =>
            {
                // Disabling both buttons prevents a second request while this one is in flight.
                // The success and failure callbacks both enable them again.
                ChangeButtonsState(false);

                // The friend is read when the dialog is confirmed, so the branch follows the most
                // recent SetUser.
                if(friend.friendState == UserFriendState.WAITING_ANSWER)
                {
                    UserFriends.DeclineFriendship(userId, () =>
                        {
                            ChangeButtonsState(true);
                        }, () =>
                        {
                            ChangeButtonsState(true);
                        });
                }
                else
                {
                    UserFriends.DeleteFriendship(userId, () =>
                        {
                            ChangeButtonsState(true);
                        }, () =>
                        {
                            ChangeButtonsState(true);
                        });
                }
               
                
            }, L.T("button_cancel"));
        });

        approveButton.onClick.AddListener(() =>
        {
            ChangeButtonsState(false);

            UserFriends.ApproveFriendship(userId, () =>
            {
                ChangeButtonsState(true);
            }, () =>
            {
                ChangeButtonsState(true);
            });
        });
    }

    public void ChangeButtonsState(bool interactable)
    {
        approveButton.interactable = interactable;
        deleteButton.interactable = interactable;
    }
}
