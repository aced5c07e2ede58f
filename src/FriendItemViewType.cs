/// <summary>
/// Three friend item view modes; FRIEND_LIST_FRIENDS is the zero default.
/// </summary>
public enum FriendItemViewType
{
	FRIEND_LIST_FRIENDS,
	FRIEND_LIST_WAITING_ANSWER,
	GAME_INVITE
}
