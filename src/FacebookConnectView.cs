/*
 * Modal that invites the player to link Facebook. It shows the diamond amount from the store's
 * "facebook_connect" reward along with the benefit texts. Connect checks connectivity and then
 * starts linking. The SOCIAL_USER_LINKED event hides the view, then reloads the app on success or
 * shows an error on login failure or a null sender.
 */
using DashLegends;
using System;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class FacebookConnectView : ModalView, IGameEvent {
	#region ModalView implemented members
	public override void OnViewShow () {
		Reward reward = Store.GetRewardById ("facebook_connect");
		string diamonds = L.T ("facebook_connect_diamonds");
		// The "{0}" placeholder is replaced with the amount of the reward's first gift.
		SetLabel ("Text_Diamonds", diamonds.Replace("{0}", reward.Gifts[0].Amount.ToString()));
		SetLabel ("Text_Friends", L.T ("facebook_connect_friends") );
		SetLabel ("Text_Devices", L.T ("facebook_connect_devices") );
		SetLabel ("Text_Spam", L.T ("facebook_connect_spam") );

		SetLabel ("Text_Connect", L.T ("facebook_connect_button") );
	}

	public override void SubscribeEvents() {
		this.On<ClientEvent>("SOCIAL_USER_LINKED", (ClientEvent e) => {
			ViewManager.Hide("FacebookConnect");

			if(e.errorCode == ErrorCode.SUCCESS) {
				GameBoot.ReloadApp();
			}else if(e.errorCode == ErrorCode.FACEBOOK_LOGIN_FAILED || e.sender == null) {
				ViewManager.ShowErrorDialog(L.T("error_failed_link"));
			}
		});
	}
	#endregion

	#region buttons	
	public void OnButton_Connect() {
		if(!ConnectionIntegrity.IsOnlineWithDialog()) return;

		FB_SocialService service = new FB_SocialService ();
		service.LinkRemoteUser ();
	}
	#endregion
}
