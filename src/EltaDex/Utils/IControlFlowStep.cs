namespace EltaDex.Utils
{
	/// <summary>
	/// One link of a ControlFlow chain, whatever its result type.
	/// </summary>
	public interface IControlFlowStep
	{
		object GetResult();
		void SetNext(IControlFlowStep next);
		void SetPrev(IControlFlowStep prev);
		void MoveNext();
		void SuccessNext();
	}
}
