/*
 * Puts the assigned player into a running race, with the level camera following its network view.
 */
using UnityEngine;
using EltaDex.Pool;
using DashLegends;
using EltaDex.Utils;

public class Test_ShieldParticle : MonoBehaviour
{
    public Character player;

	void Start()
	{
        LevelCamera.Get().Init();
        LevelCamera.Get().SetTarget(player.Network.photonView);
        player.IsRaceRunning = true;
    }

}
