/*
 * Holds the string keys that tag skill targets, target choices relative to a cast, weapons, a
 * direction flag, modifiers, duration and star multipliers, and pets. Every key is a public static
 * string, not a const or readonly field, so values are compared at runtime, any code can reassign
 * them, and none can be a switch case label. Most values repeat their field name; the exceptions
 * are SKILL_CASTER and SKILL_TARGET ("1" and "2"), WEAPON_ALL ("ALL") and the lowercase pet keys.
 */
namespace DashLegends
{
    public class SkillConstants
    {
        // SKILL_TARGET
        public static string SKILL_CASTER = "1";
        /// <summary>
        /// SKILL_CASTER and SKILL_TARGET hold the digits "1" and "2", so they never compare equal
        /// to TARGET_CASTER and the other TARGET_ keys below, whose text is the field name.
        /// </summary>
        public static string SKILL_TARGET = "2";

        // TARGET
        public static string TARGET_CASTER = "TARGET_CASTER";
        /// <summary>
        /// Each key in this group equals its own field name, so a logged or stored key reads the
        /// same as the field that produced it.
        /// </summary>
        public static string TARGET_ENEMY = "TARGET_ENEMY";
        public static string TARGET_ENEMY_FRONT = "TARGET_ENEMY_FRONT";
        public static string TARGET_SINGLE = "TARGET_SINGLE";
        public static string TARGET_MULTIPLE = "TARGET_MULTIPLE";
        public static string TARGET_ATTACH = "TARGET_ATTACH";
        public static string TARGET_PRODUCT = "TARGET_PRODUCT";
        public static string TARGET_SKILL = "TARGET_SKILL";
        public static string DESTROY_PROJECTILE = "DESTROY_PROJECTILE";

        public static string TARGET_COLLECTABLE = "TARGET_COLLECTABLE";
        public static string TARGET_COLLECTABLE_STAR = "TARGET_COLLECTABLE_STAR";
        public static string TARGET_COLLECTABLE_ORB = "TARGET_COLLECTABLE_ORB";
        public static string TARGET_COLLIDE = "TARGET_COLLIDE";

        // TARGET_RELATIVE
        public static string CURRENT_CASTER = "CURRENT_CASTER";
        public static string CURRENT_TARGET = "CURRENT_TARGET";
        public static string PARENT_CASTER = "PARENT_CASTER";
        /// <summary>
        /// Shares the text "ALL" with WEAPON_ALL, so a plain string comparison treats the two keys
        /// as equal.
        /// </summary>
        public static string ALL = "ALL";

        // WEAPON
        public static string WEAPON_ALL = "ALL";

        public static string WEAPON_GLAIVE = "WEAPON_GLAIVE";

        public static string WEAPON_ULTIMATE = "WEAPON_ULTIMATE";
        public static string WEAPON_TIME_BOMB = "WEAPON_TIME_BOMB";
        public static string WEAPON_PRESSURE_MINE = "WEAPON_PRESSURE_MINE";
        public static string WEAPON_TEAR_GAS_GRENADE = "WEAPON_TEAR_GAS_GRENADE";
        public static string WEAPON_ARROW = "WEAPON_ARROW";
        public static string WEAPON_JUNGLE_TRAP = "WEAPON_JUNGLE_TRAP";
        public static string WEAPON_SNOW_TRAP = "WEAPON_SNOW_TRAP";
        public static string WEAPON_EGYPT_TRAP = "WEAPON_EGYPT_TRAP";
        public static string WEAPON_BOLAS = "WEAPON_BOLAS";
        public static string WEAPON_OBSTACLE = "WEAPON_OBSTACLE";
        public static string WEAPON_FIRE = "WEAPON_FIRE";

        // DIRECTION
        public static string DIRECTION_INVERT = "DIRECTION_INVERT";

        // MODIFIER
        public static string MODIFIER_NOT_TARGETABLE = "MODIFIER_NOT_TARGETABLE";
        public static string MODIFIER_DEAD = "MODIFIER_DEAD";
        public static string MODIFIER_CASTER_DEAD = "MODIFIER_CASTER_DEAD";
        public static string MODIFIER_INVINCIBLE = "MODIFIER_INVINCIBLE";
        public static string MODIFIER_INVISIBLE = "MODIFIER_INVISIBLE";
        public static string MODIFIER_STUNNED = "MODIFIER_STUNNED";
        public static string MODIFIER_REVIVING = "MODIFIER_REVIVING";
        public static string MODIFIER_CASTER_REVIVING = "MODIFIER_CASTER_REVIVING";
        public static string MODIFIER_POISON_AURA = "MODIFIER_POISON_AURA";
        public static string MODIFIER_FREEZE = "MODIFIER_FREEZE";
        public static string MODIFIER_FREEZE_IMMUNE = "MODIFIER_FREEZE_IMMUNE";
        public static string MODIFIER_GHOST = "MODIFIER_GHOST";
        public static string MODIFIER_SUPER_SLOWED_DOWN = "MODIFIER_SUPER_SLOWED_DOWN";
        public static string MODIFIER_MOUNTED = "MODIFIER_MOUNTED";
        public static string MODIFIER_SHIELDED = "MODIFIER_SHIELDED";
        public static string MODIFIER_SHIELD_ALL = "MODIFIER_SHIELD_ALL";
        public static string MODIFIER_SHIELD_WEAPON_ALL = "MODIFIER_SHIELD_WEAPON_ALL";
        /// <summary>
        /// Prefixing a weapon key with "MODIFIER_SHIELD_" gives the matching key here for glaive,
        /// arrow and ultimate ("MODIFIER_SHIELD_" + "WEAPON_ARROW" =
        /// "MODIFIER_SHIELD_WEAPON_ARROW"), but not for the mine and obstacle keys, whose shield
        /// keys are MODIFIER_SHIELD_WEAPON_MINE and MODIFIER_SHIELD_OBSTACLE.
        /// </summary>
        public static string MODIFIER_SHIELD_WEAPON_GLAIVE = "MODIFIER_SHIELD_WEAPON_GLAIVE";
        public static string MODIFIER_SHIELD_WEAPON_ARROW = "MODIFIER_SHIELD_WEAPON_ARROW";
        public static string MODIFIER_SHIELD_WEAPON_MINE = "MODIFIER_SHIELD_WEAPON_MINE";
        public static string MODIFIER_SHIELD_WEAPON_ULTIMATE = "MODIFIER_SHIELD_WEAPON_ULTIMATE";
        public static string MODIFIER_SHIELD_OBSTACLE = "MODIFIER_SHIELD_OBSTACLE";
        public static string MODIFIER_MOVEMENT_DISABLE = "MODIFIER_MOVEMENT_DISABLE";
        public static string MODIFIER_DISABLE_COLLISION = "MODIFIER_DISABLE_COLLISION";
        public static string MODIFIER_DISABLE_PLAYER_COLLISION = "MODIFIER_DISABLE_PLAYER_COLLISION";

        /// <summary>
        /// The MULTIPLIER_ keys sit among the modifier keys but carry their own prefix, so a check
        /// on the "MODIFIER_" prefix does not match them.
        /// </summary>
        public static string MULTIPLIER_EXPIRE = "MULTIPLIER_EXPIRE";
        public static string MULTIPLIER_SPEED_DURATION = "MULTIPLIER_SPEED_DURATION";
        public static string MULTIPLIER_SLOW_DURATION = "MULTIPLIER_SLOW_DURATION";
        public static string MULTIPLIER_STARS = "MULTIPLIER_STARS";

        public static string MODIFIER_REFLECTS_PROJECTILES = "MODIFIER_REFLECTS_PROJECTILES";
        public static string MODIFIER_PROJECTILE = "MODIFIER_PROJECTILE";

        public static string MODIFIER_JUGGERNAUT = "MODIFIER_JUGGERNAUT";
        public static string MODIFIER_DIRTY_TRICKS = "MODIFIER_DIRTY_TRICKS";
        public static string MODIFIER_GOLDEN_FLEECE = "MODIFIER_GOLDEN_FLEECE";

        // MODIFIER RELATIVE
        public static string MODIFIER_OWNER_IS_CASTER = "MODIFIER_OWNER_IS_CASTER";

        // PETS
        public static string PET_WOLF = "wolf";
        /// <summary>
        /// Pet keys are lowercase with underscores, unlike every other key here, so comparing one
        /// against an uppercase key only matches if case is ignored.
        /// </summary>
        public static string PET_TIGER = "tiger";
        public static string PET_BLACK_PANTHER = "black_panther";
        public static string PET_POLAR_BEAR = "polar_bear";
        public static string PET_SPHINX = "sphinx";
        public static string PET_TRICERATOPS = "triceratops";
    }
}
