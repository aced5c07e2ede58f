/*
 * Defines event type strings for user progression, achievements, friends and the progress service.
 * Emit passes an event carrying an optional achievement id, empty by default, to GameEvent.Emit,
 * with the UserEvent Type as the sender when none is given.
 */
using EltaDex.Utils;

public class UserEvent: GameEvent
{
	public const string ON_NEW_LEAGUE = "ON_NEW_LEAGUE";
	public const string ON_NEW_LEVEL = "ON_NEW_LEVEL";
	public const string ON_FIRST_PLACE = "ON_FIRST_PLACE";
	public const string ON_FINISHED_RACE = "ON_FINISHED_RACE";
	public const string COMPLETED_ACHIEVEMENT = "COMPLETED_ACHIEVEMENT";
    public const string ON_FINISHED_REMOTE_ACHIEVEMENT = "ON_FINISHED_REMOTE_ACHIEVEMENT";
	public const string FRIENDS_UPDATED = "FRIENDS_UPDATED";
	public const string ON_PROGRESS_SERVICE_LOGGED_IN = "ON_PROGRESS_SERVICE_LOGGED_IN";

	public string achievementID = string.Empty;

	public static void Emit(string type, object sender = null, string achievementID = "") {
		GameEvent.Emit<UserEvent>(new UserEvent() { type = type, achievementID = achievementID, sender = sender != null ? sender : typeof(UserEvent) });		
	}
}
