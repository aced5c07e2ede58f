/*
 * Searches for users and lists the results. With a string argument it searches by username.
 * Otherwise it sends the player's Facebook friend IDs as a JSON array. Parsed results skip the
 * player's own entry and are sorted so addable users come first. Marking the table updated then
 * makes OnUpdateItemsGUI build one row per result. Loading does not start on show, so a search
 * runs only when the caller loads with data.
 */
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Utils;
using LitJson;
using DashLegends;
using System.Text;

public class FriendsSearchTableView : TableView
{
    public List<FriendSearchResult> searchResults = new List<FriendSearchResult>();

    public override string StatusText_NoResults
    {
        get
        {
            return L.T("no_results", "NO RESULTS");
        }
    }

     public override string StatusText_Loading
    {
        get
        {
            return L.T("searching", "SEARCHING");
        }
    }

    public override bool LoadOnShow
    {
        get
        {
            return false;
        }
    }

    public override void OnLoadItems(object data)
    {
        // Cleared before the request is sent, so old results are gone even if the search fails.
        searchResults.Clear();

        string query = data as string;
        string search = query != null ? "username" : "fbfriends";
        string value = query != null ? query : GetFBFriendsIDs();

        RestAPI.SearchUsers(search, value, (string payload) =>
        {
            JsonData rank = null;

            try
            {
                rank = JsonMapper.ToObject<JsonData>(payload);
            }
            catch
            {
                return;
            }

            // A payload that is not an array leaves the results empty.
            if(!rank.IsArray)
            {
                Updated<FriendsSearchTableView>();
                return;
            }

            for (int i = 0; i < rank.Count; i++)
            {
                FriendSearchResult result = new FriendSearchResult();
                result.FromData(rank[i]);

                if (result.username == DashLegends.User.Current.username)
                {
                    continue;
                }

                searchResults.Add(result);
            }

            // The negated comparison puts true before false, so [false, true] becomes [true,
            // false]. List.Sort is not stable, so the order within each group can change.
            searchResults.Sort((FriendSearchResult a, FriendSearchResult b) => 
            {
                return -1 * a.canAddAsFriend.CompareTo(b.canAddAsFriend);
            });

            Updated<FriendsSearchTableView>();
        }, (errorCode) =>
        {
            Updated<FriendsSearchTableView>();
        });
    }

    public override void OnUpdateItemsGUI()
    {
        for (int i = 0; i < searchResults.Count; i++)
        {           
            var item = NewItem();

            if (item == null)
            {
                Debug.Log("League Item is null..");
                continue;
            }

            AddItem(item);
            FriendSearchItemView entry = item.GetComponent<FriendSearchItemView>();
            entry.SetData(searchResults[i]);
        }
    }

    /// <summary>
    /// Builds a JSON string array: two IDs a and b give ["a","b"], and no IDs give [].
    /// </summary>
    string GetFBFriendsIDs()
    {
        StringBuilder result = new StringBuilder();

        result.Append("[");

        var friendList = FB_SocialService.FacebookFriends;

        for(int i = 0; i < friendList.Count; i++)
        {
            result.Append("\"");
            result.Append(friendList[i]);
            result.Append("\"");

            if(i != friendList.Count - 1)
            {
                result.Append(",");
            }
        }

        result.Append("]");

        return result.ToString();
    }
}
