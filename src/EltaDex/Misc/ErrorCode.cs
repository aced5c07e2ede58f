namespace EltaDex.Misc
{
	/// <summary>
	/// Error codes of the game and its server. The server sends the number in its "error" field,
	/// and ErrorMap turns the lowercased name into a translation key.
	/// </summary>
	public enum ErrorCode
	{
		NONE = 0,
		SUCCESS = 1,
		SERVER_ERROR = 2,
		SERVER_OFFLINE = 3,
		INVALID_JSON_DATA = 4,
		UNAUTHORIZED_ACCESS = 5,
		NO_INTERNET_ACCESS = 6,
		USER_NOT_FOUND = 7,
		USERNAME_ALREDY_REGISTERED = 8,
		NO_USER_SPECIFIED_AT_LOGIN = 9,
		FACEBOOK_LOGIN_FAILED = 10,
		GOOGLE_SERVICE_LOGIN_NOT_ACTIVE = 11,
		GOOGLE_SERVICE_AUTHENTICATION_ERROR = 12,
		FAKE_GOOGLE_SERVICE_LOGIN_NOT_ACTIVE = 13,
		GAMECENTER_SERVICE_LOGIN_NOT_ACTIVE = 14,
		GAMECENTER_SERVICE_AUTHENTICATION_ERROR = 15
	}
}
