/*
 * Kills the caster by casting BEHAVIOUR_DIE_DISAPPEAR with the configured revive and respawn
 * settings, then deactivates itself. When Reason names a weapon other than the obstacle weapon, it
 * first emits PLAYER_KILLED_BY for the victim. If the local player is the killer, it also emits
 * PERFORM_KILL credited to the local character.
 */
using MoonSharp.Interpreter;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_KILL : SkillBehaviour, IGameEvent {

        public string Reason;
        public string Die;
        public string Revive;
        public float RespawnTime;
        public Vector3 RespawnPosition;
        public GameObject killer;

        /// <summary>
        /// Only the target tags come from the Lua data. The other public fields are not read here
        /// and keep whatever was assigned to them before OnCast.
        /// </summary>
        public override void OnInit(DynValue data = null) {
            TargetTags = SkillParser.ReadTags(data);
        }

        public override void OnCast() {

            // For example, a Reason containing "WEAPON" that differs from WEAPON_OBSTACLE enters
            // this branch. An empty Reason or the obstacle weapon goes straight to the death
            // behaviour.
            if (!string.IsNullOrEmpty(Reason) && Reason != SkillConstants.WEAPON_OBSTACLE && Reason.Contains("WEAPON")) {

                PhotonView pvVictim = RaceWorld.GetPhotonViewByGameObject(caster);
                PhotonView pvKiller = RaceWorld.GetPhotonViewByGameObject(killer);

                Character victimCharacter = pvVictim.CharacterController();

                // With no photon view for the killer, the reported killer name is "Unknown".
                string killerUsername = pvKiller != null ? pvKiller.CharacterController().Username : "Unknown";

                PlayerEvent.Emit("PLAYER_KILLED_BY", caster, KilledByUsername: killerUsername, character: victimCharacter);

                if (RaceWorld.LocalPlayer == pvKiller) {
                    
                    Character killedCharacter = pvVictim.CharacterController();

                    PlayerEvent.Emit(
                        "PERFORM_KILL",
                        RaceWorld.LocalCharacter.gameObject,
                        null,
                        string.Empty,
                        string.Empty,
                        killedCharacter.Username,
                        character: RaceWorld.LocalCharacter,
                        targetCharacter: killedCharacter
                    );
                }
            }

            // The death behaviour runs for every Reason, weapon or not.
            SkillBehaviour.Create(typeof(BEHAVIOUR_DIE_DISAPPEAR))
                .Caster(caster)
                .Set("Revive", Revive)
                .Set("RespawnTime", RespawnTime)
                .Set("RespawnPosition", RespawnPosition)
                .Set("Reason", Reason)
                .Cast();

            LateDeactivate();
        }
    }

}
