/*
 * Lists game invites from approved friends, newest first. Invites older than 15 minutes are pruned
 * from the shared request list while the rows are built.
 */
using EltaDex.Pool;
using EltaDex.Utils;
using System;

public class GameInviteTableView : TableView
{
    public const string Name = "GameInviteTableView";

    public override string StatusText_NoResults
    {
        get
        {
            return L.T("friends_no_game_invites");
        }
    }

    public override void OnLoadItems(object data)
    {
        UpdateItemsGUI();
    }

    public override void OnUpdateItemsGUI()
    {
        // Sorting oldest first and then walking backwards shows the newest invites first. The
        // backward walk also keeps the indices valid while RemoveAt drops entries.
        DashLegends.UserRequests.requestList.Sort((DashLegends.UserRequest x, DashLegends.UserRequest y) => 
            {
                return x.dateTimeReceived.CompareTo(y.dateTimeReceived);
            });

        for(int i = DashLegends.UserRequests.requestList.Count - 1; i >= 0; i--)
        {
            var request = DashLegends.UserRequests.requestList[i];

            if(request.type != "gameinvite")
                continue;
            
            // An invite received 16 minutes ago is removed, while one exactly 15 minutes old
            // stays.
            if(request.MinutesAgo() > 15)
            {
                DashLegends.UserRequests.requestList.RemoveAt(i);
            }
            else
            {
                // An invite from someone who is not an approved friend gets no row but stays in
                // the list.
                var user = DashLegends.UserFriends.GetApprovedFriendById(request.userId);

                if(user == null)
                {
                    continue;
                }
                
                var item = NewItem();
                AddItem(item);

                GameInviteTableViewItem entry = item.GetComponent<GameInviteTableViewItem>();

                entry.SetGame(user, request);
            }
        }
    }
}
