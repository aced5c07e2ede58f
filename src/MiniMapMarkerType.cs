/// <summary>
/// Three minimap marker kinds; PLAYER is zero and therefore the default.
/// </summary>
public enum MiniMapMarkerType
{
	PLAYER,
	ENEMY,
	DEAD
}
