/*
 * Defines the event type keys raised around skill casts, behaviours, modifiers, weapons, pets,
 * pads, collectables, wards, portals and skill cards, together with the payload fields a listener
 * reads from the event. Emit builds a new SkillEvent on every call, copies its arguments into the
 * matching fields and passes it to GameEvent.Emit<SkillEvent>. SkillNetwork subscribes to
 * LOCAL_SKILL_CAST, EXPLICIT_BEHAVIOUR_CAST and BEHAVIOUR_DEACTIVATE and forwards matching events
 * as Photon remote calls. A few values differ from their field names: LOCAL_SKILL_CAST is
 * "SKILL_CAST" and ON_LOCAL_PLAYER_EQUIP_CARD is "ON_LOCAL_PLAYER_EQUIP_CARDS".
 */
using System;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
    /// <summary>
    /// Extends GameEvent, whose sender and type fields Emit fills; every other field is specific to
    /// skills and keeps its default when Emit receives no value for it.
    /// </summary>
    public class SkillEvent : GameEvent
    {
        // Skill Cast
        public static string LOCAL_SKILL_CAST = "SKILL_CAST";
        public static string LOCAL_SKILL_CREATE = "LOCAL_SKILL_CREATE";
        public static string CAST_ID_CHANGE = "CAST_ID_CHANGE";

        // Remote Skill Cast
        public static string REMOTE_SKILL_CAST = "REMOTE_SKILL_CAST";
        public static string REMOTE_DATA = "REMOTE_DATA";

        // Modifiers
        public static string MODIFIER_ADDED = "MODIFIER_ADDED";
        public static string MODIFIER_REMOVED = "MODIFIER_REMOVED";

        // Behaviour Events
        public static string EXPLICIT_BEHAVIOUR_CAST = "EXPLICIT_BEHAVIOUR_CAST";
        /// <summary>
        /// Same text as SkillNetworkEvent.BEHAVIOUR_CAST, which declares its own copy of the string
        /// instead of referring to this field.
        /// </summary>
        public static string BEHAVIOUR_CAST = "BEHAVIOUR_CAST";
        public static string BEHAVIOUR_PRE_CAST = "BEHAVIOUR_PRE_CAST";
        /// <summary>
        /// SkillNetwork turns this event into a RemoteDeactivate call that carries only the
        /// behaviour network ID, and SkillNetworkEvent.BEHAVIOUR_DEACTIVATE points at this same
        /// field.
        /// </summary>
        public static string BEHAVIOUR_DEACTIVATE = "BEHAVIOUR_DEACTIVATE";
        public static string BEHAVIOUR_TARGET_ADDED = "BEHAVIOUR_TARGET_ADDED";

        // Weaponry
        public static string WEAPON_TIME_BOMB_EXPLOSION = "WEAPON_TIME_BOMB_EXPLOSION";
        public static string WEAPON_TEAR_GAS_EXPLOSION = "WEAPON_TEAR_GAS_EXPLOSION";

        // Revive
        public static string ON_DIE_DISAPPEAR = "ON_DIE_DISAPPEAR";
        public static string ON_REVIVE_WISP_STARTED = "ON_REVIVE_WISP_STARTED";
        public static string ON_REVIVE_WISP_ENDED = "ON_REVIVE_WISP_ENDED";
        public static string ON_REVIVE_RESPAWN_POINT_CHANGE = "ON_REVIVE_RESPAWN_POINT_CHANGE";

        // Boot Skill
        public static string ON_TRAIL_CAST = "ON_TRAIL_CAST";

        // Magical
        public static string ON_CAST_MAGIC = "ON_CAST_MAGIC";
        public static string ON_MIRROR_SKIN = "ON_MIRROR_SKIN";
        public static string ON_MIRROR_SKIN_DEACTIVATE = "ON_MIRROR_SKIN_DEACTIVATE";
        public static string ON_SKILL_CRO_CAST = "ON_SKILL_CRO_CAST";

        // Pet
        public static string ON_TIGER_ROAR = "ON_TIGER_ROAR";
        public static string ON_PET_SCARED = "ON_PET_SCARED";
        public static string ON_SPHINX_FIND_TARGET = "ON_SPHINX_FIND_TARGET";
        public static string ON_PET_CAST = "ON_PET_CAST";
        public static string ON_PET_DEACTIVATE = "ON_PET_DEACTIVATE";
        public static string ON_PANTHER_TELEPORT = "ON_PANTHER_TELEPORT";

        // Weapons - Shield
        public static string ON_USE_WEAPON_SHIELD = "ON_USE_WEAPON_SHIELD";
        /// <summary>
        /// The value is "ON_WEAPON_SHIELD_EXPIRED", not the field name, so anything matching on raw
        /// text must use the value.
        /// </summary>
        public static string ON_WEAPON_SHIELD_DEACTIVATE = "ON_WEAPON_SHIELD_EXPIRED";
        public static string ON_WEAPON_SHIELD_HIT = "ON_WEAPON_SHIELD_HIT";

        // Weapons - Arrow
        public static string ON_USE_WEAPON_ARROW = "ON_USE_WEAPON_ARROW";
        public static string ON_JUGGERNAUT_HIT_WITH_BOLAS = "ON_JUGGERNAUT_HIT_WITH_BOLAS";
        public static string ON_JUGGERNAUT_DEFLECT_BOLAS = "ON_JUGGERNAUT_DEFLECT_BOLAS";
        public static string ON_WEAPON_ARROW_DEACTIVATE = "ON_WEAPON_ARROW_DEACTIVATE";

        // Weapons - Glaive
        public static string ON_USE_WEAPON_GLAIVE = "ON_USE_WEAPON_GLAIVE";
        public static string ON_WEAPON_GLAIVE_DEACTIVATE = "ON_WEAPON_GLAIVE_DEACTIVATE";
        public static string ON_WEAPON_GLAIVE_SPIKE_HIT = "ON_WEAPON_GLAIVE_SPIKE_HIT";
        public static string ON_WEAPON_GLAIVE_GROUND_HIT = "ON_WEAPON_GLAIVE_GROUND_HIT";
        public static string ON_WEAPON_GLAIVE_PLAYER_HIT = "ON_WEAPON_GLAIVE_PLAYER_HIT";

        // Weapons - Triceratops
        public static string ON_TRICERATOPS_PLAYER_HIT = "ON_TRICERATOPS_PLAYER_HIT";

        // Weapons - Tear Gas
        public static string ON_USE_WEAPON_TEAR_GAS = "ON_USE_WEAPON_TEAR_GAS";

        // Weapons - Time Bomb
        public static string ON_USE_WEAPON_TIME_BOMB = "ON_USE_WEAPON_TIME_BOMB";

        // Weapons - Pressure Mine
        public static string ON_USE_WEAPON_PRESSURE_MINE = "ON_USE_WEAPON_PRESSURE_MINE";

        // Weapons - Hunting Trap
        public static string ON_USE_WEAPON_HUNTING_TRAP = "ON_USE_WEAPON_HUNTING_TRAP";

        // Weapons - Ultimate
        public static string ON_USE_WEAPON_ULTIMATE = "ON_USE_WEAPON_ULTIMATE";
        public static string ON_WEAPON_ULTIMATE_CRASH = "ON_WEAPON_ULTIMATE_CRASH";
        public static string ON_WEAPON_ULTIMATE_DISAPPEAR = "ON_WEAPON_ULTIMATE_DISAPPEAR";

        // Weapons - Bolas
        public static string ON_USE_WEAPON_BOLAS = "ON_USE_WEAPON_BOLAS";

        // Whistle
        public static string ON_USE_WHISTLE = "ON_USE_WHISTLE";
        public static string ON_WHISTLE_DEACTIVATE = "ON_WHISTLE_DEACTIVATE";
        public static string ON_HORSE_THIEF = "ON_HORSE_THIEF";
        public static string ON_HORSE_THIEF_DEACTIVATE = "ON_HORSE_THIEF_DEACTIVATE";

        // Speed Boost / Jump
        public static string ON_USE_SPEED_BOOST = "ON_USE_SPEED_BOOST";

        // Triceratops

        public static string ON_TRICERATOPS_FIND_TARGET = "ON_TRICERATOPS_FIND_TARGET";
        public static string ON_DUAL_WIELD = "ON_DUAL_WIELD";
        public static string ON_DUAL_WIELD_DEACTIVATE = "ON_DUAL_WIELD_DEACTIVATE";
        public static string ON_POISON_AURA = "ON_POISON_AURA";
        public static string ON_POISON_AURA_DEACTIVATE = "ON_POISON_AURA_DEACTIVATE";
        public static string ON_FREEZE = "ON_FREEZE";
        public static string ON_UNFREEZE = "ON_UNFREEZE";
        public static string ON_FREEZE_IMMUNE = "ON_FREEZE_IMMUNE";
        public static string ON_PET_SURVIVED = "ON_PET_SURVIVED";
        public static string ON_CAT_PAW_PROTECT = "ON_CAT_PAW_PROTECT";
        /// <summary>
        /// The text is "ON_SALAMAND_BOOTS_PROTECT", shorter than the field name, so subscribe
        /// through the field rather than a retyped string.
        /// </summary>
        public static string ON_SALAMANDER_BOOTS_PROTECT = "ON_SALAMAND_BOOTS_PROTECT";
        public static string ON_GHOST = "ON_GHOST";
        public static string ON_GHOST_DEACTIVATE = "ON_GHOST_DEACTIVATE";
        public static string EVENT_DAMAGE_TAKEN = "EVENT_DAMAGE_TAKEN";

        // Pads
        public static string ON_SPEED_PAD = "ON_SPEED_PAD";
        public static string ON_SLOW_PAD = "ON_SLOW_PAD";

        // Collectables
        public static string ON_GIVE_STARS = "ON_GIVE_STARS";
        public static string ON_STARS_STOLEN = "ON_STARS_STOLEN";

        // Mt. Sphinx Invisibility
        public static string ON_INVISIBILITY = "ON_INVISIBILITY";

        // Mt. Olympus Steal Pet
        public static string ON_STEAL_PET = "ON_STEAL_PET";

        // Shield Reflect
        public static string ON_REFLECTED_PROJECTILE = "ON_REFLECTED_PROJECTILE";

        // Collision / Knock Back
        public static string ON_SEDUCED = "ON_SEDUCED";

        // Mt. Sphinx Slow
        public static string ON_SPHINX_SLOW = "ON_SPHINX_SLOW";

        // God Mode

        public static string ON_BERSERKER = "ON_BERSERKER";
        public static string ON_RESOLVE = "ON_RESOLVE";
        public static string ON_DESECRATOR = "ON_DESECRATOR";
        public static string ON_PRESSURE_MINE_WARD = "ON_PRESSURE_MINE_WARD";
        public static string ON_ARROW_WARD = "ON_ARROW_WARD";
        public static string ON_GLAIVE_WARD = "ON_GLAIVE_WARD";
        public static string ON_ULTIMATE_WARD = "ON_ULTIMATE_WARD";
        public static string ON_OBSTACLE_WARD = "ON_OBSTACLE_WARD";
        public static string ON_BOLAS_STUN = "ON_BOLAS_STUN";
        public static string ON_BOLAS_EVADE = "ON_BOLAS_EVADE";
        public static string ON_MAGNETISM = "ON_MAGNETISM";

        public static string ON_PRESSURE_MINE_WARD_DEACTIVATE = "ON_PRESSURE_MINE_WARD_DEACTIVATE";
        public static string ON_ARROW_WARD_DEACTIVATE = "ON_ARROW_WARD_DEACTIVATE";
        public static string ON_GLAIVE_WARD_DEACTIVATE = "ON_GLAIVE_WARD_DEACTIVATE";
        public static string ON_ULTIMATE_WARD_DEACTIVATE = "ON_ULTIMATE_WARD_DEACTIVATE";
        public static string ON_OBSTACLE_WARD_DEACTIVATE = "ON_OBSTACLE_WARD_DEACTIVATE";
        public static string ON_BOLAS_STUN_DEACTIVATE = "ON_BOLAS_STUN_DEACTIVATE";
        public static string ON_MAGNETISM_DEACTIVATE = "ON_MAGNETISM_DEACTIVATE";

        /// <summary>
        /// These WEAPON_..._WARDED keys are event types and differ in text from the WEAPON_ keys in
        /// SkillConstants, even for the same weapon.
        /// </summary>
        public static string WEAPON_ARROW_WARDED = "WEAPON_ARROW_WARDED";
        public static string WEAPON_GLAIVE_WARDED = "WEAPON_GLAIVE_WARDED";
        public static string WEAPON_PRESSURE_MINE_WARDED = "WEAPON_PRESSURE_MINE_WARDED";
        public static string WEAPON_TIME_BOMB_WARDED = "WEAPON_TIME_BOMB_WARDED";
        public static string WEAPON_ULTIMATE_WARDED = "WEAPON_ULTIMATE_WARDED";
        public static string WEAPON_OBSTACLE_WARDED = "WEAPON_OBSTACLE_WARDED";

        // Portals
        public static string ON_TELEPORT = "ON_TELEPORT";

        // Skill Card
        public static string ON_LOCAL_PLAYER_EQUIP_CARD = "ON_LOCAL_PLAYER_EQUIP_CARDS";
        public static string ON_LOCAL_PLAYER_USE_SKILL = "ON_LOCAL_PLAYER_USE_SKILL";

        // In Game Integrity
        public static string ON_WEAPON_HITS_PLAYER = "ON_WEAPON_HITS_PLAYER";
        public static string ON_PLAYER_DEFLECTED_ATTACK = "ON_PLAYER_DEFLECTED_ATTACK";

        /// <summary>
        /// Payload fields filled by Emit; any the caller leaves out stay null, except id and skill,
        /// which default to an empty string, amount, which defaults to zero, and position, which
        /// stays at the origin.
        /// </summary>
        public string weapon;
        public GameObject projectile;
        public GameObject target;
        public GameObject caster;
        public Character character;
        public Transform transform;
        public SkillBehaviour behaviour;
        public SkillCard skillCard;

        /// <summary>
        /// Vector3 is a struct, so this is never null; an event emitted without a position carries
        /// (0, 0, 0), which a listener cannot tell apart from a real origin.
        /// </summary>
        public Vector3 position;
        public string skill;

        public string id;
        public float amount;

        /// <summary>
        /// Every parameter but type is optional, so callers name only the fields they need, for
        /// example Emit(SkillEvent.ON_TELEPORT, this, position: pos). position is typed as object
        /// so that a Vector3 can be optional with a null default; a boxed Vector3 is expected.
        /// </summary>
        public static void Emit(
            string type,
            object sender = null,
            GameObject caster = null,
            GameObject projectile = null,
            Character character = null,
            Transform transform = null,
            string weapon = null,
            GameObject target = null,
            System.Object position = null,

            string id = "",
            float amount = 0,
            SkillCard skillCard = null,
            string skill = ""
        )
        {
            // A new instance per call means a listener may keep the event after dispatch without a
            // later Emit overwriting it, unlike SkillNetworkEvent, which reuses one static
            // instance.
            SkillEvent e = new SkillEvent();
            // Without a sender the event reports the SkillEvent Type object, so a listener
            // comparing sender against a behaviour or GameObject gets no match.
            e.sender = sender != null ? sender : typeof(SkillEvent);
            e.type = type;
            e.projectile = projectile;
            e.target = target;
            e.weapon = weapon;
            e.caster = caster;
            e.character = character;
            e.transform = transform;
            // The as cast yields null rather than throwing when sender is the default Type object
            // or anything other than a SkillBehaviour; SkillNetwork's bridge reads the sender the
            // same way.
            e.behaviour = sender as SkillBehaviour;

            e.id = id;
            e.amount = amount;
            e.skillCard = skillCard;
            e.skill = skill;

            // The unboxing cast needs an exact boxed Vector3; a boxed Vector2 or any other type
            // throws InvalidCastException here, before the event is emitted.
            if (position != null)
            {
                e.position = (Vector3)position;
            }

            // Dispatch happens only after every field is set, so listeners see a complete event.
            GameEvent.Emit<SkillEvent>(e);
        }
    }
}
