/*
 * Friends modal that polls user status when shown and polls requests on every REQUESTS_UPDATED
 * event. Its buttons refresh the friends table, open the search modal, or hide this view and move
 * to a lobby with a new room name.
 */
using DashLegends;
using EltaDex.Misc;
using EltaDex.Utils;

public class FriendsView : ModalView {
	#region ModalView implemented members
	public override void InitGUI () {
		SetLabel ("Text_Friends", L.T ("friends_header_friends"));
		SetLabel ("Text_GameInvites", L.T ("friends_header_games"));
		SetLabel ("Text_AddFriends", L.T ("friends_add_friend"));
		SetLabel ("Text_CreateGame", L.T ("friends_create_game"));
	}

	public override void OnViewShow () {
		UserStatusService.Poll();
		this.On<UIEvent>("REQUESTS_UPDATED", (UIEvent e) => {
			UserRequests.PollForRequests();
		});

	}
	#endregion

	public void OnButton_Refresh() {
		// Emits a table update event that names FriendsTableView as its target.
		UIEvent.Emit ("TABLEVIEW_NEED_UPDATE", null, ErrorCode.NONE, "FriendsTableView");
	}

	public void OnButton_AddFriends() {
		ViewManager.Show ("FriendsSearch");
	}

	public void OnButton_CreateGame() {
		EltaDex.Statistics.Analytics.SendActionEvent ("CreateFriendGame");

		ViewManager.Hide ("Friends");
		ViewManager.TransitionTo ("Lobby", NetworkManager.GenerateRoomName(), false, false);
	}
}
