/*
 * Defines UI event type strings for view changes, clicks, achievements, gear slots, cache
 * operations, table views, user progress, lobby cards and visual effects. The payload is small.
 * Emit sets the type, the view name, an error code and an untyped additionalData object, then
 * passes the event to GameEvent.Emit with the UIEvent Type as the sender when none is given.
 */
using EltaDex.Utils;
using EltaDex.Misc;

public class UIEvent : GameEvent
{
	public const string VIEW_HIDING = "VIEW_HIDING";
	public const string VIEW_SHOWING = "VIEW_SHOWING";
	public const string BACK_BUTTON = "BACK_BUTTON";

	public const string UI_CONTROL_CLICKED = "UI_CONTROL_CLICKED";

	public const string ACHIEVEMENT_CLAIMED = "ACHIEVEMENT_CLAIMED";
	public const string USERNAME_UPDATED = "USERNAME_UPDATED";
	public const string REQUESTS_UPDATED = "REQUESTS_UPDATED";
	public const string REQUESTS_NEEDS_UPDATE = "REQUESTS_NEEDS_UPDATE";

	public const string SHOW_CHARACTER_INFO = "SHOW_CHARACTER_INFO";
	public const string HIDE_CHARACTER_INFO = "HIDE_CHARACTER_INFO";
	public const string SHOW_CHARACTER_PREVIEW = "SHOW_CHARACTER_PREVIEW";
	public const string HIDE_CHARACTER_PREVIEW = "HIDE_CHARACTER_PREVIEW";

	public const string GEAR_SLOT_SELECTED = "GEAR_SLOT_SELECTED";
	public const string GEAR_EMPTY_SLOT_CLICKED = "GEAR_EMPTY_SLOT_CLICKED";
	public const string GEAR_ITEM_EQUIPED = "GEAR_ITEM_EQUIPED";
	public const string GEAR_ITEM_UNEQUIPED = "GEAR_ITEM_UNEQUIPED";
	public const string GEAR_ITEM_SOLD = "GEAR_ITEM_SOLD";
	public const string GEAR_ITEM_UNLOCKED = "GEAR_ITEM_UNLOCKED";
	public const string GEAR_ITEM_ADDED = "GEAR_ITEM_ADDED";
	/// <summary>
	/// GEAR_SLOT_REFRESH_LOCK_STATE is sent as the string "GEAR_SLOT_UNLOCKED", so that is the
	/// value to match.
	/// </summary>
	public const string GEAR_SLOT_REFRESH_LOCK_STATE = "GEAR_SLOT_UNLOCKED";

	public const string CACHE_WRITING = "CACHE_WRITING";
	public const string CACHE_READ = "CACHE_READ";
	public const string CACHE_CHECK_KEY = "CACHE_CHECK_KEY";
	public const string CACHE_CLEAR_KEY = "CACHE_CLEAR_KEY";
	public const string CACHE_FLUSH = "CACHE_FLUSH";

	public const string CLICK = "CLICK";
	public const string CLICK_CLAIM = "CLICK_CLAIM";
	public const string CLICK_SELECT = "CLICK_SELECT";
	public const string CLICK_ENABLE = "CLICK_ENABLE";
	public const string CLICK_DISABLE = "CLICK_DISABLE";

	/// <summary>
	/// NONE is a type string like the others, not a null or empty value.
	/// </summary>
	public const string NONE = "NONE";

	public const string TABLEVIEW_NEED_UPDATE = "TABLEVIEW_NEED_UPDATE";
	public const string TABLEVIEW_UPDATED = "TABLEVIEW_UPDATED";

	/// <summary>
	/// additionalData is untyped, so each listener must cast it to whatever the emitter of that
	/// event type put there. It is null when not supplied.
	/// </summary>
	public object additionalData;
	/// <summary>
	/// errorCode and viewName default to ErrorCode.NONE and an empty string, matching Emit's
	/// defaults.
	/// </summary>
	public ErrorCode errorCode = ErrorCode.NONE;
	public string viewName = string.Empty;

	public const string GEAR_PACK_REWARD = "GEAR_PACK_REWARD";

	public const string USER_PROGRESS_UP = "USER_PROGRESS_UP";
	public const string USER_PROGRESS_SETTING = "USER_PROGRESS_SETTING";

	public const string LOBBY_NO_CARDS = "LOBBY_NO_CARDS";
	public const string LOBBY_CARD_DRAW = "LOBBY_CARD_DRAW";

	//effect
	public const string CARD_FLIP = "CARD_FLIP";
	public const string SPARKLE_TAP = "SPARKLE_TAP";

	public const string SMOKE_PUFF = "SMOKE_PUFF";
	public const string SPARK_PUFF = "SPARK_PUFF";

	public static void Emit(string type, object sender = null, ErrorCode errorCode = ErrorCode.NONE, string viewName = "", object additionalData = null)
	{
		GameEvent.Emit<UIEvent>(new UIEvent() { sender = sender != null ? sender : typeof(UIEvent), type = type, errorCode = errorCode, viewName = viewName, additionalData = additionalData });
	}
}
