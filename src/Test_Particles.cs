/*
 * Initialises the particle map and the asset pool, then starts a tagged, unique repeating timer
 * with randomised timing whose step calls SpawnFireworks.
 */
using DashLegends;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;

public class Test_Particles: MonoBehaviour
{
    private Vector3 m_fireworksLocation = new Vector3(1.0f, 1.0f, 1.0f);

    void Start()
    {
        ParticlesMap.Init();

        AssetPool.Init();

        StartFireworks(m_fireworksLocation);
    }
    
    public void StartFireworks(Vector3 location)
    {
        Timer.Create(2.0f, -1)
            .RandomizeTime(0.15f, 2.0f)
            .Tag("re")
            .Unique()
            .OnStep(SpawnFireworks)
            .OnStep()
            .Start();
    }
    
    private void SpawnFireworks()
    {
    }
}
