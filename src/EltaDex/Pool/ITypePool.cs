namespace EltaDex.Pool
{
	/// <summary>
	/// An object TypePool can hand out again: Reset clears it before reuse.
	/// </summary>
	public interface ITypePool
	{
		void Reset();
	}
}
