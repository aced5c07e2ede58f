/*
 * Parses one user search hit from JSON. A user is addable unless they are already a friend or have
 * the current player's username.
 */
using UnityEngine;
using LitJson;
using DashLegends;


public class FriendSearchResult
{
    public string username = string.Empty;
    public int level;
    public string inventory = string.Empty;
    public string userId = string.Empty;
    public bool isFake = false;
    public bool canAddAsFriend = false;

    public void FromData(JsonData data)
    {
        username = data["username"].ToString();
        // The level is read as text and then parsed, so the field can arrive as a number or a
        // string.
        level = int.Parse(data["level"].ToString());
        inventory = data["inventory"].ToString();
        userId = data["_id"].ToString();
        isFake = data["fake"].GetBoolean();
        canAddAsFriend = !UserFriends.IsFriend(userId) && username != User.Current.username;
    }
}
