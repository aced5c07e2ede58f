/*
 * Shows a modal for one UserRequest and picks its title, its buttons and what accept/decline do
 * from the request type. OnShow stores the request and UpdateGUI assigns acceptAction and
 * declineAction, which the button handlers call with the request's userId before deleting the
 * request. A "gamedecline" request is shown minimized: its action buttons are hidden, the close
 * button is shown and the view fades out over 1 second after a 3 second delay, then hides itself.
 */
using UnityEngine;

using EltaDex.Utils;

using EltaDex.Economy;
using DashLegends;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class RequestView : ModalView
{
	UserRequest currentRequest;

	/// <summary>
	/// Set per request type by UpdateGUI; null for the informational types.
	/// </summary>
	Action<string> acceptAction;
	Action<string> declineAction;

	bool m_isMinimized;

	public RequestView(): base()
	{

	}
		

	public override void OnShow(object data)
	{
		// Cleared first so a null payload leaves no request from an earlier show.
		currentRequest = null;
		UserRequest req = data as UserRequest;
		if (data == null)
			return;
		
		currentRequest = req;

		UpdateGUI();
	}

	public void UpdateGUI()
	{
		if (currentRequest == null)
			return;
		// Resets the alpha that the minimized fade drives to 0, so a reused view shows again.
		canvasGroup.alpha = 1f;

		m_isMinimized = currentRequest.type == "gamedecline";
		// The close button shows only for minimized requests, except that the "gameinvite" case
		// turns it on again.
		GetButton("Button_Close").gameObject.SetActive(m_isMinimized);
		// For a type not listed here the title, buttons and actions keep whatever the previous
		// request set.
		switch (currentRequest.type)
		{
		case "friend":
			SetLabel("Text_Title", L.T("request_friend"));
			SetLabel("Text_Accept", L.T("accept"));
			SetLabel("Text_Decline", L.T("decline"));
			acceptAction = AcceptFriend;
			declineAction = DeclineFriend;


			GetButton("Button_Accept").gameObject.SetActive(true);
			GetButton("Button_Decline").gameObject.SetActive(true);
			GetButton("Button_OK").gameObject.SetActive(false);
			break;
		case "gameinvite":
			SetLabel("Text_Title", L.T("request_game_invite"));
			acceptAction = AcceptGame;
			declineAction = DeclineGame;

			GetButton("Button_Accept").gameObject.SetActive(true);
			GetButton("Button_Decline").gameObject.SetActive(true);
			GetButton("Button_OK").gameObject.SetActive(false);
			GetButton("Button_Close").gameObject.SetActive(true);
			break;
		case "friendaccept":
			SetLabel("Text_Title", L.T("request_friend_approved"));
			acceptAction = null;
			declineAction = null;

			GetButton("Button_Accept").gameObject.SetActive(false);
			GetButton("Button_Decline").gameObject.SetActive(false);
			GetButton("Button_OK").gameObject.SetActive(true);
			break;
		case "gamedecline":
			SetLabel("Text_Title", L.T("request_game_decline"));
			acceptAction = null;
			declineAction = null;
			break;
		}

		SetLabel("Text_Username", currentRequest.username);

		if (m_isMinimized)
		{
			GetButton("Button_Accept").gameObject.SetActive(false);
			GetButton("Button_Decline").gameObject.SetActive(false);
			GetButton("Button_OK").gameObject.SetActive(false);
			// Fades to alpha 0 over 1 second, starting after 3 seconds, and then hides the view.
			canvasGroup.DOFade(0f, 1f).SetDelay(3).OnComplete(delegate {
				ViewManager.Hide("Request");
			});
		}
	}

	public void AcceptFriend(string userId)
	{
		UserFriends.ApproveFriendship(userId);

		ViewManager.Hide("Request");
	}

	public void DeclineFriend(string userId)
	{
		UserFriends.DeclineFriendship(userId);

		ViewManager.Hide("Request");
	}

	/// <summary>
	/// Marks the request joined. When the lobby is already open it shows loading, disconnects,
	/// hides the lobby and reopens it with the race password after 1 second; otherwise it
	/// transitions to the lobby directly.
	/// </summary>
	public void AcceptGame(string userId)
	{
		ViewManager.HideAllModal();
		currentRequest.Joined = true;
		if (ViewManager.CurrentViewName == "Lobby"){
			LoadingScreen.Show(true, false);
			NetworkManager.Get().Disconnect();
			ViewManager.Hide("Lobby");
			Timer.Wait(1f, () => ViewManager.Show("Lobby", currentRequest.racePassword)).Start();
		} else {
			ViewManager.TransitionTo("Lobby", currentRequest.racePassword, false, false);
		}

	}

	public void DeclineGame(string userId)
	{
		// Tells the server about the decline before deleting the request locally.
		RestAPI.DeclineGameInvite(currentRequest.racePassword, currentRequest.userId);

		UserRequests.DeleteRequest(currentRequest);

		ViewManager.Hide("Request");
	}

	public void OnButton_Accept()
	{
		if (acceptAction != null)
			acceptAction(currentRequest.userId);

		// Game invites are kept after accepting; other types are deleted once their action has
		// run.
		if (currentRequest.type != "gameinvite")
			UserRequests.DeleteRequest(currentRequest);
	}

	public void OnButton_Decline()
	{
		if (acceptAction != null)
			declineAction(currentRequest.userId);

		UserRequests.DeleteRequest(currentRequest);
	}

	public void OnButton_OK()
	{
		ViewManager.Hide("Request");
	}
}
