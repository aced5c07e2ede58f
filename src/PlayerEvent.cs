/*
 * Defines player action and state event type strings and a payload for deaths, kills, jumps, pets,
 * weapons, collectables and race contacts. Emit copies its arguments into a new event and passes
 * it to GameEvent.Emit. It accepts only a GameObject as sender, and a null sender becomes the
 * PlayerEvent Type.
 */
using UnityEngine;
using EltaDex.Utils;

public class PlayerEvent : GameEvent
{
	public const string PLAYER_DIED = "PLAYER_DIED";
	public const string PLAYER_REVIVED = "PLAYER_REVIVED";
	public const string PLAYER_KILLED_BY_USER = "PLAYER_KILLED_BY";
	public const string PERFORM_KILL = "PERFORM_KILL";
	public const string ON_JUMP = "ON_JUMP";
	public const string ON_DOUBLE_JUMP = "ON_DOUBLE_JUMP";
	public const string MOUNT_PET = "MOUNT_PET";
	public const string MOUNTED_PET = "MOUNTED_PET";
	public const string STAR_BAR_UPDATED = "STAR_BAR_UPDATED";
	public const string USE_WEAPON = "USE_WEAPON";
	public const string WEAPON_CHANGED = "WEAPON_CHANGED";
	public const string TARGET_COLLECTABLE_STAR = "TARGET_COLLECTABLE_STAR";
	public const string TARGET_COLLECTABLE_ORB = "TARGET_COLLECTABLE_ORB";
	public const string ON_SPEEDUP_PAD = "ON_SPEEDUP_PAD";
	public const string ON_FIREWORKS = "ON_FIREWORKS";
	public const string LOCAL_PLAYER_CREATED = "LOCAL_PLAYER_CREATED";
	public const string ON_TOP_SPEED_REACHED = "ON_TOP_SPEED_REACHED";
	public const string TUTORIAL_COMPLETED = "TUTORIAL_COMPLTED";
	public const string TUTORIAL_CANCELED = "TUTORIAL_CANCELED";

	/// <summary>
	/// These four are static fields, not const, so they cannot be used as case labels in a switch.
	/// </summary>
	public static string ON_PVP_COLLIDE = "ON_PVP_COLLIDE";
    public static string ON_PVP_OVERTAKE = "ON_PVP_OVERTAKE";
    public static string ON_PVP_OVERTAKEN = "ON_PVP_OVERTAKEN";
    public static string ON_RACE_TAP = "ON_RACE_TAP";
    


    public Character character;
	public Character targetCharacter;
	public string DeathCause;
	public string KilledByUsername;
	public string KilledUsername;
	public float StarBarValue;
	public string CurrentWeapon;
	public string CurrentActiveSkill;

	public object target;
	public Vector3 Position = Vector3.zero;

	public float Multiplier = 1f;

	public static void Emit(string type, GameObject sender = null, object target = null, string DeathCause = "", string KilledByUsername = "", string KilledUsername = "", float StarBarValue = 0f, Character character = null, Character targetCharacter = null, object Position = null, string CurrentWeapon = "", string CurrentActiveSkill = "", float Multiplier = 1)
	{
		PlayerEvent pe = new PlayerEvent();
		pe.sender = sender != null ? (object)sender : typeof(PlayerEvent);
		pe.DeathCause = DeathCause;
		pe.KilledByUsername = KilledByUsername;
		pe.KilledUsername = KilledUsername;
		pe.StarBarValue = StarBarValue;
		pe.CurrentWeapon = CurrentWeapon;
		pe.CurrentActiveSkill = CurrentActiveSkill;

		pe.type = type;
		pe.target = target;
		pe.character = character;
		pe.Multiplier = Multiplier;
		pe.targetCharacter = targetCharacter;

		// Position is taken as object so that null can mean not given, in which case the field
		// keeps Vector3.zero. A non-null value must be a boxed Vector3, because the unboxing cast
		// throws InvalidCastException for any other type.
		if (Position != null)
		{
			pe.Position = (Vector3)Position;
		}

		GameEvent.Emit<PlayerEvent>(pe);
	}
}
