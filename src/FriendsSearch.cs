/*
 * Friend search modal. It searches by username or lists Facebook friends who have the app, and
 * both paths end by flagging FriendsSearchTableView for update. The username path also passes the
 * search text.
 */
using DashLegends;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine.UI;

public class FriendsSearch : ModalView {
	public InputField usernameInput;

	public override void InitGUI () {
		SetLabel ("Text_Search", L.T ("search"));
		SetLabel ("Text_UsernameLabel", L.T ("username_change_label"));
		SetLabel ("Text_AddFacebookFriends", L.T ("friends_add_facebook"));
		SetLabel ("Text_AddFriends", L.T ("friends_header_addfriends"));
	}

	public override void OnShow (object data = null) {
		usernameInput.text = string.Empty;
		
		// The Facebook button is shown only when the user has Facebook linked.
		viewButtons ["Button_Facebook"].gameObject.SetActive (User.Current.fbIsLinked);
	}

	public void OnButton_Facebook() {
		if (!User.Current.fbIsLinked) return; // Not connected to facebook
		
		Analytics.SendActionEvent("FacebookFriendSearch");
		
		FB_SocialService.GraphListFriendsInstalledApp(() => {
			// success
			TableView.NeedsUpdate<FriendsSearchTableView>();
		});
	}

	public void OnButton_SearchFriends() {
		Analytics.SendActionEvent ("FriendSearch");

		string username = usernameInput.text;
		// An empty username is ignored. The analytics event has already been sent by this point.
		if(username.Length == 0) return;
		
		TableView.NeedsUpdate<FriendsSearchTableView>(username);
	}
}
