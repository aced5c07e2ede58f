/*
 * Lists friends in a fixed order. Pending requests that await the player's answer come first, then
 * friends who are online, racing and offline. Each group is built with its own pass over the
 * shared friend list. Loading asks UserFriends to refresh without a success callback here. On
 * failure an error dialog closes the Friends view.
 */
using DashLegends;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Utils;

public class FriendsTableView : TableView
{
    public override string StatusText_NoResults
    {
        get
        {
            return L.T("friends_no_friends");
        }
    }

    public override void OnLoadItems(object data)
    {
        UserFriends.UpdateFriends(null, (error) =>
        {
             ViewManager.ShowErrorDialog(L.T("friends_load_error", "Could not load friends, at this time"), "OK", () => 
             {
                 ViewManager.Hide("Friends");
             });
        });
    }

    public override void OnUpdateItemsGUI()
    {
        AddFriendsWithState(UserFriendState.WAITING_ANSWER, UserStatus.ANY);
        AddFriendsWithState(UserFriendState.FRIENDS, UserStatus.ONLINE);
        AddFriendsWithState(UserFriendState.FRIENDS, UserStatus.RACING);
        AddFriendsWithState(UserFriendState.FRIENDS, UserStatus.OFFLINE);
    }

    public void AddFriendsWithState(UserFriendState friendState, UserStatus status)
    {
        for(int i = 0; i < UserFriends.Friends.Count; i++)
        {
            var friend = UserFriends.Friends[i];

            // ANY turns a filter off, so (WAITING_ANSWER, ANY) keeps every pending request
            // whatever its status.
            if(friendState != UserFriendState.ANY)
                if(friend.friendState != friendState)
                    continue;

            if(status != UserStatus.ANY)
                if(friend.status != status)
                    continue;
            
            // Entries in the WAITING_APPROVE state never get a row, even when both filters are
            // ANY.
            if(friend.friendState == UserFriendState.WAITING_APPROVE)
                continue;

            var item = NewItem();  

            if (item == null)
            {
                UnityEngine.Debug.Log("Friend Item is null..");
                continue;
            }

            AddItem(item);

            FriendItemView entry = item.GetComponent<FriendItemView>();
            // Every state other than FRIENDS gets the waiting-answer layout, with approve and
            // delete buttons.
            FriendItemViewType viewType = friend.friendState == UserFriendState.FRIENDS ? FriendItemViewType.FRIEND_LIST_FRIENDS : FriendItemViewType.FRIEND_LIST_WAITING_ANSWER;

            entry.SetUser(friend, viewType);
        }
    }
}
