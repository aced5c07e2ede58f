/*
 * Rewrites a skill id while the skill is being created. Whenever SourceID is created by a
 * character, a CAST_ID_CHANGE event carries DestinationID as the new id. The subscription lasts
 * from OnCast until OnDeactivate.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using EltaDex.Utils;

namespace DashLegends
{
    public class BEHAVIOUR_CAST_ROUTER : SkillBehaviour, IGameEvent
    {
        public string SourceID;
        public string DestinationID;
        public string Character;

        public override void OnInit(DynValue data)
        {
            SourceID = data.Table.Get("SourceID").CastToString();
            DestinationID = data.Table.Get("DestinationID").CastToString();
            Character = data.Table.Get("Character").CastToString();
        }

        public override void OnCast()
        {
            this.On<SkillEvent>(SkillEvent.LOCAL_SKILL_CREATE, (SkillEvent e) => {
                Character character = RaceWorld.GetCharacterByGO(e.caster);
                // An empty Character field matches any character; otherwise the character's
                // InventoryID must equal it.
                if (character == null || e.id != SourceID || (!string.IsNullOrEmpty(Character) && character.InventoryID != Character))
                    return;

                string toDestination = DestinationID;
                SkillEvent.Emit(SkillEvent.CAST_ID_CHANGE, null, null, null, null, null, null, null, null, toDestination);
            });
        }

        public override void OnDeactivate()
        {
            this.UnsubscribeAll();
        }
    }
}
