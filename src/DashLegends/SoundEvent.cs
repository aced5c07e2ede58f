/*
 * Raises sound-related game events through one shared static SoundEvent instance. Each Emit call
 * overwrites that instance's sender, type and error before passing it on, so a handler that keeps
 * the event will see later emissions.
 */
using UnityEngine;  

using EltaDex.Misc;
using EltaDex.Utils;
using UnityEngine.Audio;
using DG.Tweening;

namespace DashLegends
{
	public class SoundEvent : GameEvent
	{
		public const string REFRESH_MUSIC_PLAYBACK = "REFRESH_MUSIC";
		public const string ERROR_RESPONSE_SOUND = "ERROR_RESPONSE_SOUND";

		public ErrorCode error;

		public static SoundEvent e = new SoundEvent();

		public static void Emit(string type, object sender = null, ErrorCode error = ErrorCode.SUCCESS) {
			// If no sender is given, the SoundEvent type itself stands in as the sender.
			e.sender = sender != null ? sender : typeof(SoundEvent);
			e.type = type;
			e.error = error;
			
			SoundEvent.Emit<SoundEvent>(e);
		}
	}
}
