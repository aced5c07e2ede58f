namespace EltaDex.Utils
{
	/// <summary>
	/// Marks an object that takes part in the game event system. The On, Once, Emit and
	/// Unsubscribe shortcuts in GameEventExtensionMethods hang off it.
	/// </summary>
	public interface IGameEvent
	{
	}
}
