/*
 * Lists the player's online, confirmed friends so they can be invited to a friend race. The invite
 * button is disabled for a friend who is already in the race or has a pending invite. Pending
 * invites are kept in a static list of usernames. AddInvite adds a name and starts a 25-second
 * timer tagged with it. EnableInviteForUsername stops that timer, removes the name and redraws the
 * table. While the view is shown, lobby and network events either redraw the list or clear the
 * invite of a player who left or declined.
 */
using EltaDex.Pool;
using EltaDex.Utils;
using System.Collections.Generic;

public class FriendInviteTableView : TableView
{
    public override string StatusText_NoResults
    {
        get
        {
            return L.T("lobby_friends_no_online");
        }
    }

    /// <summary>
    /// Static, so the pending state survives table rebuilds and the row buttons can reach it.
    /// Hiding the view empties it.
    /// </summary>
    static List<string> invitedFriends = new List<string>();

    public override void OnViewShow()
    {
        base.OnViewShow();

        this.On<UserEvent>("FRIENDS_UPDATED", (e) =>
        {
            NeedsUpdate<FriendInviteTableView>();
        });

         this.On<LobbyEvent>("LOBBY_NEW_PLAYER", (e) =>
        {
            Updated<FriendInviteTableView>();
        });

        this.On<NetworkEvent>("PLAYER_INITIALIZED", (e) =>
        {
            Updated<FriendInviteTableView>();
        });

        this.On<NetworkEvent>("PLAYER_GO_DESTROYED", (e) =>
        {
            EnableInviteForUsername(e.username);
            Updated<FriendInviteTableView>();
        });

        this.On<LobbyEvent>("GAME_INVITE_DECLINE", (e) => 
        {
            // A decline that carries a different race password belongs to another race and is
            // ignored.
            if(e.racePassword != NetworkManager.FriendRacePassword)
            {
                return;
            }

            EnableInviteForUsername(e.username);
        });
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        invitedFriends.Clear();
        // Stops every cooldown timer owned by this view, so no expiry fires after the list has
        // been cleared.
        Timer.StopOwnedBy("LobbyFriendInvite");
    }

    public override void OnLoadItems(object data)
    {
        // Only a friend race uses this list; in any other race type the table stays empty.
        if(NetworkManager.raceType != RaceType.FRIEND_RACE)
        {
            return;
        }

        DashLegends.UserFriends.UpdateFriends(UpdateItemsGUI);
    }

    public override void OnUpdateItemsGUI()
    {
        if(NetworkManager.raceType != RaceType.FRIEND_RACE)
        {
            return;
        }

        for(int i = 0; i < DashLegends.UserFriends.Friends.Count; i++)
        {
            var friend = DashLegends.UserFriends.Friends[i];

            if(!friend.isOnline || friend.friendState != DashLegends.UserFriendState.FRIENDS)
            {
                continue;
            }

            var item = NewItem();
            AddItem(item);

            var entry = item.GetComponent<FriendInviteTableViewItem>();

            entry.SetUser(friend);

            // A friend already spawned in the race world, or invited within the cooldown, gets a
            // disabled button.
            bool isPlayerReady = RaceWorld.IsUsernamePlayerExists(friend.username) || IsInvited(friend.username);

            entry.inviteButton.interactable = !isPlayerReady;
        }
    }

    void OnDestroy()
    {
        this.UnsubscribeAll();
    }

    public static void AddInvite(string username)
    {
        invitedFriends.Add(username);

        // After 25 seconds the invite expires and the button comes back. The tag lets
        // EnableInviteForUsername cancel this timer early.
        EltaDex.Utils.Timer.Wait(25, () =>
            {
                EnableInviteForUsername(username);

            }).Tag("invite" + username).Owner("LobbyFriendInvite").Start();
    }

    public static void EnableInviteForUsername(string username)
    {
        EltaDex.Utils.Timer.Stop("invite" + username);

        invitedFriends.Remove(username);
    
        Updated<FriendInviteTableView>();
    }

    public static bool IsInvited(string username)
    {
        for(int i = 0; i < invitedFriends.Count; i++)
        {
            if(invitedFriends[i] == username)
            {
                return true;
            }
        }

        return false;
    }
}
