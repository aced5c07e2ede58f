/*
 * A breakable block: only a locally owned, unlocked player carrying the juggernaut modifier sends
 * "DestroyBlock". GotCommand maps that name to emitting the destroyed event and then destroying
 * the object.
 */
using UnityEngine;
using EltaDex.Utils;

public class IceBlock : RaceNetworkObject
{
    private bool isTriggered;

    public void OnTriggerEnter(Collider c)
    {
        if (isTriggered || !c.CompareTag(Globals.TAG_PLAYERS) || !DashLegends.SkillSystem.HasModifier(c.gameObject, DashLegends.SkillConstants.MODIFIER_JUGGERNAUT))
            return;

        Character character = RaceWorld.GetCharacterByGO(c.gameObject);
        if (character == null || !character.Network.photonView.isMine || character.IsLocked)
            return;

        // Set before sending, so later entries on this client send no second command.
        this.isTriggered = true;
        SendCommand("DestroyBlock");
    }

    public void DestroyBlock()
    {
        if (this.gameObject == null)
            return;

        LevelDesignEvent.Emit("SNOW_ICEBLOCK_DESTROYED", transform);
        GameObject.Destroy(this.gameObject);
    }

    public override void GotCommand(string cmd)
    {
        if (cmd == "DestroyBlock")
            DestroyBlock();
    }
}
