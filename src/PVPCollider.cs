/*
 * Turns trigger contacts between two characters' PVP colliders into player events, but only on the
 * client that owns this collider's character, while its race runs and before it finishes.
 */
using UnityEngine;
using EltaDex.Utils;

public class PVPCollider : MonoBehaviour {

    public Character Player;

    public void OnTriggerEnter(Collider other)
    {
        if (Player == null || !Player.Network.IsMine || !Player.IsRaceRunning || Player.IsFinished)
            return;

        // Both colliders must carry the PVPCollider tag and the component.
        if (!other.CompareTag("PVPCollider"))
            return;

        var otherPvpCollider = other.GetComponent<PVPCollider>();
        if (otherPvpCollider == null)
            return;

        var otherPlayer = otherPvpCollider.Player;
        if (otherPlayer == null)
            return;

        
        
        var player = Player;
        var other_player = otherPlayer;
        // Entering emits one collide event with this character as the first player.
        PlayerEvent.Emit(PlayerEvent.ON_PVP_COLLIDE, null, null, string.Empty, string.Empty, string.Empty, 0, player, other_player, null, string.Empty, string.Empty);
    }

    public void OnTriggerExit(Collider other)
    {
        if (Player == null || !Player.Network.IsMine || !Player.IsRaceRunning || Player.IsFinished)
            return;

        if (!other.CompareTag("PVPCollider"))
            return;

        var otherPvpCollider = other.GetComponent<PVPCollider>();
        if (otherPvpCollider == null)
            return;

        var otherPlayer = otherPvpCollider.Player;
        // Leaving the trigger decides who is ahead by x position: own x 12 and other x 10 emits
        // ON_PVP_OVERTAKE with this character as player, while equal or greater other x emits
        // ON_PVP_OVERTAKEN with the roles swapped.
        var pos = otherPlayer.Center.position;

        

        if (pos.x < Player.Center.position.x)
        {
            var player = Player;
            var other_player = otherPlayer;
            PlayerEvent.Emit(PlayerEvent.ON_PVP_OVERTAKE, null, null, string.Empty, string.Empty, string.Empty, 0, player, other_player, null, string.Empty, string.Empty);
        }
        else
        {
            var other_player = Player;
            var player = otherPlayer;
            PlayerEvent.Emit(PlayerEvent.ON_PVP_OVERTAKEN, null, null, string.Empty, string.Empty, string.Empty, 0, player, other_player, null, string.Empty, string.Empty);
        }
        
            
    }

}
