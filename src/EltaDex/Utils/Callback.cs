namespace EltaDex.Utils
{
	/// <summary>
	/// A game event listener, called with the emitted event.
	/// </summary>
	public delegate void Callback<T>(T e);
}
