/*
 * Short keys name values sent with networked skill behaviours; BEHAVIOUR_TELEPORT reads and writes
 * POSITION and TELEPORT_POSITION through Param. The keys are grouped, with damage entries starting
 * at 10 and steal and behaviour entries at 20. Each key is a static field that is not readonly.
 */
using DashLegends;
using DG.Tweening;
using MoonSharp.Interpreter;
using System;
using EltaDex.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class NetworkParam {

	public static short 							KILLED_BY_USER				= 1;
	public static short 							KILLS						= 2;
	public static short 							EVENT_TYPE					= 3;
	/// <summary>
	/// Written before a teleport moves the caster and read back by remote copies.
	/// </summary>
	public static short 							POSITION					= 4;
	public static short 							TELEPORT_POSITION			= 5;
	public static short 							DAMAGE_REASON				= 10;
	public static short 							DAMAGE_RESPAWN_POINT		= 11;
	public static short 							DAMAGE_RESPAWN_TIME			= 12;
	public static short 							DAMAGE_IS_INSTANT			= 13;
	public static short 							STEAL_NUM_STARS				= 20;
	public static short 							STEAL_PERCENT				= 21;
	public static short 							BEHAVIOUR_ID				= 22;
	public static short 							TARGET_TYPE					= 23;
	public static short 							NETWORK_ID					= 24;
	public static short 							PET_STOLEN					= 25;
	public static short 							PET_SCARED					= 26;
}
