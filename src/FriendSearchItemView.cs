/*
 * A search result row with an add-friend button. The button sends a friendship request for the
 * row's user id, using the fake request path when isFake is set, and hides itself once the request
 * succeeds.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using DashLegends;


public class FriendSearchItemView : BaseFriendTableViewItem
{
    public Button addFriendButton;


    public bool isFake = false;

    void Awake()
    {
        addFriendButton.onClick.RemoveAllListeners();

        addFriendButton.onClick.AddListener(() =>
        {
            if(isFake)
            {
                UserFriends.FakeRequestFriendShip(userId, () =>
                {
                     addFriendButton.gameObject.SetActive(false);
                });
            }
            else
            {
                UserFriends.RequestFriendship(userId, () =>
                {
                    addFriendButton.gameObject.SetActive(false);
                });
            }
        });
    }

    public void SetData(FriendSearchResult result)
    {
        SetUserId(result.userId);
        SetUsername(result.username);
        SetInventory(result.inventory);
        SetLevel(result.level);

        // The button is hidden for existing friends and for the player's own username, as
        // FriendSearchResult works out.
        addFriendButton.gameObject.SetActive(result.canAddAsFriend);
    }
}
