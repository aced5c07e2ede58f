/*
 * Event with stop type strings for particle effects. id and tag let an emitter name which effect
 * or group to stop, and both stay null when omitted.
 */
using UnityEngine;
using EltaDex.Utils;

public class ParticleFXEvent: GameEvent
{
	public const string STOP_ALL = "STOP_ALL";
	public const string STOP_ALL_SMOOTH = "STOP_ALL_SMOOTH";
	public const string STOP = "STOP";
	public const string STOP_SMOOTH = "STOP_SMOOTH";

	public string id;
	public string tag;

	public static void Emit(string type, object sender = null, string id = null, string tag = null)
	{
		GameEvent.Emit<ParticleFXEvent>(new ParticleFXEvent() { id = id, tag = tag, sender = sender != null ? sender : typeof(ParticleFXEvent), type = type });
	}
}
