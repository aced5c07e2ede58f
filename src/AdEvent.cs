/*
 * Emits ad events through one shared instance, defaulting sender to the AdEvent type.
 */
using UnityEngine;
using EltaDex.Utils;

public class AdEvent: GameEvent
{
	public static AdEvent e = new AdEvent();

	public static void Emit(string type, object sender = null)
	{
		e.sender = sender != null ? sender : typeof(AdEvent);
		e.type   = type;
		GameEvent.Emit<AdEvent>(e);
	}
}
