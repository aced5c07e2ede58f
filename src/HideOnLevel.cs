/*
 * Hides this object at Start when the progress checkpoint for the race's lowest player level is
 * below progressCheckpoint.
 */
using UnityEngine;

public class HideOnLevel : MonoBehaviour
{
    public ProgressCheckpoint progressCheckpoint;

    void Start()
    {
        int level = RaceWorld.MinPlayerLevel();
        ProgressCheckpoint cp = GameBalance.GetProgressByLevel(level);
        if (cp < progressCheckpoint)
            this.gameObject.SetActive(false);
    }
}
