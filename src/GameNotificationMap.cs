/*
 * Turns game events into on-screen feedback for the local player: kill messages, centered skill
 * banners and status icons. Init registers one handler per event name or group on a single
 * GameNotificationMap, and each handler filters to the local player before calling the static
 * GameNotification methods. SkillEventToStatusIcon maps ward events to icon names, so the same
 * icon is added when a ward starts and removed when it is spent. NotificationMap separately picks
 * a random localized variant for a few progression messages. Init must run before any of these
 * events are raised, or nothing is shown.
 */
using UnityEngine;
using EltaDex.Utils;
using System.Collections.Generic;
using DashLegends;

public class GameNotificationMap : IGameEvent
{
	/// <summary>
	/// Sole instance that the event handlers are registered on; Init creates it.
	/// </summary>
	static GameNotificationMap map;
	public static bool IsInitialized = false;
	private static Dictionary<string, int> notificationCounter;
	private static Dictionary<string, int> notificationCounterByName;

	/// <summary>
	/// Registers every handler once; later calls return at the guard. The localization is
	/// initialized first, because every handler below calls L.T.
	/// </summary>
	public static void Init()
	{
		if (IsInitialized)
		{
			return;
		}
		// Set before any registration, so a repeated call never adds duplicate handlers, even if a
		// later step throws.
		IsInitialized = true;
		L.Init();
		map = new GameNotificationMap();

		map.On<PlayerEvent>("PERFORM_KILL", (e) =>
		{
			Character character = e.character;
			if (character == null || !character.IsPlayer)
			{
				return;
			}
			// A character that kills itself gets the localized suicide text and an empty second
			// part in place of a victim's name.
			if (e.character == e.targetCharacter) // Committed Suicide
			{
				GameNotification.AddPlayerKillEvent(L.T("suicide", "suicide"), string.Empty);
			}
			else
			{
				GameNotification.AddPlayerKillEvent(L.T("you_killed_player"), e.KilledUsername);
			}
		});

		// Reports the killer's name followed by the localized text. Kills whose killer has the
		// local character's username are dropped here.
		map.On<PlayerEvent>("PLAYER_KILLED_BY", (e) =>
		{
			Character character = e.character;
			if (character == null || !character.IsPlayer)
			{
				return;
			}
			if (e.KilledByUsername == RaceWorld.LocalCharacter.Username)
			{
				return;
			}
			GameNotification.AddPlayerKillEvent(e.KilledByUsername, L.T("player_killed_you"));
		});

		map.On<SkillEvent>(SkillEvent.ON_USE_SPEED_BOOST, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Speed", L.T("notification_speed_boost"));
		});
		map.On<SkillEvent>(SkillEvent.ON_DESECRATOR, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Revenant", L.T("notification_souleater"));
		});
		map.On<SkillEvent>(SkillEvent.ON_RESOLVE, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Speed", L.T("notification_resolve"));
		});

		map.On<SkillEvent>(SkillEvent.ON_BERSERKER, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Speed", L.T("notification_berserker"));
		});

		map.On<SkillEvent>(SkillEvent.ON_FREEZE, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_TapToBreakFree", L.T("notification_tap_to_break_free"));
		});

		map.On<SkillEvent>(SkillEvent.ON_POISON_AURA, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Poison", L.T("notification_poisoned"));
		});

		map.On<SkillEvent>(SkillEvent.ON_POISON_AURA_DEACTIVATE, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
		});

		map.On<SkillEvent>(SkillEvent.ON_REVIVE_RESPAWN_POINT_CHANGE, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Displaced", L.T("notification_displaced"));
		});

		// Unlike the skill handlers around it, this one checks the event's target, not its caster,
		// because the stars are received. A zero amount shows nothing.
		map.On<SkillEvent>(SkillEvent.ON_GIVE_STARS, (e) =>
		{
			if (e.target != Character.LocalPlayer || e.amount == 0)
			{
				return;
			}
			// The amount is cast to int before it replaces "{0}"; an amount of 3 gives the
			// localized text with 3 in place of the marker.
			GameNotification.ScreenCenter("Notification_Star", L.T("notification_stars", "").Replace("{0}", ((int)e.amount).ToString()));
		});

		// Compares the affected character's gameObject, not the caster, with the local player, and
		// skips a zero amount.
		map.On<SkillEvent>(SkillEvent.ON_STARS_STOLEN, (e) =>
		{
			if (e.character.gameObject != Character.LocalPlayer || e.amount == 0)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_StarStolen", L.T("notification_stolen", "").Replace("{0}", ((int)e.amount).ToString()));
		});

		map.On<SkillEvent>(SkillEvent.ON_INVISIBILITY, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Invisible", L.T("notification_invisible"));
		});

		map.On<SkillEvent>(SkillEvent.ON_STEAL_PET, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_PetStolen", L.T("notification_pet_stolen"));
		});

		map.On<SkillEvent>(SkillEvent.ON_TIGER_ROAR, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_PetScared", L.T("notification_tiger_caster"));
		});

		map.On<SkillEvent>(SkillEvent.ON_PET_SCARED, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_PetScared", L.T("notification_pet_scared"));
		});

		// Three filters in order: the caster must be the local player, mounted, and riding a pet
		// of the wolf type. Only then is the wolf speed banner shown.
		map.On<SkillEvent>(SkillEvent.ON_SPEED_PAD, (e) =>
		{
			if (e.caster == null || e.caster != Character.LocalPlayer)
			{
				return;
			}
			if (!SkillSystem.HasModifier(e.caster, SkillConstants.MODIFIER_MOUNTED))
			{
				return;
			}
			if (SkillSystem.GetBehaviour<BEHAVIOUR_PET>(e.caster).Type != SkillConstants.PET_WOLF)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Speed", L.T("notification_wolf"));
		});

		map.On<SkillEvent>(SkillEvent.ON_SPHINX_FIND_TARGET, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Seduced", L.T("notification_sphinx_caster"));
		});

		map.On<SkillEvent>(SkillEvent.ON_BOLAS_EVADE, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			
			GameNotification.ScreenCenter("Notification_Reflected", L.T("notification_juggernaut_hit_target"));
		});

		map.On<SkillEvent>(SkillEvent.ON_JUGGERNAUT_HIT_WITH_BOLAS, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			
			GameNotification.AddPlayerEventMessage(L.T("notification_juggernaut_hit_caster"));
		});

		map.On<SkillEvent>(SkillEvent.ON_SPHINX_SLOW, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Seduced", L.T("notification_sphinx_target"));
		});

		map.On<SkillEvent>(SkillEvent.ON_PANTHER_TELEPORT, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			GameNotification.ScreenCenter("Notification_Speed", L.T("notification_black_panther_caster"));
		});

		map.On<SkillEvent>(SkillEvent.ON_REFLECTED_PROJECTILE, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}

			GameNotification.ScreenCenter("Notification_Reflected", L.T("notification_reflected"));
		});

		map.On<SkillEvent>(SkillEvent.ON_GHOST, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			
			GameNotification.ScreenCenter("Notification_Revenant", L.T("notification_revenant"));
		});

		map.On<SkillEvent>(SkillEvent.ON_SEDUCED, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			
			GameNotification.ScreenCenter("Notification_Seduced", L.T("notification_seduced"));
		});

		map.On<SkillEvent>(SkillEvent.ON_BOLAS_STUN, (e) => {
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			
			GameNotification.ScreenCenter("Notification_TapToBreakFree", L.T("notification_tap_to_break_free"));
		});

		// One handler for both event names, with no local-player check: leaving the race or
		// reaching the platform clears every icon.
		map.On<RaceEvent>(new string[] { "PLAYER_QUIT_RACE", "LOCAL_PLAYER_REACHED_PLATFORM" }, (e) =>
		{
			GameNotification.RemoveAllIcons();
		});
		
		// Maps the created skill's id to a status icon. Several ids share an icon, for example
		// skill_ragnar and skill_resolve both give icon_status_resolve. Ids with no case leave
		// icon as string.Empty, and that value is still passed to AddStatusIcon.
		map.On<SkillEvent>(SkillEvent.LOCAL_SKILL_CREATE, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}
			
			string icon = string.Empty;
			switch (e.id)
			{
				case "skill_bryn":
				case "skill_dirty_tricks":
					icon = "icon_status_displace";
					break;
				
				case "skill_cleo":
					icon = "icon_status_enchant";
					break;
				
				case "skill_juggernaut":
					icon = "icon_status_juggernaut";
					break;
				
				case "skill_wild_empathy":
					icon = "icon_status_empathy";
					break;
				
				case "skill_ragnar":
				case "skill_resolve":
					icon = "icon_status_resolve";
					break;
				
				// This skill adds two icons: dual wield right away, then the trap icon after the
				// switch.
				case "skill_farah":
                    icon = "icon_status_trap";
                    GameNotification.AddStatusIcon("icon_status_dual_wield");
					break;
				
				case "skill_imhotep":
				case "skill_phylactery":
					icon = "icon_status_revenant";
					break;
				
				case "skill_izel":
					icon = "icon_status_poison";
					break;
				
				case "skill_desecrator":
				case "skill_anubis":
					icon = "icon_status_desecrator";
					break;
				
				case "skill_mike":
				case "skill_be_prepared":
					icon = "icon_status_duration_bonus";
					break;
				
				case "skill_ari":
				case "skill_pickpocket":
					icon = "icon_status_stars_steal";
					break;
				
				case "skill_magnetism":
					icon = "icon_status_stars_attract";
					break;
				
				case "skill_dutch":
					icon = "icon_status_pet_steal";
					break;
				
				case "skill_cro":
					icon = "icon_status_pet_scare";
					break;
			}
			
			GameNotification.AddStatusIcon(icon);
		});
		
		// Ward and buff starts add the icon that SkillEventToStatusIcon picks for the event type.
		// ON_DUAL_WIELD and ON_HORSE_THIEF have no matching removal event in the list below.
		map.On<SkillEvent>(new string[] { 
			SkillEvent.ON_ARROW_WARD,
			SkillEvent.ON_GLAIVE_WARD,
			SkillEvent.ON_PRESSURE_MINE_WARD,
			SkillEvent.ON_ULTIMATE_WARD,
			SkillEvent.ON_OBSTACLE_WARD,
			SkillEvent.ON_DUAL_WIELD,
			SkillEvent.ON_HORSE_THIEF
		}, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}

            GameNotification.AddStatusIcon(SkillEventToStatusIcon(e.type));
		});
		
		
		// A warded weapon spends the ward, so the same mapping removes the icon added above and a
		// centered "warded" banner is shown.
		map.On<SkillEvent>(new string[] { 
			SkillEvent.WEAPON_ARROW_WARDED,
			SkillEvent.WEAPON_GLAIVE_WARDED,
			SkillEvent.WEAPON_PRESSURE_MINE_WARDED,
			SkillEvent.WEAPON_TIME_BOMB_WARDED,
			SkillEvent.WEAPON_ULTIMATE_WARDED,
			SkillEvent.WEAPON_OBSTACLE_WARDED
		}, (e) =>
		{
			if (e.caster != Character.LocalPlayer)
			{
				return;
			}

            GameNotification.RemoveStatusIcon(SkillEventToStatusIcon(e.type));
            GameNotification.ScreenCenter("Notification_Warded", L.T("warded"));
		});

        // Shown for any character's top speed event; no local-player filter is applied.
        map.On<PlayerEvent>("ON_TOP_SPEED_REACHED", (e) => {
			GameNotification.ShowTopSpeed();
		});
	}

    /// <summary>
    /// Shared by the add and remove handlers, so a ward's start event and its spent event resolve
    /// to the same icon name. For example, both ON_PRESSURE_MINE_WARD and WEAPON_TIME_BOMB_WARDED
    /// give icon_status_blast_ward. Types with no branch return string.Empty.
    /// </summary>
    private static string SkillEventToStatusIcon(string type)
    {
        string icon = string.Empty;

        if (type == SkillEvent.ON_ARROW_WARD || type == SkillEvent.WEAPON_ARROW_WARDED)
        {
            icon = "icon_status_arrow_ward";
        }
        else if (type == SkillEvent.ON_GLAIVE_WARD || type == SkillEvent.WEAPON_GLAIVE_WARDED)
        {
            icon = "icon_status_glaive_ward";
        }
        else if (type == SkillEvent.ON_PRESSURE_MINE_WARD || type == SkillEvent.WEAPON_PRESSURE_MINE_WARDED || type == SkillEvent.WEAPON_TIME_BOMB_WARDED)
        {
            icon = "icon_status_blast_ward";
        }
        else if (type == SkillEvent.ON_ULTIMATE_WARD || type == SkillEvent.WEAPON_ULTIMATE_WARDED)
        {
            icon = "icon_status_divine_ward";
        }
        else if (type == DashLegends.SkillEvent.ON_OBSTACLE_WARD || type == DashLegends.SkillEvent.WEAPON_OBSTACLE_WARDED)
        {
            icon = "icon_status_obstacle_ward";
        }
        else if (type == SkillEvent.ON_HORSE_THIEF)
        {
            icon = "icon_status_pet_steal";
        }
        else if (type == SkillEvent.ON_DUAL_WIELD)
        {
            icon = "icon_status_dual_wield";
        }

        return icon;
    }
}

/// <summary>
/// Gives a random localized variant for a few progression messages, chosen by key.
/// </summary>
public class NotificationMap
{
	/// <summary>
	/// Each key lists localization keys of interchangeable variants; one is drawn at random on each
	/// request.
	/// </summary>
	private static Dictionary<string, string[]> map = new Dictionary<string, string[]>()
		{
			{ "close_to_new_level", new string[] { "new_level_notification_1", "new_level_notification_2", "new_level_notification_3" } },
			{ "league_promotion", new string[] { "league_promotion_1", "league_promotion_2"} },
			{ "level_up", new string[] { "level_up_1", "level_up_2" } }
		};

	/// <summary>
	/// Returns string.Empty for an unknown id; otherwise it translates one random variant.
	/// </summary>
	private static string GetItem(string id)
	{
		if (!map.ContainsKey(id))
		{
			return string.Empty;
		}

		var items = map[id];
		// The integer overload of Random.Range excludes its upper bound, so with three items the
		// index is 0, 1 or 2.
		var item = items[Random.Range(0, items.Length)];

		return L.T(item);
	}

	/// <summary>
	/// The data argument is not used; the text is returned as translated.
	/// </summary>
	public static string CLOSE_TO_NEW_LEVEL(string data = "")
	{
		return GetItem("close_to_new_level");
	}

	/// <summary>
	/// The translated variant is a format string, and data replaces "{0}". string.Format throws a
	/// FormatException if the text has braces that are not valid placeholders.
	/// </summary>
	public static string LEAGUE_PROMOTION(string data = "")
	{
		return string.Format(GetItem("league_promotion"), data);
	}

	/// <summary>
	/// Formats data into the chosen level-up variant, the same way as LEAGUE_PROMOTION.
	/// </summary>
	public static string LEVEL_UP(string data = "") {
		return string.Format(GetItem("level_up"), data);
	}
}
