/*
 * Level object that sends string commands through NetworkManager under its LevelObjectID.
 */
using UnityEngine;

public class RaceNetworkObject : MonoBehaviour
{
    public int LevelObjectID = -1;

    public virtual void GotCommand(string cmd)
    {
    }

    public virtual void SendCommand(string cmd)
    {
        NetworkManager.SendLevelObjectCommand(LevelObjectID, cmd);
    }

}
