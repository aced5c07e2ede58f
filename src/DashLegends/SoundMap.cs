/*
 * Maps named game events to sound playback. A single static instance, created by Init, registers
 * one handler per event across UI, race, lobby, player, skill, level-design and shop events, and
 * each handler starts, tags, positions or stops sounds through the Audio API. Some sounds are
 * tagged with a fixed role name or a GameObject instance ID string, so a later event can look up
 * the same sound and stop it. Music moves through three steps: MainMenuMusicLogic on view changes,
 * PlayInGameMusic on race start and StopInGameMusic when the local player finishes. Init must run
 * before these events are raised, because the handlers only exist once it has run.
 */
using UnityEngine;
using EltaDex;
using EltaDex.Utils;
using System.Linq;

namespace DashLegends
{
    /// <summary>
    /// The instance serves only as the subscriber that On&lt;T&gt; is called on; every handler and
    /// helper is static.
    /// </summary>
    public class SoundMap : IGameEvent
    {
        /// <summary>
        /// Stays null until Init runs; Init treats a non-null value as a sign it was called again.
        /// </summary>
        static SoundMap map;
        /// <summary>
        /// Tag shared by every main-menu music play, so IsPlaying and GetSoundBankBySoundID with
        /// this key find the same sound from the REFRESH_MUSIC handler and from MainMenuMusicLogic.
        /// </summary>
        static string mainMenuRole = "main_menu_music";

        /// <summary>
        /// Creates the instance, applies the saved mute settings, then registers every handler;
        /// call it once during boot.
        /// </summary>
        public static void Init()
        {
            // Throws before assigning, so the first instance stays in place.
            if (SoundMap.map != null)
            {
                throw new System.Exception("SoundMap was initialized twice. While you can ignore this, it may be indication the boot logic is wrong");
            }

            SoundMap.map = new SoundMap();

            // A stored 0 means muted; the default of 1 keeps a group audible when the preference
            // was never saved.
            if (PlayerPrefs.GetInt("Settings_FX", 1) == 0)
            {
                Audio.MuteGroup("SFX");
            }

            if (PlayerPrefs.GetInt("Settings_Music", 1) == 0)
            {
                Audio.MuteGroup("Music");
            }

            // VIEW_SHOWING gets two handlers: this one drives music by view name, and the last one
            // in Init plays the notification for the Request view.
            SoundMap.map.On<UIEvent>("VIEW_SHOWING", MainMenuMusicLogic);

            SoundMap.map.On<SoundEvent>("REFRESH_MUSIC", e =>
            {
                // Returning early stops a refresh from starting a second, overlapping copy of the
                // menu track.
                if (Audio.IsPlaying(mainMenuRole)) { return; }

                Audio.Play(SoundID.MUSIC_MAINMENU).Tag(mainMenuRole);
            });

            // Each click variant plays the same tap sound.
            SoundMap.map.On<UIEvent>("CLICK", e =>
            {
                Audio.Play(SoundID.BUTTON_TAP);
            });

            SoundMap.map.On<UIEvent>("CLICK_CLAIM", e =>
            {
                Audio.Play(SoundID.BUTTON_TAP);
            });

            SoundMap.map.On<UIEvent>("CLICK_SELECT", e =>
            {
                Audio.Play(SoundID.BUTTON_TAP);
            });

            SoundMap.map.On<UIEvent>("CLICK_ENABLE", e =>
            {
                Audio.Play(SoundID.BUTTON_TAP);
            });

            SoundMap.map.On<UIEvent>("CLICK_DISABLE", e =>
            {
                Audio.Play(SoundID.BUTTON_TAP);
            });

			// WORLD

			SoundMap.map.On<RaceEvent>("RACE_READY", OnRaceReady);

			// RACE

			SoundMap.map.On<ErrorEvent>("ERROR_RESPONSE_SOUND", e =>
			{
				Audio.Play(SoundID.ERROR_MESSAGE);
			});

			SoundMap.map.On<RaceEvent>("RACE_STARTED", PlayInGameMusic);
            SoundMap.map.On<RaceEvent>("LOCAL_PLAYER_FINISHED", StopInGameMusic);

			SoundMap.map.On<RaceEvent>("COUNTDOWN_STEP", e =>
			{
				Audio.Play(SoundID.RACE_COUNTER);
			});

			SoundMap.map.On<RaceEvent>("TIMEOUT_COUNTDOWN_STEP", e =>
			{
				Audio.Play(SoundID.TIMEOUT_TICK);
			});

			SoundMap.map.On<RaceEvent>("PLAYER_QUIT_RACE", e =>
			{
				Audio.StopAll();
			});

			// LOBBY

			SoundMap.map.On<LobbyEvent>("LOBBY_NEW_PLAYER", e =>
			{
				Audio.Play(SoundID.PLAYER_CONNECTED);
			});

			// PLAYER

			SoundMap.map.On<PlayerEvent>("TARGET_COLLECTABLE_STAR", e =>
			{
                // Only the sender's own pickups are heard when a local player exists, checked by
                // comparing the sender as object with the player's GameObject; with no local
                // player the check is skipped and every pickup plays.
                if (Character.LocalPlayer != null && e.sender != (object)Character.LocalPlayer.gameObject) { return; }

                Audio.Play(SoundID.COLLECT_STAR);
			});

			SoundMap.map.On<PlayerEvent>("TARGET_COLLECTABLE_ORB", e =>
			{
                if (Character.LocalPlayer != null && e.sender != (object)Character.LocalPlayer.gameObject) { return; }

				Audio.Play(SoundID.COLLECT_POWERUP);
			});

			SoundMap.map.On<PlayerEvent>("PLAYER_DIED", e =>
			{
                // Passes the dying character's transform, so the sound is placed at that character
                // rather than played flat.
                Audio.Play(SoundID.PLAYER_DIE).Positional(e.character.transform);
            });

			SoundMap.map.On<PlayerEvent>("PLAYER_REVIVED", e =>
			{
				Audio.Play(SoundID.REVIVE).Positional(e.character.transform);
			});

			// SKILLS

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_SPEED_PAD, e =>
			{
				Audio.Play(SoundID.SPEEDUP_PAD).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_PRESSURE_MINE, e =>
			{
				Audio.Play(SoundID.USE_MINE).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_BOLAS, e =>
			{
				Audio.Play(SoundID.WEAPONBOLAS).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_GLAIVE, e =>
			{
				Audio.Play(SoundID.USE_AXE).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_SPEED_BOOST, e =>
			{
				Audio.Play(SoundID.USE_BOOST).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_SHIELD, e =>
			{
				Audio.Play(SoundID.USE_SHIELD).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WHISTLE, e =>
			{
				Audio.Play(SoundID.WHISTLE).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_TEAR_GAS, e =>
			{
				Audio.Play(SoundID.USE_AXE).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_TIME_BOMB, e =>
			{
				Audio.Play(SoundID.TIMEBOMB).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_HUNTING_TRAP, e =>
			{
				Audio.Play(SoundID.TRAPSPIKES).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_TRICERATOPS_PLAYER_HIT, e =>
			{
				Audio.Play(SoundID.SPAWNTRICERATOPS).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_SALAMANDER_BOOTS_PROTECT, e =>
			{
				Audio.Play(SoundID.FIRESWOOSH).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_ARROW, e =>
			{
                // Two sounds start here: a one-shot launch sound and a loop tagged with the
                // caster's instance ID as a string, e.g. ID 5120 gives the tag "5120", which
                // ON_WEAPON_ARROW_DEACTIVATE uses to find the loop.
                GameObject caster = e.caster;
				Audio.Play(SoundID.USE_ARROW).Positional(caster.transform);
                Audio.Play(SoundID.FLYING_ARROW_LOOP).Tag(caster.GetInstanceID().ToString()).Positional(caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_WEAPON_SHIELD_DEACTIVATE, e =>
			{
				// Plays only while RaceWorld has a local player.
				if(RaceWorld.LocalPlayer != null)
				{
					Audio.Play(SoundID.SHIELD_DISABLE).Positional(e.caster.transform);
				}
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_WEAPON_ARROW_DEACTIVATE, e =>
			{
                // Looks the loop up by the same instance-ID tag as the arrow loop and fades it
                // over half a second; the lookup matches only if the caster is the same GameObject
                // that fired the arrow.
                Audio.GetSoundBankBySoundID(e.caster.GetInstanceID().ToString()).FadeOutAndStop(0.5f);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_STEAL_PET, e =>
			{
				// Plays as non-positional feedback, and only when the local player is the caster.
				if(e.caster != Character.LocalPlayer) { return; }

				Audio.Play(SoundID.STEALPET);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_SEDUCED, e =>
			{
				if (e.caster != Character.LocalPlayer) { return; }

				Audio.Play(SoundID.SEDUCE);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_REVIVE_RESPAWN_POINT_CHANGE, e =>
			{
				if (e.caster != Character.LocalPlayer) { return; }

				Audio.Play(SoundID.MOVEWISP);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_CAST_MAGIC, e =>
			{
				Audio.Play(SoundID.USE_ULTIMATE_WEAPON).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_USE_WEAPON_GLAIVE, e =>
			{
				Audio.Play(SoundID.USE_AXE).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_WEAPON_ULTIMATE_CRASH, e =>
			{
                // Starts after a 0.5 second delay and is positioned at the event's own transform,
                // not at the caster.
                Audio.PlayDelayed(SoundID.HAMMER_SMASH, 0.5f).Positional(e.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.WEAPON_TIME_BOMB_EXPLOSION, e =>
			{
				Audio.Play(SoundID.MINE_EXPLOSION).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.WEAPON_TEAR_GAS_EXPLOSION, e =>
			{
				Audio.Play(SoundID.TEARGASEXPLOSION).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_WEAPON_GLAIVE_SPIKE_HIT, e =>
			{
				Audio.Play(SoundID.AXE_SPIKE_HIT).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_PET_SURVIVED, e =>
			{
				Audio.Play(SoundID.AXE_SPIKE_HIT).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_CAT_PAW_PROTECT, e =>
			{
				Audio.Play(SoundID.USE_SHIELD).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_WEAPON_GLAIVE_PLAYER_HIT, e =>
			{
				Audio.Play(SoundID.AXE_PLAYER_HIT).Positional(e.caster.transform);
			});

			SoundMap.map.On<PlayerEvent>("ON_FIREWORKS", e =>
			{
				// Placed at a position value carried by the event instead of a transform.
				Audio.Play(SoundID.FIREWORKS).Positional(e.Position);
			});

            SoundMap.map.On<SkillEvent>(SkillEvent.ON_TELEPORT, e =>
            {
                // Built in the Create, Positional, Play order, unlike most skill handlers, which
                // call Play first and then Positional.
                Audio.Create(SoundID.TELEPORT).Positional(e.position).Play();
            });

            SoundMap.map.On<SkillEvent>(SkillEvent.ON_INVISIBILITY, e =>
            {
                if (e.caster != Character.LocalPlayer) { return; }
            
                Audio.Play(SoundID.INVISIBLE);
            });

            SoundMap.map.On<SkillEvent>(SkillEvent.ON_POISON_AURA, e =>
			{
				Audio.Play(SoundID.POISON).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_GHOST, e =>
			{
				Audio.Play(SoundID.GHOSTAPPEAR).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_FREEZE, e =>
			{
				Audio.Play(SoundID.FREEZE).Positional(e.caster.transform);
			});

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_REFLECTED_PROJECTILE, e =>
			{
				Audio.Play(SoundID.DEFLECTWEAPON).Positional(e.caster.transform);
			});

			SoundMap.map.On<LevelDesignEvent>("LEVEL_LOADED", e =>
			{
				// Finds the object named Level and adds the torch sound trigger to every
				// descendant whose name contains "JungleTourch", spelled as written. The true
				// argument includes inactive children. The handler depends on an object named
				// Level existing when LEVEL_LOADED fires.
				GameObject level = GameObject.Find("Level");
                var transforms = level.GetComponentsInChildren(typeof(Transform), true);

				for(int i = 0; i < transforms.Length; ++i)
				{
					if(transforms[i].gameObject.name.Contains("JungleTourch"))
					{
						transforms[i].gameObject.AddComponent<JungleTorch_SoundTrigger>();
					}
				}
			});

			SoundMap.map.On<LevelDesignEvent>("WATERFALL_FOAM_CREATED", e =>
			{
				// The sender is cast with as Component; the loop starts and then fades in over 2
				// seconds.
				Audio.Create(SoundID.WATERFALLLOOP).Positional((e.sender as Component).gameObject.transform).Play().FadeIn(2f);
			});

			SoundMap.map.On<LevelDesignEvent>("TORCH_CREATED", e =>
			{
				Audio.Create(SoundID.TORCH_LOOP).Positional((e.sender as Component).gameObject.transform).Play().FadeIn(2f);
			});

            SoundMap.map.On<LevelDesignEvent>("LEVER_SWITCH", e =>
            {
                Audio.Create(SoundID.LEVERSWITCH).Positional((e.sender as Component).gameObject.transform).Play();
            });

            SoundMap.map.On<LevelDesignEvent>("SARCOPHAGUS_OPEN", e =>
            {
                // Here the sender is cast as a GameObject rather than a Component.
                Audio.Create(SoundID.SARCOPHAGUSOPEN).Positional((e.sender as GameObject).transform).Play();
            });

			SoundMap.map.On<SkillEvent>(SkillEvent.ON_GIVE_STARS, e =>
			{
				// The check is on the receiving target, not the caster, so only the local player
				// hears stars being given to them.
				if(e.target != Character.LocalPlayer) { return; }

				Audio.Create(SoundID.STEALSTARS).Play();
			});

			SoundMap.map.On<LevelDesignEvent>("SNOW_ICEBLOCK_DESTROYED", e =>
			{
				// The direct cast throws if the sender is not a Transform; a null sender passes
				// the cast and is skipped by the null check.
				Transform sender = (Transform)e.sender;
				if(sender == null) { return; }

				Audio.Create(SoundID.ICEBREAK).Positional(sender.position).Play();
			});

			SoundMap.map.On<LevelDesignEvent>("SNOW_GEISER_TRIGGER", e =>
			{
				Transform sender = (Transform)e.sender;

                // Only bursts within 30 units of the local player are heard. For example, a geyser
                // 25 units away plays and one 35 units away is silent; with no local player
                // nothing plays.
                if(Character.LocalPlayer != null && (Vector3.Distance(Character.LocalPlayer.transform.position, sender.position) < 30))
                {
                    Audio.Create(SoundID.GEYSERBURST).Positional(sender).Play();
                }
			});

			SoundMap.map.On<LevelDesignEvent>("EGYPT_SCARAB_APPEARED", e =>
			{
				Transform sender = (Transform)e.sender;

				// Tagged with the scarab Transform's instance ID, so EGYPT_SCARAB_DISAPPEARED
				// stops the sound for that scarab only.
				Audio.Create(SoundID.SCARABWALK).Tag(sender.GetInstanceID().ToString()).Positional(sender).Play();
			});

			SoundMap.map.On<LevelDesignEvent>("EGYPT_SCARAB_DISAPPEARED", e =>
			{
				Transform sender = (Transform)e.sender;

                Audio.GetSoundBankBySoundID(sender.GetInstanceID().ToString()).Stop();
            });

			SoundMap.map.On<LevelDesignEvent>("LEVER_TARGET_TOGLE", e =>
			{
				// Chooses a sound by substrings of the moving object's name, checked in order:
				// "Spear", then "Icicles" or "Ice", then "Obstacle_North". For example,
				// "Ice_Wall_02" gives ICEBLOCKFALL, and any other name leaves NONE.
				LeverTarget target = e.sender as LeverTarget;
                SoundID soundID = SoundID.NONE;

                if(target.moveTransform.name.Contains("Spear"))
                {
                    soundID = SoundID.SPEARTHROW;
                }
                else if(target.moveTransform.name.Contains("Icicles") || target.moveTransform.name.Contains("Ice"))
                {
                    soundID = SoundID.ICEBLOCKFALL;
                }
                else if(target.moveTransform.name.Contains("Obstacle_North"))
                {
                    soundID = SoundID.STONEMOVELOOP;
                }

                // NONE means the name matched no known obstacle, so nothing plays.
                if(soundID == SoundID.NONE) { return; }

                // Tagged with the lever target's instance ID, which LEVER_TARGET_STOPPED_MOVING
                // uses to find this sound.
                Audio.Create(soundID).Tag(target.GetInstanceID().ToString()).Positional(target.moveTransform).Play();
			});

			SoundMap.map.On<LevelDesignEvent>("LEVER_TARGET_STOPPED_MOVING", e =>
			{
				LeverTarget target = e.sender as LeverTarget;

				// Fades out the sound LEVER_TARGET_TOGLE started for this target over 0.1 seconds;
				// only Obstacle_North then adds a stone impact, ending its stone move loop.
				Audio.GetSoundBankBySoundID(target.GetInstanceID().ToString()).FadeOutAndStop(0.1f);

				if(target.moveTransform.name.Contains("Obstacle_North"))
				{
					Audio.Create(SoundID.STONEHIT).Positional(target.moveTransform).Play();
				}
			});

			SoundMap.map.On<LevelDesignEvent>("MOVING_PLATFORM", e =>
			{
                // Only the EgyptSpikes platform type gets a sound; every other platform type is
                // silent.
                if (e.platformType != "EgyptSpikes") { return; }
            
                Audio.Create(SoundID.STONEMOVELOOP).Positional(e.sender as Transform).Play();
			});

			// UI

			SoundMap.map.On<UIEvent>("USER_PROGRESS_UP", e =>
			{
				Audio.Play(SoundID.MUSIC_PROGRESSSCREEN);
			});

			SoundMap.map.On<UIEvent>("USER_PROGRESS_SETTING", e =>
			{
				Audio.Play(SoundID.MUSIC_PROGRESSSCREEN);
			});

			SoundMap.map.On<UIEvent>("ACHIEVEMENT_CLAIMED", e =>
			{
                Audio.Play(SoundID.PURCHASEFX);
			});

			SoundMap.map.On<ShopEvent>("PURCHASE_CARDPACK", e =>
            {
                Audio.Play(SoundID.PURCHASEFX);
            });

            SoundMap.map.On<ShopEvent>("PURCHASE_DIAMONDS", e =>
            {
                Audio.Play(SoundID.PURCHASEFX);
            });

            SoundMap.map.On<ShopEvent>("PURCHASE_COINS", e =>
            {
                Audio.Play(SoundID.PURCHASEFX);
            });

            SoundMap.map.On<ShopEvent>("PURCHASE_CHARACTER", e =>
            {
                Audio.Play(SoundID.PURCHASEFX);
            });

            SoundMap.map.On<ShopEvent>("PURCHASE_CHARACTER", e =>
            {
                Audio.Play(SoundID.PURCHASEFX);
            });

            SoundMap.map.On<UIEvent>("GEAR_PACK_REWARD", e =>
            {
                Audio.Play(SoundID.PURCHASEFX);
            });

            SoundMap.map.On<ShopEvent>("PURCHASE_CAN_NOT_AFFORD", e =>
            {
                Audio.Play(SoundID.ERROR);
            });

			SoundMap.map.On<UIEvent>("SPARK_PUFF", e =>
            {
                // additionalData is converted to a string. Exactly "coins" gives the coin sound,
                // and any other value gives the diamond sound.
                Audio.Play(e.additionalData.ToString() == "coins" ? SoundID.COINADDFX : SoundID.DIAMONDADDFX);
            });

            SoundMap.map.On<UIEvent>("LOBBY_NO_CARDS", e =>
            {
                Audio.Play(SoundID.ERROR);
            });

            SoundMap.map.On<UIEvent>("LOBBY_CARD_DRAW", e =>
            {
                Audio.Play(SoundID.CARDDRAW);
            });

            SoundMap.map.On<UIEvent>("SMOKE_PUFF", e =>
            {
                Audio.Play(SoundID.CARDDRAW);
            });

            SoundMap.map.On<UIEvent>("CARD_FLIP", e =>
            {
            });

			SoundMap.map.On<UIEvent>("VIEW_SHOWING", e =>
			{
                // Only the Request view plays the notification; the music for other views is
                // handled by MainMenuMusicLogic.
                if(e.viewName != "Request") { return; }
            
				Audio.Play(SoundID.USERNOTIFICATION);
			});
        }

		/// <summary>
		/// Attaches the audio listener to the local player when the race is ready; with no local
		/// player it returns without attaching one.
		/// </summary>
		static void OnRaceReady(RaceEvent e)
		{
            if (Character.LocalPlayer == null)
            {
                return;
            }
        
			Audio.AttachListener(Character.LocalPlayer);
		}
        
		/// <summary>
		/// Plays the race start sound, then the theme music tagged "in_game_music" so
		/// StopInGameMusic can find it.
		/// </summary>
		static void PlayInGameMusic(RaceEvent e)
		{
			Audio.Play(SoundID.RACE_START);

			// JUNGLE track is both the starting value and a case, so any theme other than EGYPT or
			// SNOW gets jungle music.
			SoundID soundID = SoundID.MUSIC_JUNGLE_TRACK1;
			switch(RaceWorld.Theme)
			{
				case LevelTheme.JUNGLE:
					soundID = SoundID.MUSIC_JUNGLE_TRACK1;
					break;
				case LevelTheme.EGYPT:
					soundID = SoundID.MUSIC_EGYPT_TRACK1;
					break;
				case LevelTheme.SNOW:
					soundID = SoundID.MUSIC_SNOW_TRACK1;
					break;
			}

			Audio.Play(soundID).Tag("in_game_music");
		}

        static void StopInGameMusic(RaceEvent e)
        {
            // Fades the tagged race music out over 2 seconds when the local player finishes.
            Audio.GetSoundBankBySoundID("in_game_music").FadeOutAndStop(2);
        }

        /// <summary>
        /// Checks viewName in three independent tests. Shop starts the menu music if it is not
        /// already playing, Lobby fades it out, and Race fades it out if it is playing, then brings
        /// in SFX and ambience.
        /// </summary>
        static void MainMenuMusicLogic(UIEvent e)
        {
            if (e.viewName == "Shop" && !Audio.IsPlaying(mainMenuRole))
            {
                Audio.Play(SoundID.MUSIC_MAINMENU).Tag(mainMenuRole);
            }

            if (e.viewName == "Lobby")
            {
                Audio.GetSoundBankBySoundID(mainMenuRole).FadeOutAndStop(1.0f);
            }

            if (e.viewName == "Race")
            {
                if(Audio.IsPlaying(mainMenuRole))
                {
                    Audio.GetSoundBankBySoundID(mainMenuRole).FadeOutAndStop(1.0f);
                }

                // Fades the SFX group in over 2 seconds each time the race view shows.
                Audio.FadeInGroup("SFX", 2);

                // Only JUNGLE gets the jungle ambience; any other theme gets the Egypt ambience
                // loop.
                SoundID ambientID = RaceWorld.Theme == LevelTheme.JUNGLE ? SoundID.JUNGLE_AMB : SoundID.EGYPT_AMBIENCE_LOOP;
                // Tagged "race_ambience", so the same key finds this loop when it needs to be
                // stopped.
                Audio.Play(ambientID).Tag("race_ambience");
            }
        }
	}
}
