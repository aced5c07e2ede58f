/*
 * Polls the server for chat messages on a repeating timer, short in active mode and long in
 * background mode. Pulled JSON goes through FromJsonCollection, which skips messages already in
 * the per-user local log, then emits, caches and marks the rest as unread. One static slot holds
 * the unread marker until ClearFirstUnreadNotification empties it.
 */
using System;
using System.Collections.Generic;
using EltaDex.Misc;
using EltaDex.Utils;
using LitJson;
using UnityEngine;

public class ChatSystem
{
	public static int ACTIVE_PULL_INTERVAL = 2;
	public static int BACKGROUND_PULL_INTERVAL = 30;
	
	#region Private

	private static ChatMessageModel firstUnreadMessage;

	private static bool IsInitialized;

	#endregion

	#region Init

	public static void Init ()
	{

		// Repeated calls return here; the first call starts background polling, which also pulls
		// once immediately.
		if (IsInitialized) {
			return;
		}

		IsInitialized = true;

		SetBackgroundMode ();

		LuaMap.RegisterType<ChatSystem> ();

		ChatView.EnableNotificatons ();
	}

	public static void SetActiveMode ()
	{
		// Uses the same tag and Unique() as SetBackgroundMode, so both modes name the same pull
		// timer; the immediate pull means a mode switch does not wait a full interval.
		Timer.Create (ACTIVE_PULL_INTERVAL, -1).OnStep (PullMessages).Tag ("chat_message_pull").Unique ().Start ();
	
		PullMessages ();
	}

	public static void SetBackgroundMode ()
	{
		Timer.Create (BACKGROUND_PULL_INTERVAL, -1).OnStep (PullMessages).Tag ("chat_message_pull").Unique ().Start ();
		
		PullMessages ();
	}

	private static void PullMessages ()
	{
		// Offline calls send no request, and a failed request is only logged, so neither emits
		// events nor touches the cache.
		if (!Globals.IsOnline) {
			return;
		}

		RestAPI.GetChatMessage (DashLegends.User.Current, success => {

			FromJsonCollection (success);

		}, error => {

			Debug.Log (error.Message ());

		});		
	}
	#endregion
	#region Accessors

	public static void SendChatMessage (ChatMessageModel model, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		RestAPI.SendChatMessage (model, OnComplete, OnError);
	}

	private static void FromJsonCollection (string payload)
	{
		if (string.IsNullOrEmpty (payload)) {
			return;
		}

		JsonData messages = null;

		try {
			
			messages = JsonMapper.ToObject<JsonData> (payload);

		} catch {
			return;
		}

		if (messages == null || !messages.IsArray) {
			return;
		}

		// For a batch with new ids a, b and c, each is emitted and cached, and the unread slot
		// ends holding c, since each new message replaces the previous one.
		for (int i = 0; i < messages.Count; i++) {

			// The duplicate check looks in the sender's log, which for a message from another user
			// is the same log AddToLocalLogCache writes to.
			ChatMessageModel model = ChatMessageModel.FromJson (messages [i]);

			//suppress message!
			if (IsMessageInLocalCache (model.from, model.id)) {
				continue;
			}
	
			ChatMessageModel newModel = model;

			ChatEvent.Emit (ChatEvent.MESSAGE_RECEIVED, null, newModel);

			AddToLocalLogCache (model);

			RegisterFirstUnreadNotification (model);
		}
	}

	public static void RegisterFirstUnreadNotification (ChatMessageModel model)
	{

		if (firstUnreadMessage != null && firstUnreadMessage.id == model.id) {
			return;
		}

		firstUnreadMessage = model;
	}

	public static void ClearFirstUnreadNotification ()
	{
		firstUnreadMessage = null;
	}

	public static ChatMessageModel GetFirstUnreadNotification ()
	{
		return firstUnreadMessage;
	}
	#endregion
	#region Cache

	public static bool IsMessageInLocalCache (string userId, string messageId)
	{
		List<ChatMessageModel> chatlog = Cache.Get<List<ChatMessageModel>> ("chat_log_" + userId, null);

		if (chatlog == null) {
			return false;
		}

		for (int i = 0; i < chatlog.Count; i++) {
			if (chatlog [i].id == messageId) {
				return true;
			}
		}

		return false;
	}

	public static bool HasUnreadMessages ()
	{
		return firstUnreadMessage != null;
	}

	/// <summary>
	/// Adds the chat message to the cache of the opposite user.
	/// </summary>
	/// <param name="model">Model.</param>
	public static void AddToLocalLogCache (ChatMessageModel model)
	{
		if (string.IsNullOrEmpty (model.from) || string.IsNullOrEmpty (model.to))
			return;

		// Keys the log by the other party: with current user u1, a message from u1 to u2 and one
		// from u2 to u1 both land in chat_log_u2.
		string index = "chat_log_" + (model.from == DashLegends.User.Current.id ? model.to : model.from);

		List<ChatMessageModel> chatlog = Cache.Get<List<ChatMessageModel>> (index, null);
	
		if (chatlog == null) {
			chatlog = new List<ChatMessageModel> ();
		}

		//supress manually since fromJsonCollection can sometimes report duplicates
		bool dup = false;
		for (int i = 0; i < chatlog.Count; i++) {

			dup = chatlog [i].id == model.id;

			if (dup) {
				return;
			}
		}

		chatlog.Add (model);
	
		Cache.Set<List<ChatMessageModel>> (index, chatlog, null);
	}

	public static List<ChatMessageModel> LoadFromLocalCache (string userId)
	{
		// Returns null both for an empty id and when no log is cached for that user.
		if (string.IsNullOrEmpty (userId)) {
			return null;
		}

		string index = "chat_log_" + userId;

		return Cache.Get<List<ChatMessageModel>> (index, null);
	}
	#endregion
}
