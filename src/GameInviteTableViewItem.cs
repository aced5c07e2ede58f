/*
 * Fills one row of the game-invite list from a friend and the invite request, and wires its
 * approve and delete buttons. SetGame stores the request, and the click handlers added in Awake
 * read that field when clicked, so each tap acts on whatever request was set last. Approving jumps
 * to the lobby with the invite's race password. Deleting declines on the server only when needed,
 * then removes the invite locally and flags the list for refresh.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DashLegends;
using EltaDex.Utils;

public class GameInviteTableViewItem : BaseFriendTableViewItem
{
	public Button deleteButton;
	public Button approveButton;
	public TextMeshProUGUI approveText;
	public TextMeshProUGUI time;
	public TextMeshProUGUI expiredText;
	UserRequest request;

    public void SetGame(UserFriend friend, UserRequest request)
    {
        // A null friend or request leaves every label and the stored request as they were.
        if (friend == null || request == null)
        {
            return;
        }

		this.request = request;

		SetUsername(friend.username);
		SetInventory(friend.inventory);

		L.SetText(time, L.T("game_invite_time").Replace("{0}", request.MinutesAgo().ToString()));
		L.SetText(expiredText, L.T("game_invite_expired"));

		// The approve button and the expired notice are mutually exclusive: an expired invite can
		// only be deleted.
		approveButton.gameObject.SetActive(!request.IsExpired());
		expiredText.gameObject.SetActive(request.IsExpired());
    }

	void Awake()
	{
		approveButton.onClick.RemoveAllListeners();
		deleteButton.onClick.RemoveAllListeners();

		approveButton.onClick.AddListener(
			()=>
			{
				ViewManager.Hide("Friends");
				ViewManager.TransitionTo("Lobby", request.racePassword);
				// Marking it joined stops a later delete from also sending a decline for a race
				// already entered.
				request.Joined = true;
			}
		);

		deleteButton.onClick.AddListener
		(
			()=>
			{
				// Joined and expired invites need no decline call; either way the local copy is
				// removed below.
				if (!request.Joined && !request.IsExpired())
				{
					RestAPI.DeclineGameInvite(request.racePassword, request.userId);
				}

				DashLegends.UserRequests.DeleteRequest(request);
				TableView.NeedsUpdate<GameInviteTableView>();
			}
		);
	}

	void OnDestroy()
	{
		approveButton.onClick.RemoveAllListeners();
		deleteButton.onClick.RemoveAllListeners();
	}
}
