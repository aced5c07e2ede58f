namespace EltaDex.Pool
{
	/// <summary>
	/// The part of the game a pooled asset belongs to, so its memory can be freed together.
	/// </summary>
	public enum AssetPoolItemCategory
	{
		GAME,
		BOOT,
		UI
	}
}
