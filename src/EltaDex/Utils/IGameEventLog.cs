namespace EltaDex.Utils
{
	/// <summary>
	/// Receives every subscription and emission when set as GameEvent.eventLogger.
	/// </summary>
	public interface IGameEventLog
	{
		void Log_On(object observer, string type);
		void Log_Emit(object sender, string type);
	}
}
