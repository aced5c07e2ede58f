/*
 * Broadcasts asset pool READ and RECYCLE notices through GameEvent, refilling one shared static
 * event object on every Emit.
 */
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Misc;

public class AssetPoolStatEvent: GameEvent {
    public static AssetPoolStatEvent e = new AssetPoolStatEvent();
    
    public const string READ = "READ";
    public const string RECYCLE = "RECYCLE";
	
	public ErrorCode errorCode = ErrorCode.NONE;
	
    public static void Emit (string type, object sender = null, ErrorCode errorCode = ErrorCode.NONE) {
        // Without a sender, the event type itself stands in as sender.
        e.sender = (sender != null) ? sender : typeof(AssetPoolStatEvent);
        e.type = type;
        e.errorCode = errorCode;
        
        GameEvent.Emit<AssetPoolStatEvent>(e);
    }
}
