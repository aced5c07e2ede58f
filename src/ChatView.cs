using DashLegends;
using EltaDex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EltaDex.Statistics;
using EltaDex.Misc;
using EltaDex.Pool;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LitJson;


/// <summary>
/// Modal chat with a single partner; messages render newest on top and are recycled to the asset
/// pool on hide.
/// </summary>
public class ChatView : ModalView {
	public GameObject grid;
	public ScrollRect scroll;
	public InputField input;
	
	bool IsSendingMessage;

	[NonSerialized]
	public string partnerID;

	/// <summary>
	/// Polls once a second with no end; the unique tag keeps repeated calls from stacking several
	/// pollers.
	/// </summary>
	public static void EnableNotificatons() {
		// Check for unread notifications, we do this slowly
		Timer
		.Create(1f, -1)
		.Tag("pending_chat_message")
		.Unique()
		.OnStep(() => {
			ChatMessageModel model = ChatSystem.GetFirstUnreadNotification();
			if (model == null) return; // no new messages
			ShowNotification(model);
		})
		.Start();
	}

	/// <summary>
	/// Skipped while the chat or lobby is on screen, and each message raises its alert at most
	/// once.
	/// </summary>
	static void ShowNotification(ChatMessageModel model) {
		if (ViewManager.IsViewVisible ("Chat") || ViewManager.IsViewVisible ("Lobby")) {
			return;
		}

		if (model.userWasNotified) return;

		Notifications.Show(model.GetAuthor()+": "+model.GetMessageExcerpt(), 4f);
		model.userWasNotified = true;
		ChatEvent.Emit("UNREAD_MESSAGE_NOTIFICATION");
	}

	#region ModalView implemented members
	public override void InitGUI () {
		//placeholderview
		input.transform
			.Find ("Placeholder")
			.GetComponent<Text> ()
			.text = L.T("type_message_here");

		SetLabel("Text_Submit", L.T("feedback_submit"));
	}

	public void ScrollToBottom(){
		if (scroll == null) return;
		scroll.verticalNormalizedPosition = 0f;
	}

	public override void OnShow (object data) {
		ChatSystem.ClearFirstUnreadNotification ();
		Notifications.ClearAll ();

		// The partner id must be set before the cache load and the receive filter, which both read
		// it.
		SetPartner (data.ToString ());
		ClearMessages ();

		List<ChatMessageModel> localMessages = ChatSystem.LoadFromLocalCache (partnerID);
		if (localMessages != null) localMessages.ForEach(RenderMessage);

		// Messages already in the local cache were drawn from it above, so only new ones render
		// here.
		this.On<ChatEvent> ("MESSAGE_RECEIVED", (e) => {
			if (ChatSystem.IsMessageInLocalCache(e.model.from, e.model.id)) return;
			RenderMessage(e.model);
		});
		
		// Both enter and the submit button send; the guards in SendChatMessage drop duplicate
		// sends.
		input.onEndEdit.AddListener (SendChatMessage);

		GetButton ("Button_Submit").onClick.AddListener (() => {
			SendChatMessage (input.text);
		});
		
		ChatSystem.SetActiveMode();
	}

	/// <summary>
	/// Listeners are removed here because OnShow adds them again on every show.
	/// </summary>
	public override void OnHide() {
		this.UnsubscribeAll ();
		
		ChatSystem.SetBackgroundMode ();

		ClearMessages ();

		input.onEndEdit.RemoveAllListeners ();
		GetButton ("Button_Submit").onClick.RemoveAllListeners ();
	}
	#endregion

	#region helper functions
	void ClearMessages() {
		// clear old items in scroll view 
		if (grid.transform.childCount == 0) return;
		// Walks backwards so recycling children doesn't shift the indexes still to visit.
		for(int i = grid.transform.childCount - 1; i >= 0 ; --i ) {
			AssetPool.Recycle(grid.transform.GetChild(i).gameObject);
		}
	}

	void SendChatMessage(string content) {
		
		// Only one message can be in flight; later sends are dropped until the server answers.
		if(IsSendingMessage || string.IsNullOrEmpty(content) || EventSystem.current.alreadySelecting) return;
		
		// ignore input made of spaces only
		if(content.Trim(new char[]{' '}).Length == 0) return;
		
		// Cuts to one under the limit before the ellipsis, so with a limit of 100 the result is 99
		// characters plus "...", 102 in all.
		if(content.Length > Globals.MAX_CHAT_MESSAGE_LENGTH) content = content.Substring(0, Globals.MAX_CHAT_MESSAGE_LENGTH-1) + "...";
		
		IsSendingMessage = true;

		// wait for the server confirmation
		ChatMessageModel model = new ChatMessageModel() {
			message = content,
			fromName = User.Current.username,
			from = User.Current.id,
			to = partnerID
		};

		// Kept so a failed send can put the typed text back.
		string oldMessage = input.text;
		ChatSystem.SendChatMessage(model, (string success) => {
			try {
				JsonData confirmation = JsonMapper.ToObject(success);
				// A reply that can't be parsed leaves the id unset, but the message is still
				// cached and drawn.
				model.id = confirmation["_id"].ToString();
			}catch (Exception e) {}
			
			ChatSystem.AddToLocalLogCache(model);
			
			IsSendingMessage = false;
			
			input.text = string.Empty;

			Analytics.SendActionEvent("SendChatMessage");
			
			RenderMessage(model);
			
		}, (ErrorCode error) => {
			IsSendingMessage = false;
			input.text = oldMessage;
		});
	}

	void RenderMessage(ChatMessageModel model) {
		GameObject msg_go = AssetPool.Get("ChatMessage") as GameObject;
		ChatMessageView view              = msg_go.GetComponent<ChatMessageView>();
		view.SetAuthor(model.GetAuthor());
		view.SetMessage(model.message);
		view.SetAvatar (model);

		msg_go.transform.SetParent (grid.transform, false);
		// First sibling puts the newest message at the top of the grid.
		msg_go.transform.SetAsFirstSibling();
		msg_go.SetActive (true);

		// Only incoming messages are marked read; ones this user sent are left as they are.
		if(model.to == User.Current.id) {
			model.MarkRead();
		}
	}

	public void SetPartner(string id) {
		partnerID = id;
	}

	
	#endregion
}
