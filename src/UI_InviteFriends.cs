/*
 * Lobby invite-friends panel. It starts hidden and appears only in a friend race when the local
 * player joins a room or takes the master-client role. Once the lobby is ready for other players,
 * it hides and ignores later role changes.
 */
using EltaDex.Utils;
using UnityEngine;

public class UI_InviteFriends : View, IGameEvent
{
	public Animator anim;

	private bool isHidden;

    private bool friendMatchingEnded;

	public override void OnViewShow()
	{
        friendMatchingEnded = false;

		gameObject.SetActive(false);
		isHidden = false;
		SetLabel("Text_InviteFriends", L.T("lobby_friends_header"));

        this.On<LobbyEvent>("LOBBY_READY_FOR_OTHER_PLAYERS", delegate
        {
            gameObject.SetActive(false);
            friendMatchingEnded = true;
        });

		this.On<LobbyEvent>("LOCAL_PLAYER_JOINED_ROOM", delegate
		{
			gameObject.SetActive(NetworkManager.raceType == RaceType.FRIEND_RACE);
		});

		this.On<NetworkEvent>("PHOTON_MASTERCLIENT_ROLE", delegate
		{
			if (friendMatchingEnded)
				return;
			
			gameObject.SetActive(NetworkManager.raceType == RaceType.FRIEND_RACE);
		});
	}

	public void OnButton_Refresh()
	{
		TableView.NeedsUpdate<FriendInviteTableView>();
	}

	public void OnButton_Hide()
	{
		// The animation plays from its start, choosing the clip before isHidden flips.
		anim.Play((!isHidden) ? "Hide" : "Show", -1, 0f);
		isHidden = !isHidden;
	}
}
